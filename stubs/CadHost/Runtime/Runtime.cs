// Stand-in for the host's runtime API: wrappers of native objects, runtime classes, errors, native memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using CadHost;

namespace Autodesk.AutoCAD.Runtime
{
    public partial class DisposableWrapper : IDisposable
    {
        /// <summary>
        /// This stub declares no finalizer, unlike the host's DisposableWrapper, so a wrapper that
        /// is never disposed deletes nothing when it is collected, even with AutoDelete set.
        /// </summary>
        protected DisposableWrapper() { }

        protected DisposableWrapper(IntPtr unmanagedPointer, bool autoDelete)
        {
            UnmanagedObject = unmanagedPointer;
            AutoDelete = autoDelete;
        }

        public IntPtr UnmanagedObject { get; protected internal set; }
        public bool AutoDelete { get; protected internal set; }
        public bool IsDisposed { get; protected internal set; }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (AutoDelete && UnmanagedObject != IntPtr.Zero)
                DeleteUnmanagedObject();
        }

        protected virtual void DeleteUnmanagedObject()
        {
            NativeObjects.Remove(UnmanagedObject);
            UnmanagedObject = IntPtr.Zero;
        }
    }

    public partial class RXObject : DisposableWrapper
    {
        static readonly Dictionary<IntPtr, RXObject> s_wrappers = new Dictionary<IntPtr, RXObject>();
        static readonly Dictionary<string, Type> s_wrapperTypes = new Dictionary<string, Type>();

        protected RXObject() { }

        protected RXObject(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete)
        {
            if (unmanagedPointer != IntPtr.Zero && !(NativeObjects.Get(unmanagedPointer) is RXObject))
                lock (s_wrappers) s_wrappers[unmanagedPointer] = this;
        }

        /// <summary>The wrapper of a native object: the one already made for it, else a new one of the
        /// type that carries [Wrapper] with the record's class name.</summary>
        public static RXObject Create(IntPtr unmanagedPointer, bool autoDelete)
        {
            var record = NativeObjects.Get(unmanagedPointer);
            if (record == null) return null;
            if (record is RXObject self) return self;
            lock (s_wrappers)
            {
                if (s_wrappers.TryGetValue(unmanagedPointer, out var known) && !known.IsDisposed) return known;
                var type = WrapperType(((INativeObject)record).ClassName);
                var wrapper = (RXObject)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[] { unmanagedPointer, autoDelete }, null);
                return s_wrappers[unmanagedPointer] = wrapper;
            }
        }

        /// <summary>The native object is gone: its memory may hold another one later.</summary>
        internal static void Forget(IntPtr unmanagedPointer)
        {
            lock (s_wrappers) s_wrappers.Remove(unmanagedPointer);
        }

        internal static Type WrapperType(string className)
        {
            if (!s_wrapperTypes.TryGetValue(className, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => t.GetCustomAttribute<WrapperAttribute>(false)?.ClassName == className)
                    ?? throw new Exception(ErrorStatus.NotImplementedYet);
                s_wrapperTypes[className] = type;
            }
            return type;
        }

        public static RXClass GetClass(Type type) => RXClass.Get(type);
    }

    /// <summary>A runtime class: the managed type that stands for it.</summary>
    public sealed partial class RXClass
    {
        static readonly Dictionary<Type, RXClass> s_classes = new Dictionary<Type, RXClass>();
        readonly Type m_type;

        RXClass(Type type) { m_type = type; }

        internal static RXClass Get(Type type)
        {
            lock (s_classes) return s_classes.TryGetValue(type, out var c) ? c : s_classes[type] = new RXClass(type);
        }

        public string Name => m_type.GetCustomAttribute<WrapperAttribute>(false)?.ClassName ?? m_type.Name;

        public bool IsDerivedFrom(RXClass other) => other.m_type.IsAssignableFrom(m_type);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WrapperAttribute : Attribute
    {
        public WrapperAttribute(string className) { ClassName = className; }
        public string ClassName { get; }
    }

    public enum ErrorStatus
    {
        OK = 0, NotImplementedYet, InvalidInput, KeyNotFound, DuplicateKey, NullObjectId, WasErased, NotOpenForRead, NotOpenForWrite,
        NoActiveTransactions, WrongDatabase, InvalidExtents, FileNotFound, InvalidDwgVersion, WasOpenForWrite, LockViolation
    }

    public partial class Exception : System.Exception
    {
        /// <summary>
        /// The message is the bare status name, such as "WasOpenForWrite", whereas the host's
        /// exception reports it with a leading "e", such as "eWasOpenForWrite".
        /// </summary>
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }

    /// <summary>Raw native memory for objects built in place by the native side.</summary>
    public static unsafe class AsdkMemoryManagement
    {
        public static T* Allocate<T>() where T : unmanaged => (T*)Marshal.AllocHGlobal(sizeof(T));

        public static void Free<T>(T* p) where T : unmanaged
        {
            NativeObjects.Remove((IntPtr)p);
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }
}
