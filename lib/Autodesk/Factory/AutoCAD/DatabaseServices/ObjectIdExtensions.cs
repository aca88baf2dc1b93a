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
    }
}
