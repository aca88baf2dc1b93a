using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.DatabaseServices
{
    public static class ObjectIdExtensions
    {
        /// <summary>The objects, opened for read in the top transaction.</summary>
        public static IEnumerable<T> GetObjects<T>(this IEnumerable<ObjectId<T>> ids) where T : DBObject =>
            ids.Select(id => id.GetObject(OpenMode.ForRead));

        /// <summary>Whether the two sequences hold as many ids.</summary>
        public static bool CountEqual(this IEnumerable<ObjectId> ids, IEnumerable<ObjectId> others) => ids.Count() == others.Count();

        /// <summary>The object seen as another type (a base or derived class of the id's), opened for read in a transaction of its own.</summary>
        public static TResult Use<TObject, TResult>(this IObjectId id, Func<TObject, TResult> work) where TObject : DBObject => Open(id.Id, OpenMode.ForRead, work);

        public static TResult UseForWrite<TObject, TResult>(this IObjectId id, Func<TObject, TResult> work) where TObject : DBObject => Open(id.Id, OpenMode.ForWrite, work);

        internal static TResult Open<TObject, TResult>(ObjectId id, OpenMode mode, Func<TObject, TResult> work) where TObject : DBObject
        {
            using (var transaction = id.Database.TransactionManager.StartTransaction())
            {
                var result = work((TObject)transaction.GetObject(id, mode));
                transaction.Commit();
                return result;
            }
        }
    }
}
