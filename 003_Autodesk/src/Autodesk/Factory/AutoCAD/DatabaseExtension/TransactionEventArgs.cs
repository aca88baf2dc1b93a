/*
 * Event data for transaction notifications that can only be created inside its own assembly,
 * because the constructor is internal. Disposing runs CleanUp through the usual Dispose(bool)
 * pattern.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace Autodesk.Factory.AutoCAD.DatabaseExtension
{
    #pragma warning disable CA1060
    
    public sealed unsafe class TransactionEventArgs : EventArgs, IDisposable
    {
        internal TransactionEventArgs()
        {
        }

        void CleanUp()
        {

        }

        #region Disposing Handling.
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // CleanUp runs only on the explicit path, when disposing is true; a false argument
            // does nothing here.
            if (disposing)
                CleanUp();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Disposing Handling.
    }
}
