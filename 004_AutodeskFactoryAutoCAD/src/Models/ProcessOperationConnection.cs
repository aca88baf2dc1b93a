using System;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using System.Security;

namespace Autodesk.Factory.AutoCAD.Models
{
    /// <summary>
    /// The ProcessOperationConnection managed object refers to the Fact drawing ProcessOperationConnection object.
    /// </summary>
    [Wrapper("FactProcessOperationConnection")]
    public sealed class ProcessOperationConnection : Object
    {
        /// <summary>
        /// The ProcessOperationConnection StationConnection wrapper object refers to the station connection connected to a ProcessOperationConnection object.
        /// </summary>
        private readonly StationConnectionForProcessOperationConnection m_stationConnectionForProcessOperationConnection;

        /// <summary>
        /// The default constructor calls the ProcessOperationConnection wrapper constructor with proper parameters.
        /// </summary>
        /// <param name="unmanagedPointer">Pointer to an unmanaged implementation (imp) object.</param>
        /// <param name="autoDelete">Flag indicating whether to call the unmanaged destructor upon ProcessOperationConnection reference deletion.</param>
        internal ProcessOperationConnection(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
            // Stays false until the station connection wrapper is built, so the finally block can
            // release the object if that constructor throws.
            bool workingConstructor = false;

            try
            {
                m_stationConnectionForProcessOperationConnection = new StationConnectionForProcessOperationConnection(this);
                workingConstructor = true;
            }
            finally
            {
                if (!workingConstructor)
                {
                    // Releases what the base constructor took, so an exception does not leave an
                    // object holding the unmanaged pointer.
                    Dispose(true);
                }
            }
        }

        #region Speed
        /// <summary>
        /// Gets or Sets the speed of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double Speed
        {
            get
            {
                // Every getter goes through GetReadEnabledImpObj and throws NotOpenForRead if the
                // object is not open for read.
                return Module1.ama(GetReadEnabledImpObj());
            }
            set
            {
                // Every setter goes through GetWriteEnabledImpObj and throws NotOpenForWrite
                // unless the object is open for write.
                Module1.alz(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Cost
        /// <summary>
        /// Gets or Sets the cost of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double CostRate
        {
            get
            {
                return Module1.aly(GetReadEnabledImpObj());
            }
            set
            {
                Module1.alx(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Load Time
        /// <summary>
        /// Gets or Sets the load time of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double LoadTime
        {
            get
            {
                return Module1.alw(GetReadEnabledImpObj());
            }
            set
            {
                Module1.alv(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets the load time unit of a ProcessOperationConnection object.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd LoadTimeUnit
        {
            get
            {
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.alu(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Gets or Sets the load time variability of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double LoadTimeDistributionVariability
        {
            get
            {
                return Module1.als(GetReadEnabledImpObj());
            }
            set
            {
                Module1.alr(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Unload Time
        /// <summary>
        /// Gets or Sets the unload time of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double UnloadTime
        {
            get
            {
                return Module1.alo(GetReadEnabledImpObj());
            }
            set
            {
                Module1.aln(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets the unload time unit of a ProcessOperationConnection object.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd UnloadTimeUnit
        {
            get
            {
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.alm(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Gets or Sets the unload time variability of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double UnloadTimeDistributionVariability
        {
            get
            {
                return Module1.alk(GetReadEnabledImpObj());
            }
            set
            {
                Module1.alj(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion

        #region Bidirectional
        /// <summary>
        /// Gets or Sets the bidirectional property of a ProcessOperationConnection object.
        /// </summary>
        public unsafe bool IsBidirectional
        {
            get
            {
                return Module1.akw(GetReadEnabledImpObj());
            }
            set
            {
                Module1.akv(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Continuous
        /// <summary>
        /// Gets or Sets the continuous property of a ProcessOperationConnection object.
        /// </summary>
        public unsafe bool IsContinuous
        {
            get
            {
                return Module1.aku(GetReadEnabledImpObj());
            }
            set
            {
                Module1.akt(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region BatchSize

        /// <summary>
        /// Gets or Sets the batch size of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double BatchSize {
            get 
            {
                return Module1.ala(GetReadEnabledImpObj());
            }
            set
            {
                Module1.akz(GetWriteEnabledImpObj(), value);
            }
        }

        #endregion
        #region Transportation Time

        /// <summary>
        /// Gets or Sets the transportation time of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double TransportationTime
        {
            get
            {
                return Module1.alg(GetReadEnabledImpObj());
            }
            set
            {
                Module1.alf(GetWriteEnabledImpObj(), value);
            }
        }

        /// <summary>
        /// Gets the transportation time unit of a ProcessOperationConnection object.
        /// </summary>
        public unsafe Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd TransportationTimeUnit
        {
            get
            {
                return (Autodesk.AutoCAD.DatabaseServices.TimeUnitMgd)Module1.ale(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Gets or Sets the transportation time variability of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double TransportationTimeDistributionVariability
        {
            get
            {
                return Module1.alc(GetReadEnabledImpObj());
            }
            set
            {
                Module1.alb(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Capacity

        /// <summary>
        /// Gets or Sets the capacity of a ProcessOperationConnection object.
        /// </summary>
        public unsafe double Capacity
        {
            get 
            {
                return Module1.aky(GetReadEnabledImpObj());
            }
            set
            {
                Module1.akx(GetWriteEnabledImpObj(), value);
            }
        }

        #endregion

        /// <summary>
        /// Gets the flow item shape of the ProcessOperationConnection object.
        /// </summary>
        public unsafe ShapeType FlowItemShape
        {
            get
            {
                // The stored value is cast to ShapeType with no range check.
                return (ShapeType)Module1.aki(GetReadEnabledImpObj());
            }
        }

        /// <summary>
        /// Gets the Station Connection of a ProcessOperationConnection object.
        /// </summary>
        public StationConnectionForProcessOperationConnection StationConnections
        {
            get
            {
                return m_stationConnectionForProcessOperationConnection;
            }
        }

        #region PathPoints
        /// <summary>
        /// Gets PathPoints in X direction of ProcessOperationConnection object.
        /// </summary>
        public unsafe float[] PathPointXs
        {
            get
            {
                FactProcessOperationConnection* pImpObj = GetReadEnabledImpObj();
                // The X, Y and Z arrays are built separately on each read, so the same index in
                // each gives one point only when all three are read with no change in between.
                return FloatCollection.AsArray(Module1.ake(pImpObj), (AcDbObject*)pImpObj);
            }
        }

        /// <summary>
        /// Gets PathPoints  Y direction of ProcessOperationConnection object.
        /// </summary>
        public unsafe float[] PathPointYs
        {
            get
            {
                FactProcessOperationConnection* pImpObj = GetReadEnabledImpObj();
                return FloatCollection.AsArray(Module1.akd(pImpObj), (AcDbObject*)pImpObj);
            }
        }

        /// <summary>
        /// Gets PathPoints in Z direction of ProcessOperationConnection object.
        /// </summary>
        public unsafe float[] PathPointZs
        {
            get
            {
                FactProcessOperationConnection* pImpObj = GetReadEnabledImpObj();
                return FloatCollection.AsArray(Module1.akc(pImpObj), (AcDbObject*)pImpObj);
            }
        }

        /// <summary>
        /// Adds an path point to a ProcessOperationConnection object.
        /// </summary>
        /// <param name="posX">Path Point X direction value.</param>
        /// <param name="posY">Path Point Y direction value.</param>
        /// <param name="posZ">Path Point Z direction value.</param>
        public unsafe void AddPathPoint(float posX, float posY, float posZ)
        {
            // One call appends all three coordinates together, keeping the X, Y and Z collections
            // the same length.
            Module1.akb(GetWriteEnabledImpObj(), posX, posY, posZ);
            return;
        }

        /// <summary>
        /// Removes an path point in the ProcessOperationConnection given a position.
        /// </summary>
        /// <param name="index">Position in the Path Point collection.</param>
        public unsafe bool RemovePathPoint(int index)
        {
            // Removing by index affects all three coordinate collections at once; the bool result
            // comes from the unmanaged call unchecked.
            return Module1.aka(GetWriteEnabledImpObj(), index);
        }

        /// <summary>
        /// Sets a path point position based on an index.
        /// </summary>
        /// <param name="index">Position in the path point collection.</param>
        /// <param name="posX">Path Point X direction value.</param>
        /// <param name="posY">Path Point Y direction value.</param>
        /// <param name="posZ">Path Point Z direction value.</param>
        public unsafe void SetPathPoint(int index, float posX, float posY, float posZ)
        {
            // The index goes to the unmanaged call unchecked; range handling is left to that call.
            Module1.ajz(GetWriteEnabledImpObj(), index,  posX, posY, posZ);
            return;
        }
        #endregion

        /// <summary>
        /// Gets the wrapper implementation object of a ProcessOperationConnection object.
        /// </summary>
        internal unsafe FactProcessOperationConnection* GetReadEnabledImpObj()
        {
            if (!IsReadEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
            // This read check guards every getter and every path point array of the class.
            return (FactProcessOperationConnection*)UnmanagedObject.ToPointer();
        }
        /// <summary>
        /// Gets the wrapper implementation object of a ProcessOperationConnection object.
        /// </summary>
        internal unsafe FactProcessOperationConnection* GetWriteEnabledImpObj()
        {
            if (!IsWriteEnabled)
            {
                // The path point edits (add, remove and set) all need write access through this
                // method.
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            return (FactProcessOperationConnection*)UnmanagedObject.ToPointer();
        }
    }
}
