/*
 * Gives managed access to the quantity and batch size of one native operation product held inside
 * an Operation. It keeps raw native pointers rather than deriving from a database wrapper. Every
 * General call receives the product pointer together with the containing Operation's
 * UnmanagedObject pointer. A read-only instance keeps a null write pointer, so its setters throw
 * InvalidOperationException. Disposing only drops the reference to the containing Operation.
 */
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Factory.AutoCAD.Models
{
    public sealed partial class OperationProduct : IDisposable
    {
        /// <summary>
        /// Null for instances built read-only; each setter checks it before any native write.
        /// </summary>
        private unsafe Fact.OperationProduct* m_pWriteEnabledFactOperationProduct;
        /// <summary>
        /// Both constructors set this from the product argument; the getters use it without a null
        /// check.
        /// </summary>
        private unsafe Fact.OperationProduct* m_pReadEnabledFactOperationProduct;
        private global::Autodesk.Factory.AutoCAD.Models.Operation m_containingObject;
        private void ReleaseContainingObject()
        {
            m_containingObject = null;
        }
        /// <summary>
        /// Both the getter and the setter read the containing Operation's UnmanagedObject afresh.
        /// After Dispose has nulled m_containingObject, every accessor throws
        /// NullReferenceException at that cast.
        /// </summary>
        public unsafe double Quantity
        {
            get
            {
                var thisIntPtr = ((global::Autodesk.AutoCAD.Runtime.DisposableWrapper)m_containingObject).UnmanagedObject;
                var p = (FactOperation*)thisIntPtr.ToPointer();
                return General.GetOperationProductQuantity(m_pReadEnabledFactOperationProduct, p);
            }
            set
            {
                var thisIntPtr = ((global::Autodesk.AutoCAD.Runtime.DisposableWrapper)m_containingObject).UnmanagedObject;
                var p = (FactOperation*)thisIntPtr.ToPointer();
                var p2 = m_pWriteEnabledFactOperationProduct;
                // The containing pointer is computed first, but this check still comes before the
                // native write, so a read-only instance changes nothing.
                if (p2 == null)
                {
                    throw new global::System.InvalidOperationException();
                }
                General.SetOperationProductQuantity(p2, p, value);
            }
        }
        public unsafe int BatchSize
        {
            get
            {
                var thisIntPtr = ((global::Autodesk.AutoCAD.Runtime.DisposableWrapper)m_containingObject).UnmanagedObject;
                var p = (FactOperation*)thisIntPtr.ToPointer();
                return General.GetOperationProductBatchSize(m_pReadEnabledFactOperationProduct, p);
            }
            set
            {
                var thisIntPtr = ((global::Autodesk.AutoCAD.Runtime.DisposableWrapper)m_containingObject).UnmanagedObject;
                var p = (FactOperation*)thisIntPtr.ToPointer();
                var p2 = m_pWriteEnabledFactOperationProduct;
                if (p2 == null)
                {
                    throw new global::System.InvalidOperationException();
                }
                General.SetOperationProductBatchSize(p2, p, value);
            }
        }
        /// <summary>
        /// Writable form, in which both pointers are the same product. A null containingObject
        /// still throws, so no instance is returned.
        /// </summary>
        internal unsafe OperationProduct(Fact.OperationProduct* product, global::Autodesk.Factory.AutoCAD.Models.Operation containingObject)
        {
            this.m_containingObject = containingObject;
            if (containingObject == null)
            {
                throw new global::System.ArgumentNullException("containingObject");
            }
            this.m_pWriteEnabledFactOperationProduct = product;
            this.m_pReadEnabledFactOperationProduct = product;
        }
        /// <summary>
        /// With readOnly set to true, the write pointer stays null: Quantity can still be read, but
        /// setting it throws InvalidOperationException.
        /// </summary>
        internal unsafe OperationProduct(Fact.OperationProduct* product, global::Autodesk.Factory.AutoCAD.Models.Operation containingObject, bool readOnly)
        {
            this.m_containingObject = containingObject;
            if (containingObject == null)
            {
                throw new global::System.ArgumentNullException("containingObject");
            }
            this.m_pReadEnabledFactOperationProduct = product;
            this.m_pWriteEnabledFactOperationProduct = readOnly ? null : product;
        }
        private unsafe Fact.OperationProduct* GetReadEnabledImpObj()
        {
            return this.m_pReadEnabledFactOperationProduct;
        }
        /// <summary>
        /// Throws InvalidOperationException for a read-only instance instead of returning null.
        /// </summary>
        private unsafe Fact.OperationProduct* GetWriteEnabledImpObj()
        {
            Fact.OperationProduct* result;
            if (null == (result = this.m_pWriteEnabledFactOperationProduct))
            {
                throw new global::System.InvalidOperationException();
            }
            return result;
        }
        private unsafe FactOperation* GetContainingObj()
        {
            var intPtr = ((global::Autodesk.AutoCAD.Runtime.DisposableWrapper)m_containingObject).UnmanagedObject;
            return (FactOperation*)intPtr.ToPointer();
        }
        /// <summary>
        /// Only the managed reference is released; no native memory is freed here.
        /// </summary>
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseContainingObject();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            global::System.GC.SuppressFinalize(this);
        }
    }
}
