// The native calls of part 004 made through NativeMethods: product references, station operations and the
// xref file locker (a lock on a drawing's file, saving the drawing back when released if asked to).
using System;
using System.IO;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using CadHost;
using static FactoryNative.Native;

namespace Autodesk.Factory.AutoCAD
{
    internal static unsafe class NativeMethods
    {
        internal static AcDbObjectIdArray* GetProductRefs(FactProcessProduct* p) => Ids(R(p).ProductRefs);
        internal static void AddProductRef(FactProcessProduct* p, FactProcessProductRef* productRef) => R(p).ProductRefs.Add(IdOf(productRef));
        internal static AcDbObjectIdArray* GetStationOperations(FactProcessStation* p) => Ids(R(p).Operations);

        internal static void* New(ulong size) => Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();

        internal static void Delete(void* p, ulong size) => Marshal.FreeHGlobal((IntPtr)p);

        /// <summary>Builds the locker in the memory given, on the database behind the handle.</summary>
        internal static AcDbXrefFileLocker* ConstructXrefFileLocker(AcDbXrefFileLocker* memory, AcDbDatabase* database)
        {
            NativeObjects.Put((IntPtr)memory, new XrefFileLock { Database = NativeObjects.Get<Database>((IntPtr)database) });
            return memory;
        }

        internal static Acad.ErrorStatus LockFile(AcDbXrefFileLocker* p) => Lock(p).Lock();

        internal static void SetSaveBackToXrefFile(AcDbXrefFileLocker* p, bool yesNo) => Lock(p).SaveBack = yesNo;

        /// <summary>Unlocks the file, saving the drawing back to it when asked to, and forgets the locker.</summary>
        internal static void DestructXrefFileLocker(AcDbXrefFileLocker* p)
        {
            Lock(p).Release();
            NativeObjects.Remove((IntPtr)p);
        }

        static XrefFileLock Lock(AcDbXrefFileLocker* p) => NativeObjects.Get<XrefFileLock>((IntPtr)p);

        sealed class XrefFileLock
        {
            internal Database Database;
            internal bool SaveBack;
            FileStream m_file;

            internal Acad.ErrorStatus Lock()
            {
                if (m_file != null) return Acad.ErrorStatus.eOk;
                if (!File.Exists(Database.Filename)) return Acad.ErrorStatus.eFileNotFound;
                try { m_file = new FileStream(Database.Filename, FileMode.Open, FileAccess.ReadWrite, FileShare.Read); }
                catch (IOException) { return Acad.ErrorStatus.eFileAccessErr; }
                catch (UnauthorizedAccessException) { return Acad.ErrorStatus.eFileAccessErr; }
                return Acad.ErrorStatus.eOk;
            }

            internal void Release()
            {
                if (m_file == null) return;
                m_file.Dispose();
                m_file = null;
                if (SaveBack) Database.SaveAs(Database.Filename, DwgVersion.Current);
            }
        }
    }
}

namespace Autodesk.Factory.AutoCAD.Utilities
{
    public partial class XrefFileLocker
    {
        unsafe void ReleaseFileLocker()
        {
            if (m_fileLocker == null) return;
            NativeMethods.DestructXrefFileLocker(m_fileLocker);
            NativeMethods.Delete(m_fileLocker, 96uL);
            m_fileLocker = null;
        }
    }
}
