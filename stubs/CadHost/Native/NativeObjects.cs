// Stand-in for the host's native memory: a "native" object is a managed record kept here under an opaque handle.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace CadHost
{
    /// <summary>A record that a wrapper class stands for.</summary>
    public interface INativeObject
    {
        string ClassName { get; }
        void DwgOutFields(DwgFiler filer);
        void DwgInFields(DwgFiler filer);
    }

    /// <summary>Safe to use from several threads (tests run side by side).</summary>
    public static class NativeObjects
    {
        static readonly Dictionary<IntPtr, object> s_records = new Dictionary<IntPtr, object>();
        static readonly HashSet<IntPtr> s_owned = new HashSet<IntPtr>();
        static readonly Dictionary<string, Func<INativeObject>> s_classes = new Dictionary<string, Func<INativeObject>>();

        /// <summary>Keeps the record under a new handle (a block of native memory of its own).</summary>
        public static IntPtr Add(object record)
        {
            var p = Marshal.AllocHGlobal(8);
            lock (s_records) { s_records[p] = record; s_owned.Add(p); }
            return p;
        }

        /// <summary>Keeps the record at memory the caller allocated (a native constructor run in place).</summary>
        public static IntPtr Put(IntPtr p, object record)
        {
            lock (s_records) s_records[p] = record;
            return p;
        }

        public static object Get(IntPtr p)
        {
            lock (s_records) return s_records.TryGetValue(p, out var r) ? r : null;
        }

        public static T Get<T>(IntPtr p) where T : class => (T)Get(p);

        public static void Remove(IntPtr p)
        {
            lock (s_records)
            {
                s_records.Remove(p);
                if (s_owned.Remove(p)) Marshal.FreeHGlobal(p);
            }
            Autodesk.AutoCAD.Runtime.RXObject.Forget(p);
        }

        public static void RegisterClass(string className, Func<INativeObject> create)
        {
            lock (s_classes) s_classes[className] = create;
        }

        public static INativeObject Create(string className)
        {
            Func<INativeObject> create;
            lock (s_classes) s_classes.TryGetValue(className, out create);
            if (create == null)
            {
                // A class is registered when its module starts, as a native module registers its classes on load.
                System.Runtime.CompilerServices.RuntimeHelpers.RunModuleConstructor(Autodesk.AutoCAD.Runtime.RXObject.WrapperType(className).Module.ModuleHandle);
                lock (s_classes) s_classes.TryGetValue(className, out create);
            }
            return create?.Invoke();
        }
    }
}
