/*
 * Wraps a native station operation with a processing time and a setup time, both doubles. Reads
 * need the object open for read and writes need it open for write, checked by internal gates that
 * then fetch the native pointer from General.
 */
using Autodesk.Factory.AutoCAD.DatabaseServices;
using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Models
{
    [global::Autodesk.AutoCAD.Runtime.Wrapper("FactProcessStationOperation")]
    public sealed class ProcessStationOperation : Object
    {
        internal ProcessStationOperation(global::System.IntPtr unmanagedPointer,
          bool autoDelete) : base(unmanagedPointer, autoDelete)
        {
        }
        /// <summary>
        /// The times are passed through unchanged, with no unit conversion or range check on the
        /// managed side.
        /// </summary>
        public unsafe double ProcessingTime
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationOperationProcessingTime(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationOperationProcessingTime(ptr, value);
            }
        }
        public unsafe double SetupTime
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationOperationSetupTime(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationOperationSetupTime(ptr, value);
            }
        }

        #region implementation

        /// <summary>
        /// Internal, so other wrappers in the assembly can fetch this native pointer under the same
        /// check. Both gates return the same pointer.
        /// </summary>
        internal unsafe FactProcessStationOperation* GetReadEnabledImpObj()
        {
            if (!this.IsReadEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
            return General.GetProcessStationOperationImp(this);
        }

        internal unsafe FactProcessStationOperation* GetWriteEnabledImpObj()
        {
            if (!this.IsWriteEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            return General.GetProcessStationOperationImp(this);
        }
        #endregion
    }
}
