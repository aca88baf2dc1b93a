/*
 * Wraps a native process station. It covers cost and energy rates, uptime, the on state, category,
 * schedule settings, position and size, child stations, task ids, attached entity ids, a source
 * schedule of time and quantity entries, and an operator travel-time table addressed by row and
 * column. Each member passes through an internal read or write gate, which checks the open mode
 * and fetches the native FactProcessStation pointer from General, and then calls a matching
 * General function. Nothing is cached except the OperationForProcessStation instance built once in
 * the constructor. Enumerated settings cross as int and are cast back without validation.
 */
using Autodesk.Factory.AutoCAD.DatabaseServices;
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Models
{
    [global::Autodesk.AutoCAD.Runtime.Wrapper("FactProcessStation")]
    public sealed class ProcessStation : Object
    {
        /// <summary>
        /// autoDelete is forwarded unchanged to the base class.
        /// </summary>
        internal ProcessStation(global::System.IntPtr unmanagedPointer,
          bool autoDelete) : base(unmanagedPointer, autoDelete)
        {
            // failed starts true and is cleared only once the helper has been built. If the
            // OperationForProcessStation constructor throws, the finally block disposes this
            // wrapper through Dispose(true) and the exception still propagates, so the half-built
            // wrapper is released at once.
            var failed = true;
            try
            {
                m_operationForProcessStation = new OperationForProcessStation(this);
                failed = false;
            }
            finally
            {
                if (failed) this.Dispose(true);
            }
        }
        /// <summary>
        /// The scalar properties share one pattern: the getter needs the station open for read and
        /// the setter needs it open for write. No range check happens here; for example, a negative
        /// rate or a PercentUptime of 150 is passed to General unchanged.
        /// </summary>
        public unsafe double SetupCostRate
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationSetupCostRate(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationSetupCostRate(ptr, value);
            }
        }

        public unsafe double ProcessingCostRate
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationProcessingCostRate(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationProcessingCostRate(ptr, value);
            }
        }
        public unsafe double IdleCostRate
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationIdleCostRate(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationIdleCostRate(ptr, value);
            }
        }
        public unsafe double EnergyConsumptionRate
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationEnergyConsumptionRate(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationEnergyConsumptionRate(ptr, value);
            }
        }
        public unsafe double PercentUptime
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationPercentUptime(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationPercentUptime(ptr, value);
            }
        }
        public unsafe bool IsOn
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationIsOn(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationIsOn(ptr, value);
            }
        }
        /// <summary>
        /// Stored natively as int. The getter casts whatever int comes back to OperationCategory,
        /// even one with no named member, and the setter sends the enum's underlying value.
        /// </summary>
        public unsafe OperationCategory Category
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return (OperationCategory)General.GetStationCategory(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationCategory(ptr, unchecked((int)value));
            }
        }
        public unsafe bool IsSequentialOperations
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationIsSequentialOperations(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationIsSequentialOperations(ptr, value);
            }
        }
        /// <summary>
        /// The ids are read anew from native code on each access.
        /// </summary>
        public unsafe ObjectId<ProcessStation>[] Children
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<ProcessStation>(General.GetStationChildren(ptr), (AcDbObject*)ptr);
            }
        }

        /// <summary>
        /// Both the child and this station must be open for write. The child's gate runs first, so
        /// if neither is open for write, the NotOpenForWrite comes from the child.
        /// General.AddStationChild is reached only after both checks pass.
        /// </summary>
        public unsafe void AddChild(ProcessStation processStation)
        {
            if (processStation == null)
            {
                throw new global::System.ArgumentNullException("ProcessStation");
            }
            var intPtr = processStation.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddStationChild(thisIntPtr, intPtr);
        }
        /// <summary>
        /// Holds plain AutoCAD ObjectIds rather than typed ids, so the getter uses the untyped
        /// AsArray overload.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.ObjectId[] Entities
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray(General.GetStationEntities(ptr), (AcDbObject*)ptr);
            }
            set
            {
                // A null array throws ArgumentNullException before the write gate runs. An empty
                // array is passed on to FromArray, together with the collection from
                // GetStationEntitiesForWrite rather than from the read accessor.
                if (value == null)
                {
                    throw new global::System.ArgumentNullException("entities");
                }
                var ptr = this.GetWriteEnabledImpObj();
                ObjectIdCollection.FromArray(value, General.GetStationEntitiesForWrite(ptr), (AcDbObject*)ptr);
            }
        }
        public unsafe ObjectId<ProcessTask>[] Tasks
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<ProcessTask>(General.GetStationTasks(ptr), (AcDbObject*)ptr);
            }
        }

        /// <summary>
        /// The task's GetWriteEnabledImpObj is called before this station's write gate, after the
        /// null check.
        /// </summary>
        public unsafe void AddTask(ProcessTask processTask)
        {
            if (processTask == null)
            {
                throw new global::System.ArgumentNullException("processTask");
            }
            var intPtr = processTask.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddStationTask(thisIntPtr, intPtr);
        }
        /// <summary>
        /// Times and quantities come from two separate native lists through two calls. The
        /// position-based methods below use the same position for both.
        /// </summary>
        public unsafe float[] SourceScheduleTimes
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return FloatCollection.AsArray(General.GetStationSourceScheduleTimes(ptr), (AcDbObject*)ptr);
            }
        }
        public unsafe float[] SourceScheduleQuantities
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return FloatCollection.AsArray(General.GetStationSourceScheduleQuantities(ptr), (AcDbObject*)ptr);
            }
        }

        /// <summary>
        /// Time and quantity go to native code in a single call, after the write gate has passed.
        /// </summary>
        public unsafe void AddSourceSchedule(float time, float quantity)
        {
            var ptr = this.GetWriteEnabledImpObj();
            General.AddStationSourceSchedule(ptr, time, quantity);
        }
        /// <summary>
        /// position goes to native code with no managed bounds check, and the returned bool is
        /// whatever General reports.
        /// </summary>
        public unsafe bool RemoveSourceSchedule(int position)
        {
            var thisIntPtr = this.GetWriteEnabledImpObj();
            return General.RemoveStationSourceSchedule(thisIntPtr, position);
        }

        /// <summary>
        /// Position lookups need only read access. There is no bounds check here, so a position of
        /// -1, for example, reaches General unchanged.
        /// </summary>
        public unsafe float GetSourceScheduleTime(int position)
        {
            var thisIntPtr = this.GetReadEnabledImpObj();
            return General.GetStationSourceScheduleTime(thisIntPtr, position);
        }

        public unsafe float GetSourceScheduleQuantity(int position)
        {
            var thisIntPtr = this.GetReadEnabledImpObj();
            return General.GetStationSourceScheduleQuantity(thisIntPtr, position);
        }

        /// <summary>
        /// Overwrites the time and quantity at position under the write gate.
        /// </summary>
        public unsafe void SetSourceSchedule(int position, float time, float quantity)
        {
            var ptr = this.GetWriteEnabledImpObj();
            General.SetStationSourceSchedule(ptr, position, time, quantity);
        }

        /// <summary>
        /// The travel-time table is addressed by row and column, and all three cell methods pass
        /// the indices straight to native code. Add and Set need the station open for write; Get
        /// needs it open for read.
        /// </summary>
        public unsafe void AddOperatorTravelTimeCell(int row, int column, float time)
        {
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddStationOperatorTravelTimeCell(thisIntPtr, row, column, time);
        }

        public unsafe float GetOperatorTravelTimeCell(int row, int column)
        {
            var thisIntPtr = this.GetReadEnabledImpObj();
            return General.GetStationOperatorTravelTimeCell(thisIntPtr, row, column);
        }

        public unsafe void SetOperatorTravelTimeCell(int row, int column, float time)
        {
            var ptr = this.GetWriteEnabledImpObj();
            General.SetStationOperatorTravelTimeCell(ptr, row, column, time);
        }

        /// <summary>
        /// Needs only read access; the count comes straight from native code.
        /// </summary>
        public unsafe int GetOperationCountOfOperator()
        {
            var thisIntPtr = this.GetReadEnabledImpObj();
            return General.GetStationOperationCountOfOperator(thisIntPtr);
        }

        /// <summary>
        /// Returns the same instance built in the constructor on every call, and performs no
        /// open-mode check.
        /// </summary>
        public OperationForProcessStation Operation
        {
            get
            {
                return m_operationForProcessStation;
            }
        }
        /// <summary>
        /// Uses the same int round trip as Category, as ArrivalStyle does, so an unnamed int from
        /// native code still becomes an enum value.
        /// </summary>
        public unsafe StationSchedule Schedule
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return (StationSchedule)General.GetStationSchedule(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationSchedule(ptr, unchecked((int)value));
            }
        }
        public unsafe bool IgnoreScheduleWhenUnavailable
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationIgnoreScheduleWhenUnavailable(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationIgnoreScheduleWhenUnavailable(ptr, value);
            }
        }
        public unsafe StationArrivalStyle ArrivalStyle
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return (StationArrivalStyle)General.GetStationArrivalStyle(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationArrivalStyle(ptr, unchecked((int)value));
            }
        }
        public unsafe bool IsRepeatSchedule
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationIsRepeatSchedule(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationIsRepeatSchedule(ptr, value);
            }
        }
        /// <summary>
        /// The time units have no setters here, and the int from General is cast to TimeUnitMgd
        /// without validation.
        /// </summary>
        public unsafe TimeUnitMgd SourceScheduleTimeUnit
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return (TimeUnitMgd)General.GetStationSourceScheduleTimeUnit(ptr);
            }
        }
        public unsafe TimeUnitMgd OperatorTravelTimeUnit
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return (TimeUnitMgd)General.GetStationOperatorTravelTimeUnit(ptr);
            }
        }

        #region implementation

        /// <summary>
        /// Internal, so other wrappers in the assembly can reach the native station under the same
        /// check. It throws NotOpenForRead when the station is not open for read.
        /// </summary>
        internal unsafe FactProcessStation* GetReadEnabledImpObj()
        {
            if (!this.IsReadEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
            return General.GetProcessStationImp(this);
        }

        /// <summary>
        /// Called by Container.AddProcessStationRoot on its argument. It returns the same pointer
        /// as the read gate, and only the check differs.
        /// </summary>
        internal unsafe FactProcessStation* GetWriteEnabledImpObj()
        {
            if (!this.IsWriteEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            return General.GetProcessStationImp(this);
        }
        #endregion

        /// <summary>
        /// Position and size follow the scalar pattern. Each axis is its own native call, so
        /// setting a full position takes three write-gated calls.
        /// </summary>
        public unsafe double PosX
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationPosX(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationPosX(ptr, value);
            }
        }
        public unsafe double PosY
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationPosY(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationPosY(ptr, value);
            }
        }
        public unsafe double PosZ
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationPosZ(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationPosZ(ptr, value);
            }
        }
        public unsafe double SizeX
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationSizeX(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationSizeX(ptr, value);
            }
        }
        public unsafe double SizeY
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationSizeY(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationSizeY(ptr, value);
            }
        }
        public unsafe double SizeZ
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return General.GetStationSizeZ(ptr);
            }
            set
            {
                var ptr = this.GetWriteEnabledImpObj();
                General.SetStationSizeZ(ptr, value);
            }
        }
        /// <summary>
        /// Set once in the constructor and returned by the Operation property; being readonly, it
        /// never changes afterwards.
        /// </summary>
        private readonly OperationForProcessStation m_operationForProcessStation;
    }
}
