using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.DatabaseServices
{
    /// <summary>An object id that knows the type of its object, and opens it for a piece of work.</summary>
    public struct ObjectId<T> : IEquatable<ObjectId<T>>, IObjectId where T : DBObject
    {
        public ObjectId(ObjectId id) { Id = id; }

        public static ObjectId<T> Null => default(ObjectId<T>);

        public ObjectId Id { get; }

        public bool IsNull => Id.IsNull;

        public bool IsErased => Id.IsErased;

        public bool IsValid => Id.IsValid;

        public Database Database => Id.Database;

        public T GetObject(OpenMode mode) => (T)Id.GetObject(mode);

        /// <summary>The object opened in the top transaction: 'w' for write, anything else for read.</summary>
        public T this[char mode] => GetObject(mode == 'w' ? OpenMode.ForWrite : OpenMode.ForRead);

        /// <summary>Opens the object for read in a transaction of its own and returns what the work gives.</summary>
        public TResult Use<TResult>(Func<T, TResult> work) => Open(OpenMode.ForRead, work);

        public void Use(Action<T> work) => Open(OpenMode.ForRead, (T o) => { work(o); return true; });

        /// <summary>Opens the object for write in a transaction of its own, committed when the work is done.</summary>
        public TResult UseForWrite<TResult>(Func<T, TResult> work) => Open(OpenMode.ForWrite, work);

        public void UseForWrite(Action<T> work) => Open(OpenMode.ForWrite, (T o) => { work(o); return true; });

        public void ForWrite(Action<T> work) => UseForWrite(work);

        TResult Open<TResult>(OpenMode mode, Func<T, TResult> work) => FactoryObjectIdExtensions.Open(Id, mode, work);

        public static implicit operator ObjectId(ObjectId<T> id) => id.Id;

        public static bool operator ==(ObjectId<T> a, ObjectId<T> b) => a.Equals(b);

        public static bool operator !=(ObjectId<T> a, ObjectId<T> b) => !a.Equals(b);

        public bool Equals(ObjectId<T> other) => Id == other.Id;

        public override bool Equals(object obj) => obj is ObjectId<T> id && Equals(id);

        public override int GetHashCode() => Id.GetHashCode();
    }

    /// <summary>An id that knows the type of its object, whatever that type.</summary>
    public interface IObjectId
    {
        ObjectId Id { get; }
    }
}
