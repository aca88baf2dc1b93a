/*
 * Wraps a native object-tree database object that holds a single 32-bit integer. Int32Value goes
 * through read and write gates, which check the open mode and fetch the native pointer from
 * General before the matching get or set call.
 */
using Autodesk.Factory.AutoCAD.DatabaseServices;
using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Models
{
    [global::Autodesk.AutoCAD.Runtime.Wrapper("FactObjectTree")]
    public sealed partial class ObjectTree : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        internal ObjectTree(global::System.IntPtr unmanagedPointer,
          bool autoDelete) : base(unmanagedPointer, autoDelete)
        {
        }
        /// <summary>
        /// Getting needs the object open for read and setting needs it open for write. Otherwise
        /// AutoCAD's NotOpenForRead or NotOpenForWrite exception is thrown before General is
        /// called.
        /// </summary>
        public unsafe int Int32Value
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetObjectTreeInt32Value(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetObjectTreeInt32Value(ptr, value);
            }
        }

        #region implementation

        internal unsafe FactObjectTree* GetReadEnabledImpObj()
        {
            if (!this.IsReadEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
            return General.GetObjectTreeImp(this);
        }

        internal unsafe FactObjectTree* GetWriteEnabledImpObj()
        {
            if (!this.IsWriteEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            return General.GetObjectTreeImp(this);
        }
        #endregion
    }
}
