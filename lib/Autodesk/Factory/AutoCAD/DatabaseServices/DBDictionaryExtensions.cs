using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.DatabaseServices
{
    public static class DBDictionaryExtensions
    {
        /// <summary>
        /// The dictionary's entry under the key, opened in the transaction as asked; when the key holds none, a new entry is
        /// made and filed there first (the dictionary is then opened for write).
        /// </summary>
        public static T GetOrCreateEntry<T>(this DBDictionary dictionary, string key, OpenMode mode, Transaction transaction) where T : DBObject, new()
        {
            if (!dictionary.Contains(key))
            {
                if (!dictionary.IsWriteEnabled) dictionary.UpgradeOpen();
                var entry = new T();
                dictionary.SetAt(key, entry);
                transaction.AddNewlyCreatedDBObject(entry, true);
            }
            return (T)transaction.GetObject(dictionary.GetAt(key), mode);
        }
    }
}
