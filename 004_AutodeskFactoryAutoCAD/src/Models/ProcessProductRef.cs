/*
 * Wraps a native process product reference and exposes its quantity as a double. Reads and writes
 * go through internal gates, which check the open mode, fetch the native pointer from General and
 * otherwise throw AutoCAD's NotOpenForRead or NotOpenForWrite.
 */
using Autodesk.Factory.AutoCAD.DatabaseServices;
using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Models
{
    [global::Autodesk.AutoCAD.Runtime.Wrapper("FactProcessProductRef")]
    public sealed class ProcessProductRef : Object
    {
        internal ProcessProductRef(global::System.IntPtr unmanagedPointer,
          bool autoDelete) : base(unmanagedPointer, autoDelete)
        {
        }
        public unsafe double Quantity
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetProductRefQuantity(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetProductRefQuantity(ptr, value);
            }
        }

        #region implementation

        /// <summary>
        /// Internal, so other wrappers in the assembly can fetch the native pointer under the same
        /// open-mode check. Both gates return the same pointer.
        /// </summary>
        internal unsafe FactProcessProductRef* GetReadEnabledImpObj()
        {
            if (!this.IsReadEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
            return General.GetProcessProductRefImp(this);
        }

        internal unsafe FactProcessProductRef* GetWriteEnabledImpObj()
        {
            if (!this.IsWriteEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            return General.GetProcessProductRefImp(this);
        }
        #endregion
    }
}
