/*
 * Wraps a native station connection with transport settings: speed, cost rate, load, unload and
 * transportation times, batch size, and flags for direction and continuity. Each getter passes
 * through an internal read gate and each setter through a write gate. Both gates check the open
 * mode, fetch the native pointer from General, and throw AutoCAD's NotOpenForRead or
 * NotOpenForWrite when the mode is wrong.
 */
using Autodesk.Factory.AutoCAD.DatabaseServices;
using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Models
{
    [global::Autodesk.AutoCAD.Runtime.Wrapper("FactProcessStationConnection")]
    public sealed class ProcessStationConnection : Object
    {
        /// <summary>
        /// autoDelete goes to the base class unchanged; no other setup happens here.
        /// </summary>
        internal ProcessStationConnection(global::System.IntPtr unmanagedPointer,
          bool autoDelete) : base(unmanagedPointer, autoDelete)
        {
        }
        /// <summary>
        /// Values pass to native code with no managed range check; a Speed of 0 or a negative
        /// LoadTime, for example, is sent unchanged.
        /// </summary>
        public unsafe double Speed
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationConnectionSpeed(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationConnectionSpeed(ptr, value);
            }
        }
        public unsafe double CostRate
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationConnectionCostRate(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationConnectionCostRate(ptr, value);
            }
        }
        public unsafe double LoadTime
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationConnectionLoadTime(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationConnectionLoadTime(ptr, value);
            }
        }
        public unsafe double UnloadTime
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationConnectionUnloadTime(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationConnectionUnloadTime(ptr, value);
            }
        }
        public unsafe bool IsBidirectional
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationConnectionIsBidirectional(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationConnectionIsBidirectional(ptr, value);
            }
        }
        public unsafe bool IsContinuous
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationConnectionIsContinuous(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationConnectionIsContinuous(ptr, value);
            }
        }
        /// <summary>
        /// This BatchSize is a double, whereas OperationProduct.BatchSize is an int, and no
        /// rounding happens on the managed side.
        /// </summary>
        public unsafe double BatchSize
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationConnectionBatchSize(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationConnectionBatchSize(ptr, value);
            }
        }
        public unsafe double TransportationTime
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationConnectionTransportationTime(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationConnectionTransportationTime(ptr, value);
            }
        }

        #region implementation

        /// <summary>
        /// Internal, so other wrappers in the assembly can reach the native connection;
        /// Container.AddProcessStationConnectionRoot calls the write gate on its argument.
        /// </summary>
        internal unsafe FactProcessStationConnection* GetReadEnabledImpObj()
        {
            if (!this.IsReadEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
            return General.GetProcessStationConnectionImp(this);
        }

        /// <summary>
        /// Returns the same pointer as the read gate; only the open-mode check differs.
        /// </summary>
        internal unsafe FactProcessStationConnection* GetWriteEnabledImpObj()
        {
            if (!this.IsWriteEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            return General.GetProcessStationConnectionImp(this);
        }
        #endregion
    }
}
