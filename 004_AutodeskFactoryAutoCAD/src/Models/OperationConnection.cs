using System;
using System.Security;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Models
{
    /// <summary>
    /// The OperationConnection managed object refers to the Fact drawing OperationConnection object.
    /// </summary>
    public sealed partial class OperationConnection : IDisposable
    {
        /// <summary>
        /// Pointer to a write-enabled AcDbFpr::OperationConnection unmanaged object. Always NULL in case of read-only OperationConnection.
        /// </summary>
        private unsafe Fact.OperationConnection* m_pWriteEnabledFactOperationConnection = null;

        /// <summary>
        /// Pointer to a read-enabled AcDbFpr::OperationConnection unmanaged object. Must non-NULL.
        /// </summary>
        private unsafe Fact.OperationConnection* m_pReadEnabledFactOperationConnection;

        /// <summary>
        /// Constructor for this OperationConnection object.
        /// </summary>
        /// <param name="pImpObj">Pointer to the unmanaged AcDbFpr::OperationConnection implementation object.</param>
        /// <param name="containingObject">Containing Operation.</param>
        internal unsafe OperationConnection(Fact.OperationConnection* pImpObj, Operation containingObject)
        {
            // The field is assigned before the null check, so a null containing object still
            // throws ArgumentNullException and the new object is never returned.
            m_containingObject = containingObject;
            if (containingObject == null)
            {
                throw new ArgumentNullException("containingObject");
            }
            // Both pointers start out the same, so an object built with this constructor is
            // writable; CreateReadOnly clears the write pointer afterwards.
            m_pWriteEnabledFactOperationConnection = pImpObj;
            m_pReadEnabledFactOperationConnection = pImpObj;
        }

        /// <summary>
        /// Creates a read-only OperationConnection object.
        /// </summary>
        /// <param name="pImpObj">Pointer to the unmanaged AcDbFpr::OperationConnection implementation object.</param>
        /// <param name="containingObject">Containing AcFpr::Operation.</param>
        internal static unsafe OperationConnection CreateReadOnly(Fact.OperationConnection* pImpObj, Operation containingObject)
        {
            OperationConnection connection = new OperationConnection(pImpObj, containingObject);

            connection.m_pReadEnabledFactOperationConnection = pImpObj;
            // A null write pointer is what marks the connection as read-only: every setter checks
            // it and throws InvalidOperationException.
            connection.m_pWriteEnabledFactOperationConnection = null;
            return connection;
        }

        /// <summary>
        /// Reference to the AcDbFpr::Operation object that contains the OperationConnection.
        /// </summary>
        Operation m_containingObject;

        /// <summary>
        /// Retrieves the speed of the OperationConnection.
        /// </summary>
        public unsafe double Speed
        {
            get
            {
                FactOperation* containingImpObj;
                // The containing operation's pointer is read again on every access, so using the
                // connection after Dispose has cleared m_containingObject throws
                // NullReferenceException.
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                // Getters never check the write pointer, so they work on both read-only and
                // writable connections.
                return Module1.afh(m_pReadEnabledFactOperationConnection, containingImpObj);
            }
            set
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                // The containing pointer is fetched before this check, so a disposed connection
                // fails on that fetch before it reaches the read-only check.
                if (m_pWriteEnabledFactOperationConnection == null)
                {
                    throw new InvalidOperationException();
                }
                Module1.afg(m_pWriteEnabledFactOperationConnection, containingImpObj, value);
            }
        }

        /// <summary>
        /// Retrieves the cost rate of the OperationConnection.
        /// </summary>
        public unsafe double CostRate
        {
            get
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                return Module1.aff(m_pReadEnabledFactOperationConnection, containingImpObj);
            }
            set
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                if (m_pWriteEnabledFactOperationConnection == null)
                {
                    throw new InvalidOperationException();
                }
                Module1.afe(m_pWriteEnabledFactOperationConnection, containingImpObj, value);
            }
        }

        /// <summary>
        /// Retrieves the load time of the OperationConnection.
        /// </summary>
        public unsafe double LoadTime
        {
            get
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                return Module1.afd(m_pReadEnabledFactOperationConnection, containingImpObj);
            }
            set
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                if (m_pWriteEnabledFactOperationConnection == null)
                {
                    throw new InvalidOperationException();
                }
                Module1.afc(m_pWriteEnabledFactOperationConnection, containingImpObj, value);
            }
        }

        /// <summary>
        /// Retrieves the unload time of the OperationConnection.
        /// </summary>
        public unsafe double UnloadTime
        {
            get
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                return Module1.afb(m_pReadEnabledFactOperationConnection, containingImpObj);
            }
            set
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                if (m_pWriteEnabledFactOperationConnection == null)
                {
                    throw new InvalidOperationException();
                }
                Module1.afa(m_pWriteEnabledFactOperationConnection, containingImpObj, value);
            }
        }

        /// <summary>
        /// Retrieves the Bidirectional property of the OperationConnection.
        /// </summary>
        public unsafe bool IsBidirectional
        {
            get
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                return Module1.aex(m_pReadEnabledFactOperationConnection, containingImpObj);
            }
            set
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                if (m_pWriteEnabledFactOperationConnection == null)
                {
                    throw new InvalidOperationException();
                }
                Module1.aew(m_pWriteEnabledFactOperationConnection, containingImpObj, value);
            }
        }

        /// <summary>
        /// Retrieves the Continuous property of the OperationConnection.
        /// </summary>
        public unsafe bool IsContinuous
        {
            get
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                return Module1.aev(m_pReadEnabledFactOperationConnection, containingImpObj);
            }
            set
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                if (m_pWriteEnabledFactOperationConnection == null)
                {
                    throw new InvalidOperationException();
                }
                Module1.aeu(m_pWriteEnabledFactOperationConnection, containingImpObj, value);
            }
        }

        /// <summary>
        /// Retrieves the PathMode property of the OperationConnection.
        /// </summary>
        public unsafe ConnectionMode PathMode
        {
            get
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                // The stored mode is cast to ConnectionMode, and the setter casts it back to
                // Fact.ConnectionPathMode, so the two enums must use the same numbers.
                return (ConnectionMode)Module1.aet(m_pReadEnabledFactOperationConnection, containingImpObj);
            }
            set
            {
                FactOperation* containingImpObj;
                containingImpObj = (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
                if (m_pWriteEnabledFactOperationConnection == null)
                {
                    throw new InvalidOperationException();
                }
                Module1.aes(m_pWriteEnabledFactOperationConnection, containingImpObj, (Fact.ConnectionPathMode)value);
            }
        }

        /// <summary>
        /// Retrieves the OperationConnection's read-enabled AcDbFpr::OperationConnection unmanaged object.
        /// </summary>
        private unsafe Fact.OperationConnection* GetReadEnabledImpObj()
        {
            return m_pReadEnabledFactOperationConnection;
        }

        /// <summary>
        /// Retrieves the OperationConnection's read-and-write-enabled AcDbFpr::OperationConnection unmanaged object.
        /// </summary>
        private unsafe Fact.OperationConnection* GetWriteEnabledImpObj()
        {
            Fact.OperationConnection* p = m_pWriteEnabledFactOperationConnection;
            if (p == null)
            {
                // Gives the same InvalidOperationException as the setters when the connection is
                // read-only.
                throw new InvalidOperationException();
            }
            return p;
        }

        /// <summary>
        /// Retrieves the OperationConnection's containing AcDbFpr::Operation unmanaged object.
        /// </summary>
        private unsafe FactOperation* GetContainingObj()
        {
            return (FactOperation*)(m_containingObject.UnmanagedObject.ToPointer());
        }

        /// <summary>
        /// Releases the reference to the containing Operation when called from the Dispose method.
        /// </summary>
        /// <param name="disposing">If this method is called from the Dispose method of the class, it is true.
        /// If this method is called from the Finalize method of the class, it is false.</param>
        protected void Dispose(bool disposing)
        {
            // Only the managed reference is dropped. The unmanaged connection is not freed here,
            // and the finalizer path does nothing.
            if (disposing)
            {
                m_containingObject = null;
            }
        }

        /// <summary>
        /// Releases the resources used by this OperationConnection 
        /// </summary>
        /// <remarks>
        /// This method is called when the unmanaged OperationConnection object is about to be destroyed.
        /// It releases the reference to the containing Operation.
        /// </remarks>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared here, so this call has no effect beyond the standard
            // pattern.
            System.GC.SuppressFinalize(this);
        }

    }    
}
