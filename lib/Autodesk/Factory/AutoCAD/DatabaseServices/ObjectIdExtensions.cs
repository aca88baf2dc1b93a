using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.DatabaseServices
{
    public static class FactoryObjectIdExtensions
    {
        /// <summary>The objects, opened for read in the top transaction.</summary>
        public static IEnumerable<T> GetObjects<T>(this IEnumerable<ObjectId<T>> ids) where T : DBObject =>
            ids.Select(id => id.GetObject(OpenMode.ForRead));

        /// <summary>The objects of the type (or derived from it) among the ids, opened in the top transaction.</summary>
        public static IEnumerable<T> OfType<T>(this IEnumerable<ObjectId> ids, OpenMode mode) where T : DBObject =>
            ids.Where(id => id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(T)))).Select(id => (T)id.GetObject(mode));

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
