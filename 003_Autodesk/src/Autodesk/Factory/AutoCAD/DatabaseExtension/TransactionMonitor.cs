/*
 * Holds a Database and a native transaction-reactor pointer that starts as null. It disposes
 * through a Dispose(bool) that calls cleanUp on both the explicit and the non-explicit path. The
 * public Dispose passes true and then suppresses finalization.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace Autodesk.Factory.AutoCAD.DatabaseExtension
{
    #pragma warning disable CA1060

    public partial class TransactionMonitor : IDisposable
    {
        /// <summary>
        /// Native reactor pointer; the constructor sets it to null rather than allocating one.
        /// </summary>
        private unsafe AcMgTransactionReactor* m_transactionReactor;

        Database m_database;

        public unsafe TransactionMonitor(Database database)
        {
            m_transactionReactor = null;

            m_database = database;
        }

        #region Dispose handling.

        void CleanUp()
        {
            cleanUp();
        }

        void FinalCleanUp()
        {
            cleanUp();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void
        Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in the same cleanUp call, so teardown does not depend on which
            // path disposed the monitor.
            if (disposing)
                CleanUp();
            else
                FinalCleanUp();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Dispose handling.

    }
}
