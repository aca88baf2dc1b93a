using System.Collections.Generic;

namespace Autodesk.Factory.Linq
{
    public static class DictionaryExtensions
    {
        /// <summary>The value under the key; the type's default when the dictionary holds none.</summary>
        public static TValue SingleOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) =>
            dictionary.TryGetValue(key, out var value) ? value : default(TValue);
    }
}
