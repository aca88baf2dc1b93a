using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD;
using System.Security;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Models
{
    /// <summary>
    /// The ProcessOperation managed object refers to the Fact drawing ProcessOperation object.
    /// </summary>
    [Wrapper("FactProcessOperation")]
    public sealed class ProcessOperation : Object
    {
        /// <summary>
        /// The ProcessOperation Station wrapper object refers to the station connected to a ProcessOperation object.
        /// </summary>
        private readonly StationForProcessOperation m_stationForProcessOperation;

        /// <summary>
        /// The ProcessOperation OutputConnection wrapper object refers to the output connection to a ProcessOperation object.
        /// </summary>
        private readonly OutputConnectionForProcessOperation m_outputConnectionForProcessOperation;

        /// <summary>
        /// The ProcessOperation InputConnection wrapper object refers to the input connection to a ProcessOperation object.
        /// </summary>
        private readonly InputConnectionForProcessOperation m_inputConnectionForProcessOperation;

        /// <summary>
        /// The default constructor calls the ProcessOperation wrapper constructor with proper parameters.
        /// </summary>
        /// <param name="unmanagedPointer">Pointer to an unmanaged implementation (imp) object.</param>
        /// <param name="autoDelete">Flag indicating whether to call the unmanaged destructor upon ProcessOperation reference deletion.</param>
        internal ProcessOperation(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
            // Stays false until all three connection wrappers are built, so the finally block can
            // tell a completed constructor from one that threw part way.
            bool workingConstructor = false;

            try
            {
                // The wrappers are built here, while the base object is still being constructed,
                // and each is given this object as its owner.
                m_stationForProcessOperation = new StationForProcessOperation(this);
                m_outputConnectionForProcessOperation = new OutputConnectionForProcessOperation(this);
                m_inputConnectionForProcessOperation = new InputConnectionForProcessOperation(this);
                workingConstructor = true;
            }
            finally
            {
                // If any wrapper constructor throws, Dispose(true) releases what the base
                // constructor took before the exception reaches the caller, so no half-built
                // object holds the unmanaged pointer.
                if (!workingConstructor)
                {
                    Dispose(true);
                }
            }
        }

        #region Production Rate
        /// <summary>
        /// Retrieves the ProductionRate TimeUnit.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd ProductionRateTimeUnit
        {
            get
            {
                // Every getter passes through GetReadEnabledImpObj, so reading any property on an
                // object that is not open for read throws NotOpenForRead before the unmanaged call
                // is made.
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.ajl(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Retrieves the EndProductionRate TimeUnit.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd EndProductionRateTimeUnit
        {
            get
            {
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.ajj(GetReadEnabledImpObj());
            }
        }
        #endregion
        #region Processing Time
        /// <summary>
        /// Gets or Sets the processing time of a ProcessOperation object.
        /// </summary>
        public unsafe double ProcessingTime
        {
            get
            {
                return Module1.ajh(GetReadEnabledImpObj());
            }
            set
            {
                // Every setter passes through GetWriteEnabledImpObj, so a write on an object
                // opened only for read throws NotOpenForWrite and nothing is changed.
                Module1.ajg(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets the processing time unit of a ProcessOperation object.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd ProcessingTimeUnit
        {
            get
            {
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.ajd(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Gets or Sets the processing time variability of a ProcessOperation object.
        /// </summary>
        public unsafe double ProcessingTimeDistributionVariability
        {
            get
            {
                return Module1.ajf(GetReadEnabledImpObj());
            }
            set
            {
                Module1.aje(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Setup Time
        /// <summary>
        /// Gets or Sets the setup time of a ProcessOperation object.
        /// </summary>
        public unsafe double SetupTime
        {
            get
            {
                return Module1.ajb(GetReadEnabledImpObj());
            }
            set
            {
                Module1.aja(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets the setup time unit of a ProcessOperation object.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd SetupTimeUnit
        {
            get
            {
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.aiz(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Gets or Sets the setup time variability of a ProcessOperation object.
        /// </summary>
        public unsafe double SetupTimeDistributionVariability
        {
            get
            {
                return Module1.aix(GetReadEnabledImpObj());
            }
            set
            {
                Module1.aiw(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Desired Production Rate
        /// <summary>
        /// Gets or Sets the desired production rate per minute of a ProcessOperation object.
        /// </summary>
        public unsafe double DesiredProductionRateUnitPerMin
        {
            get
            {
                return Module1.aiv(GetReadEnabledImpObj());
            }

            set
            {
                Module1.aiu(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets or Sets the desired production rate per day of a ProcessOperation object.
        /// </summary>
        public unsafe double DesiredProductionRateUnitPerDay
        {
            get
            {
                return Module1.ait(GetReadEnabledImpObj());
            }
            set
            {
                Module1.ais(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Operation Quantities
        /// <summary>
        /// Gets or Sets the number of process items produced by an operation.
        /// </summary>
        public unsafe double Quantity
        {
            get 
            {
                return Module1.ahl(GetReadEnabledImpObj());
            }
            set
            {
                Module1.ahk(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets or Sets the minimum number of process items to be produced by an operation.
        /// </summary>
        public unsafe double MinimumQuantity
        {
            get
            {
                return Module1.ahj(GetReadEnabledImpObj());
            }
            set
            {
                Module1.ahi(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Arrival Interval
        /// <summary>
        /// Gets or Sets the arrival interval of a ProcessOperation object.
        /// </summary>
        public unsafe double ArrivalInterval 
        {
            get 
            { 
                return Module1.ahh(GetReadEnabledImpObj());
            }
            set
            {
                Module1.ahg(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets the arrival interval time unit of a ProcessOperation object.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd ArrivalIntervalTimeUnit
        {
            get 
            {
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.ahf(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Gets or Sets the arrival interval variability of a ProcessOperation object.
        /// </summary>
        public unsafe double ArrivalIntervalDistributionVariability 
        {
            get 
            {
                return Module1.ahd(GetReadEnabledImpObj());
            }
            set
            {
                Module1.ahc(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        /// <summary>
        /// Gets or Sets the buffer size of a ProcessOperation object.
        /// </summary>
        public unsafe double BufferSize
        {
            get 
            {
                return Module1.ahb(GetReadEnabledImpObj());
            }
            set
	        {
                Module1.aha(GetWriteEnabledImpObj(), value);
            }
        }

        #region MTTR
        /// <summary>
        /// Gets or Sets the MTTR time interval of a ProcessOperation object.
        /// </summary>
        public unsafe double MTTR 
        {
            get 
            {
                return Module1.agz(GetReadEnabledImpObj());
            }
            set
            {
                Module1.agy(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets the MTTR time interval unit of a ProcessOperation object.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd MTTRTimeUnit 
        {
            get 
            {
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.agx(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Gets or Sets the MTTR time interval variability of a ProcessOperation object.
        /// </summary>
        public unsafe double MTTRDistributionVariability 
        {
            get 
            {
                return Module1.agv(GetReadEnabledImpObj());
            }
            set
            {
                Module1.agu(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region MTBF
        /// <summary>
        /// Gets or Sets the MTBF time interval of a ProcessOperation object.
        /// </summary>
        public unsafe double MTBF 
        {
            get 
            {
                return Module1.agt(GetReadEnabledImpObj());
            }
            set
            {
                Module1.ags(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets the MTBF time interval unit of a ProcessOperation object.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd MTBFTimeUnit
        {
            get 
            {
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.agr(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Gets or Sets the MTBF time interval variability of a ProcessOperation object.
        /// </summary>
        public unsafe double MTBFDistributionVariability 
        {
            get 
            {
                return Module1.agp(GetReadEnabledImpObj());
            }
            set
            {
                Module1.ago(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets or Sets the infinite parts property.
        /// </summary>
        public unsafe bool InfiniteParts
	    {
            get
            {
                return Module1.agj(GetReadEnabledImpObj());
            }
            set
            {
                Module1.agi(GetWriteEnabledImpObj(), value);
            }
        }

        #endregion
        #region Operation Logic

        /// <summary>
        /// Gets or Sets the category of a ProcessOperation object.
        /// </summary>
        public unsafe OperationCategory Category 
	    {
            get
            {
                // The stored integer is cast straight to the enum with no range check, so a value
                // outside OperationCategory comes back as an undefined enum value rather than an
                // error.
                return (OperationCategory)Module1.agh(GetReadEnabledImpObj());
            }
            set
            {
                // The enum is passed down as its Int32 value, so the numbers behind
                // OperationCategory members have to match what the unmanaged side stores.
                Module1.agg(GetWriteEnabledImpObj(), (Int32)value);
            }
        }

        /// <summary>
        /// Gets or Sets the action of a ProcessOperation object.
        /// </summary>
        public unsafe ActionType Action
        {
            get 
            {
                // The stored integer is cast straight to ActionType with no range check, so an
                // undefined value is returned as it is.
                return (ActionType)Module1.agf(GetReadEnabledImpObj());
            }
            set
            {
                Module1.age(GetWriteEnabledImpObj(), (Int32)value);
            }
        }

        /// <summary>
        /// Gets the flow item shape of the ProcessOperation object.
        /// </summary>
        public unsafe ShapeType FlowItemShape
	    {
	        get
            {
                return (ShapeType)Module1.afr(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Removes a ProcessOperation as a simulation starting operation.
        /// </summary>
        public unsafe void RemoveRootOperation()
        {
            // Removing the root flag changes the object, so this needs write access even though it
            // takes no value.
            Module1.aij(GetWriteEnabledImpObj());

            return;
        }
        #endregion

        #region Station Connection
        /// <summary>
        /// Gets the Station connection of a ProcessOperation object.
        /// </summary>
        public StationForProcessOperation Station
        {
            get
            {
                // The same wrapper instance, made in the constructor, is returned on every call.
                return m_stationForProcessOperation;
            }
        }
        #endregion
        #region Output Connection

        /// <summary>
        /// Gets the Output Connection of a ProcessOperation object.
        /// </summary>
        public OutputConnectionForProcessOperation OutputConnection
        {
            get
            {
                return m_outputConnectionForProcessOperation;
            }
        }
        #endregion
        #region Input Connection

        /// <summary>
        /// Gets the Input Connection of a ProcessOperation object.
        /// </summary>
        public InputConnectionForProcessOperation InputConnection
        {
            get
            {
                return m_inputConnectionForProcessOperation;
            }
        }
        #endregion

        #region Input connection of an operation
        /// <summary>
        /// Gets Input connection quantities of a ProcessOperation object.
        /// </summary>
        public unsafe float[] InputConnectionQuantities
        {
            get
            {
                // The pointer is fetched once and used both as the source of the collection and as
                // the owning object passed to AsArray.
                FactProcessOperation* pImpObj = GetReadEnabledImpObj();

                // Each read builds a new array, so later changes made through Add, Set or Remove
                // do not appear in an array taken earlier.
                return FloatCollection.AsArray(Module1.aid(pImpObj), (AcDbObject*)pImpObj);
            }
        }

        /// <summary>
        /// Adds an input connection quantity to a ProcessOperation object.
        /// </summary>
        /// <param name="quantity">Input connection quantity.</param>
        public unsafe void AddInputConnectionQuantity(float quantity)
        {
            Module1.aic(GetWriteEnabledImpObj(), quantity);
            return;
        }

        /// <summary>
        /// Removes an input connection quantity in the ProcessOperation given a position.
        /// </summary>
        /// <param name="position">Position in the input connection quantity collection.</param>
        public unsafe bool RemoveInputConnectionQuantity(int position)
        {
            // The bool result comes from the unmanaged call; this wrapper does not check the
            // position itself.
            return Module1.aib(GetWriteEnabledImpObj(), position);
        }

        /// <summary>
        /// Gets the input connection quantity based on a position.
        /// </summary>
        /// <param name="position">Position in the input connection quantity collection.</param>
        /// <returns>Input connection quantity.</returns>
        public unsafe float GetInputConnectionQuantity(int position)
        {
            // The position goes to the unmanaged call unchecked; range handling is left to that
            // call.
            return Module1.aia(GetReadEnabledImpObj(), position);
        }

        /// <summary>
        /// Sets a input connection quantity based on a position.
        /// </summary>
        /// <param name="position">Position in the input connection quantity collection.</param>
        /// <param name="quantity">Input connection quantity.</param> 
        public unsafe void SetInputConnectionQuantity(int position,  float quantity)
        {
            Module1.ahz(GetWriteEnabledImpObj(), position, quantity);
            return;
        }
        #endregion
        #region Output connection of an operation
        /// <summary>
        /// Gets Output connection quantities of a ProcessOperation object.
        /// </summary>
        public unsafe float[] OutputConnectionQuantities
        {
            get
            {
                FactProcessOperation* pImpObj = GetReadEnabledImpObj();

                // Built the same way as InputConnectionQuantities, with the object pointer passed
                // as the owner of the collection.
                return FloatCollection.AsArray(Module1.ahy(pImpObj), (AcDbObject*)pImpObj);
            }
        }

        /// <summary>
        /// Adds an output connection quantity to a ProcessOperation object.
        /// </summary>
        /// <param name="quantity">Output connection quantity.</param>
        public unsafe void AddOutputConnectionQuantity(float quantity)
        {
            Module1.ahx(GetWriteEnabledImpObj(), quantity);
            return;
        }

        /// <summary>
        /// Removes an output connection quantity in the ProcessOperation given a position.
        /// </summary>
        /// <param name="position">Position in the output connection quantity collection.</param>
        public unsafe bool RemoveOutputConnectionQuantity(int position)
        {
            // The bool result comes straight from the unmanaged call, and the position is not
            // checked here.
            return Module1.ahw(GetWriteEnabledImpObj(), position);
        }

        /// <summary>
        /// Gets the output connection quantity based on a position.
        /// </summary>
        /// <param name="position">Position in the output connection quantity collection.</param>
        /// <returns>Output connection quantity.</returns>
        public unsafe float GetOutputConnectionQuantity(int position)
        {
            return Module1.ahv(GetReadEnabledImpObj(), position);
        }

        /// <summary>
        /// Sets an output connection quantity based on a position.
        /// </summary>
        /// <param name="position">Position in the output connection quantity collection.</param>
        /// <param name="quantity">Output connection quantity.</param> 
        public unsafe void SetOutputConnectionQuantity(int position, float quantity)
        {
            Module1.ahu(GetWriteEnabledImpObj(), position, quantity);
            return;
        }
        #endregion

        #region Input connection of an operation
        /// <summary>
        /// Gets Input products of a ProcessOperation object.
        /// </summary>
        public unsafe ObjectId[] InputProducts
        {
            get
            {
                FactProcessOperation* pImpObj = GetReadEnabledImpObj();

                // Returns a new ObjectId array on each read, owned by the object passed alongside
                // the collection.
                return ObjectIdCollection.AsArray(Module1.aih(pImpObj), (AcDbObject*)pImpObj);
            }
        }
        #endregion
        #region Output connection of an operation
        /// <summary>
        /// Gets Output products of a ProcessOperation object.
        /// </summary>
        public unsafe ObjectId[] OutputProducts
        {
            get
            {
                FactProcessOperation* pImpObj = GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray(Module1.aht(pImpObj), (AcDbObject*)pImpObj);
            }
        }
        #endregion
        #region Input/Output connection of an Operation
        /// <summary>
        /// Gets Operators of a ProcessOperation object.
        /// </summary>
        public unsafe ObjectId[] Operators
        {
            get
            {
                FactProcessOperation* pImpObj = GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray(Module1.ahp(pImpObj), (AcDbObject*)pImpObj);
            }
        }
        #endregion

        /// <summary>
        /// Converts a distribution name into a GUID.
        /// </summary>
        /// <param name="name">Distribution name in GUID format.</param>
        /// <returns>The parsed GUID, or Guid.Empty when the name is null or empty.</returns>
        public Guid GetValidDistributionName(String name)
        {
            // A null or empty name gives Guid.Empty instead of throwing.
            if (String.IsNullOrEmpty(name))
            {
                return Guid.Empty;
            }
            else
            {
                // A name that is not in a Guid format makes the Guid constructor throw
                // FormatException; nothing here catches it.
                Guid distributionName = new Guid(name);
                return distributionName;
            }
        }

        /// <summary>
        /// Gets the wrapper implementation object of a ProcessOperation object.
        /// </summary>
        internal unsafe FactProcessOperation* GetReadEnabledImpObj()
        {
            // This read check guards every getter and every read-only collection property of the
            // class.
            if (!IsReadEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
            return (FactProcessOperation*)UnmanagedObject.ToPointer();
        }
        /// <summary>
        /// Gets the wrapper implementation object of a ProcessOperation object.
        /// </summary>
        internal unsafe FactProcessOperation* GetWriteEnabledImpObj()
        {

            // A write needs the object open for write, and a read-only open is not enough.
            if (!IsWriteEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            return (FactProcessOperation*)UnmanagedObject.ToPointer();
        }
    }
}
