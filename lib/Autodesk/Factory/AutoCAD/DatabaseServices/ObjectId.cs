using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.DatabaseServices
{
    /// <summary>An object id that knows the type of its object, and opens it for a piece of work.</summary>
    public struct ObjectId<T> : IEquatable<ObjectId<T>> where T : DBObject
    {
        public ObjectId(ObjectId id) { Id = id; }

        public static ObjectId<T> Null => default(ObjectId<T>);

        public ObjectId Id { get; }

        public bool IsNull => Id.IsNull;

        public T GetObject(OpenMode mode) => (T)Id.GetObject(mode);

        /// <summary>Opens the object for read in a transaction of its own and returns what the work gives.</summary>
        public TResult Use<TResult>(Func<T, TResult> work) => Open(OpenMode.ForRead, work);

        public void Use(Action<T> work) => Open(OpenMode.ForRead, (T o) => { work(o); return true; });

        /// <summary>Opens the object for write in a transaction of its own, committed when the work is done.</summary>
        public TResult UseForWrite<TResult>(Func<T, TResult> work) => Open(OpenMode.ForWrite, work);

        public void UseForWrite(Action<T> work) => Open(OpenMode.ForWrite, (T o) => { work(o); return true; });

        TResult Open<TResult>(OpenMode mode, Func<T, TResult> work)
        {
            using (var transaction = Id.Database.TransactionManager.StartTransaction())
            {
                var result = work((T)transaction.GetObject(Id, mode));
                transaction.Commit();
                return result;
            }
        }

        public static implicit operator ObjectId(ObjectId<T> id) => id.Id;

        public static bool operator ==(ObjectId<T> a, ObjectId<T> b) => a.Equals(b);

        public static bool operator !=(ObjectId<T> a, ObjectId<T> b) => !a.Equals(b);

        public bool Equals(ObjectId<T> other) => Id == other.Id;

        public override bool Equals(object obj) => obj is ObjectId<T> id && Equals(id);

        public override int GetHashCode() => Id.GetHashCode();
    }
}
