/*
 * Holds a native xref file lock for a managed AutoCAD Database. The constructor takes the native
 * database pointer out of the managed wrapper, builds the native locker in newly allocated memory
 * and locks at once. Later calls pass that same locker pointer to the native save-back and lock
 * functions, and Dispose releases it.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyVersion("24.1.0.26")]

namespace Autodesk.Factory.AutoCAD.Utilities
{
    public partial class XrefFileLocker : IDisposable
    {
        private unsafe AcDbXrefFileLocker* m_fileLocker;

        private unsafe AcDbDatabase* m_database;

        public unsafe XrefFileLocker(Autodesk.AutoCAD.DatabaseServices.Database database)
        {
            IntPtr unmanagedObject = ((Autodesk.AutoCAD.Runtime.DisposableWrapper)(object)database).UnmanagedObject;
            m_database = (AcDbDatabase*)unmanagedObject.ToPointer();
            // Raw 96-byte allocation; the same size is passed to Delete if construction does not
            // finish.
            AcDbXrefFileLocker* pOut = (AcDbXrefFileLocker*)NativeMethods.New(96uL);
            // Set only after construction returns, so if ConstructXrefFileLocker throws, the
            // finally block frees the allocation instead of leaking it.
            bool flag = false;
            AcDbXrefFileLocker* xrefFileLocker;
            try
            {
                if (pOut != null)
                {
                    xrefFileLocker = NativeMethods.ConstructXrefFileLocker(pOut, m_database);
                    flag = true;
                }
                else
                {
                    // If allocation returned null, the locker pointer stays null and is stored and
                    // passed to LockFile as it is.
                    xrefFileLocker = null;
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    NativeMethods.Delete((void*)pOut, 96uL);
                }
            }
            m_fileLocker = xrefFileLocker;
            NativeMethods.LockFile(xrefFileLocker);
        }

        public unsafe void SetSaveBackToXrefFile([MarshalAs(UnmanagedType.U1)] bool yesNo)
        {
            NativeMethods.SetSaveBackToXrefFile(m_fileLocker, yesNo);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsStatusOk()
        {
            // Calls LockFile again and reports whether it returned eOk.
            return NativeMethods.LockFile(m_fileLocker) == Acad.ErrorStatus.eOk;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only Dispose() passes true here, which releases the native locker through
            // ReleaseFileLocker.
            if (disposing)
            {
                ReleaseFileLocker();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
