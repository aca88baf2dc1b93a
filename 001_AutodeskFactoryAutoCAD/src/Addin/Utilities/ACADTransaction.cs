/*
 * Wraps an AutoCAD database transaction behind the ITransactionWrapper interface, forwarding
 * Commit and Dispose to it; Dispose skips the call when the wrapped transaction is null.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.Data.Interfaces;
namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    internal class ACADTransaction : ITransactionWrapper
    {
        private Transaction tx;
        public ACADTransaction(Transaction tx)
        {
            this.tx = tx;
        }

        public void Commit()
        {
            tx.Commit();
        }

        public void Dispose()
        {
            if (null != tx)
                tx.Dispose();
        }
    }
}
