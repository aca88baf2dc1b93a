/*
 * Detects value clashes among factory objects or typed object ids and generates names that avoid
 * them. HasPropertyValue reports whether any item other than the given one satisfies a predicate.
 * GetUniqueName formats the item's current value with rising indexes until HasPropertyValue finds
 * no clash, comparing exactly. GetUniqueDisplayName fills a caller-supplied format from a
 * caller-held counter and checks results case-insensitively against existing display names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;

namespace Autodesk.Factory.Models
{
    //This class contains methods useful for naming properties
    public static class PropertyNaming
    {
        /// <summary>
        /// The given item is excluded by Id, so objects sharing its Id never count. An empty
        /// sequence gives false.
        /// </summary>
        public static bool HasPropertyValue<T>(IEnumerable<T> items, T item, Func<T, bool> predicate)
            where T : FactoryObject
        {
            return items.Where(i => i.Id != item.Id)
                .Where(i => predicate(i))
                .Any();
        }

        /// <summary>
        /// Excluded by id equality, so repeated copies of the same id never count as a clash.
        /// </summary>
        public static bool HasPropertyValue<TDBObject>(this IEnumerable<ObjectId<TDBObject>> items,
            ObjectId<TDBObject> item,
            Func<ObjectId<TDBObject>, bool> predicate)
            where TDBObject : Autodesk.AutoCAD.DatabaseServices.DBObject
        {
            return items
                .Where(i => i != item)
                .Where(i => predicate(i))
                .Any();
        }

        /// <summary>
        /// Each attempt formats selector(item) with the next index, starting at 1. The item itself
        /// is not changed here. Example: if the index-1 result already belongs to another item,
        /// index 2 is tried next.
        /// </summary>
        public static string GetUniqueName<T>(IEnumerable<T> items, T item, Func<T, string> selector)
            where T : FactoryObject
        {
            string newName;
            int nextIndex = 1;
            do
            {
                newName = string.Format(CultureInfo.CurrentCulture,
                                        Autodesk.Factory.Models.Properties.Resources.MakeUniqueNameFormat,
                                        selector(item),
                                        nextIndex++);
            }
            while (HasPropertyValue(items, item, s => selector(s) == newName));
            return newName;
        }

        public static string GetUniqueName<TDBObject>(this IEnumerable<ObjectId<TDBObject>> items,
            ObjectId<TDBObject> item,
            Func<ObjectId<TDBObject>, string> selector)
            where TDBObject : Autodesk.AutoCAD.DatabaseServices.DBObject
        {
            string newName;
            int nextIndex = 1;
            do
            {
                newName = string.Format(CultureInfo.CurrentCulture,
                                        Autodesk.Factory.Models.Properties.Resources.MakeUniqueNameFormat,
                                        selector(item),
                                        nextIndex++);
            }
            while (HasPropertyValue<TDBObject>(items, item, s => selector(s) == newName));
            return newName;
        }

        public static string GetUniqueDisplayName<T>(this IEnumerable<ObjectId<T>> items, string strDefaultName, ref int index)
            where T : Autodesk.Factory.AutoCAD.Models.Object
        {
            return GetUniqueDisplayName(items.GetObjects().Select(item => item.DisplayName), strDefaultName, ref index);
        }

        public static string GetUniqueDisplayName(IEnumerable<FactoryObject> items,
            string strDefaultName,
            ref int index)
        {
            return GetUniqueDisplayName(items.Select(item => item.DisplayName), strDefaultName, ref index);
        }

        /// <summary>
        /// The index is advanced past every value tried and is left one past the returned one.
        /// Example: with index 1 and the result for 1 already present, 1 and then 2 are tried; the
        /// result for 2 is returned and index becomes 3.
        /// </summary>
        private static string GetUniqueDisplayName(IEnumerable<string> existingNames, string strDefaultName, ref int index)
        {
            var set = new HashSet<string>(existingNames, StringComparer.CurrentCultureIgnoreCase);
            string newName;
            do
            {
                newName = string.Format(CultureInfo.CurrentCulture,
                                        strDefaultName,
                                        index++);
            }
            while (set.Contains(newName));
            return newName;
        }
    }
}
