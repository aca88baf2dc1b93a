/*
 * Wraps a native factory container database object and keeps lists of root objects for products,
 * process products, operations, process operations, process operators, process stations and both
 * connection kinds. Every member first goes through one of two private gates, which check that
 * this object is open for read or for write and then fetch the native pointer from General. That
 * pointer goes to a matching General function. Readers return typed id arrays built by
 * ObjectIdCollection.AsArray. Each Add method needs both this container and the added object open
 * for write.
 */
using Autodesk.Factory.AutoCAD.DatabaseServices;
using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Models
{
    [global::Autodesk.AutoCAD.Runtime.Wrapper("FactContainer")]
    public sealed partial class Container : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        /// <summary>
        /// Built only inside the assembly from an existing native pointer. autoDelete goes to the
        /// DBObject base, which uses it to decide whether disposing the wrapper also deletes the
        /// native object.
        /// </summary>
        internal Container(global::System.IntPtr unmanagedPointer,
          bool autoDelete) : base(unmanagedPointer, autoDelete)
        {
        }
        /// <summary>
        /// The container must be open for write; otherwise the gate throws NotOpenForWrite before
        /// General.InitializeContainer runs.
        /// </summary>
        public unsafe void Initialize()
        {
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.InitializeContainer(thisIntPtr);
        }
        /// <summary>
        /// Each read calls into native code again and caches nothing on the managed side; it throws
        /// NotOpenForRead when the container is not open for read.
        /// </summary>
        public unsafe ObjectId<Product>[] ProductRoots
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                // The same native pointer is used twice: General reads the roots from it, and it
                // is passed again, cast to AcDbObject*, to AsArray with that collection.
                return ObjectIdCollection.AsArray<Product>(General.GetContainerProductRoots(ptr), (AcDbObject*)ptr);
            }
        }

        /// <summary>
        /// The steps run in a fixed order: null check, then product.GetWriteEnabledImpObj(), then
        /// this container's write gate, and only then the native add. A container that is not open
        /// for write throws before General.AddContainerProductRoot is reached.
        /// </summary>
        public unsafe void AddProductRoot(Product product)
        {
            if (product == null)
            {
                throw new global::System.ArgumentNullException("factoryProduct");
            }
            var intPtr = product.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddContainerProductRoot(thisIntPtr, intPtr);
        }
        public unsafe ObjectId<ProcessProduct>[] ProcessProductRoots
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<ProcessProduct>(General.GetContainerProcessProductRoots(ptr), (AcDbObject*)ptr);
            }
        }

        public unsafe void AddProcessProductRoot(ProcessProduct processProduct)
        {
            if (processProduct == null)
            {
                throw new global::System.ArgumentNullException("factoryProduct");
            }
            var intPtr = processProduct.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddContainerProcessProductRoot(thisIntPtr, intPtr);
        }
        public unsafe ObjectId<Operation>[] OperationRoots
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<Operation>(General.GetContainerOperationRoots(ptr), (AcDbObject*)ptr);
            }
        }

        public unsafe void AddOperationRoot(Operation operation)
        {
            if (operation == null)
            {
                throw new global::System.ArgumentNullException("factoryOperation");
            }
            var intPtr = operation.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddContainerOperationRoot(thisIntPtr, intPtr);
        }
        public unsafe ObjectId<ProcessOperation>[] ProcessOperationRoots
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<ProcessOperation>(General.GetContainerProcessOperationRoots(ptr), (AcDbObject*)ptr);
            }
        }

        public unsafe void AddProcessOperationRoot(ProcessOperation processOperation)
        {
            if (processOperation == null)
            {
                throw new global::System.ArgumentNullException("factoryOperation");
            }
            var intPtr = processOperation.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddContainerProcessOperationRoot(thisIntPtr, intPtr);
        }
        public unsafe ObjectId<ProcessOperator>[] ProcessOperatorRoots
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<ProcessOperator>(General.GetContainerProcessOperatorRoots(ptr), (AcDbObject*)ptr);
            }
        }

        public unsafe void AddProcessOperatorRoot(ProcessOperator processOperator)
        {
            if (processOperator == null)
            {
                throw new global::System.ArgumentNullException("factoryOperation");
            }
            var intPtr = processOperator.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddContainerProcessOperatorRoot(thisIntPtr, intPtr);
        }
        public unsafe ObjectId<ProcessStation>[] ProcessStationRoots
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<ProcessStation>(General.GetContainerProcessStationRoots(ptr), (AcDbObject*)ptr);
            }
        }

        /// <summary>
        /// ProcessStation.GetWriteEnabledImpObj is internal and throws NotOpenForWrite unless the
        /// station is open for write, so both objects must be write-open before the native add
        /// runs.
        /// </summary>
        public unsafe void AddProcessStationRoot(ProcessStation processStation)
        {
            if (processStation == null)
            {
                throw new global::System.ArgumentNullException("factoryStation");
            }
            var intPtr = processStation.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddContainerProcessStationRoot(thisIntPtr, intPtr);
        }
        public unsafe ObjectId<ProcessStationConnection>[] ProcessStationConnectionRoots
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<ProcessStationConnection>(General.GetContainerProcessStationConnectionRoots(ptr), (AcDbObject*)ptr);
            }
        }

        /// <summary>
        /// ProcessStationConnection's internal write gate likewise throws NotOpenForWrite for a
        /// connection that is not write-open, before this container is checked.
        /// </summary>
        public unsafe void AddProcessStationConnectionRoot(ProcessStationConnection processStationConnection)
        {
            if (processStationConnection == null)
            {
                throw new global::System.ArgumentNullException("factoryStationConnection");
            }
            var intPtr = processStationConnection.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddContainerProcessStationConnectionRoot(thisIntPtr, intPtr);
        }
        public unsafe ObjectId<ProcessOperationConnection>[] ProcessOperationConnectionRoots
        {
            get
            {
                var ptr = this.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<ProcessOperationConnection>(General.GetContainerProcessOperationConnectionRoots(ptr), (AcDbObject*)ptr);
            }
        }

        public unsafe void AddProcessOperationConnectionRoot(ProcessOperationConnection processOperationConnection)
        {
            if (processOperationConnection == null)
            {
                throw new global::System.ArgumentNullException("factoryOperationConnection");
            }
            var intPtr = processOperationConnection.GetWriteEnabledImpObj();
            var thisIntPtr = this.GetWriteEnabledImpObj();
            General.AddContainerProcessOperationConnectionRoot(thisIntPtr, intPtr);
        }

        #region implementation

        /// <summary>
        /// Read gate for every list getter. It is private, unlike the internal gates on the other
        /// wrappers, so no other class can fetch the native container pointer through it.
        /// </summary>
        private unsafe FactContainer* GetReadEnabledImpObj()
        {
            if (!this.IsReadEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
            return General.GetContainerImp(this);
        }

        /// <summary>
        /// Returns the same pointer as the read gate; only the check differs. With a read-only
        /// open, Initialize and every Add method therefore throw NotOpenForWrite.
        /// </summary>
        private unsafe FactContainer* GetWriteEnabledImpObj()
        {
            if (!this.IsWriteEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            return General.GetContainerImp(this);
        }
        #endregion
    }
}
