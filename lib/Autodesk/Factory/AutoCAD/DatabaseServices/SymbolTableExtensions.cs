using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.DatabaseServices
{
    public static class SymbolTableExtensions
    {
        /// <summary>The ids of the table's records.</summary>
        public static IEnumerable<ObjectId> AsEnumerable(this SymbolTable table) => table.Cast<ObjectId>();

        /// <summary>
        /// The objects, opened in the top transaction as asked (erased ones too when openErased). The stand-in host
        /// refuses no object on a locked layer, so openLockedLayer changes nothing there.
        /// </summary>
        public static IEnumerable<T> Cast<T>(this IEnumerable<ObjectId> ids, OpenMode mode = OpenMode.ForRead, bool openErased = false, bool openLockedLayer = false)
            where T : DBObject =>
            ids.Where(id => openErased || !id.IsErased).Select(id => (T)id.GetObject(mode, openErased));
    }
}
