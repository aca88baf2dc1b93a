/*
 * Tells whether a sequence is empty: Any stops at its first element.
 */
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Factory.Linq
{
    public static class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> items) => !items.Any();
    }
}
