/*
 * Keeps one string per key as the first value of an xrecord, inside a named dictionary of the
 * drawing's named objects dictionary. Read gives null when the dictionary or the key is absent.
 * Write creates the dictionary and the xrecord when they are missing, and replaces the data of an
 * xrecord that already exists.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.DwgUtils
{
    /// <summary>Text the product keeps in a drawing: an xrecord under a key of a dictionary of the named objects dictionary.</summary>
    internal static class DrawingData
    {
        public static string Read(Database database, string dictionaryName, string key)
        {
            using (var tr = database.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                if (!nod.Contains(dictionaryName)) return null;
                var dictionary = (DBDictionary)tr.GetObject(nod.GetAt(dictionaryName), OpenMode.ForRead);
                if (!dictionary.Contains(key)) return null;
                // Only the first value is read, and a value that is not a string gives null.
                return ((Xrecord)tr.GetObject(dictionary.GetAt(key), OpenMode.ForRead)).Data.AsArray()[0].Value as string;
            }
        }

        public static void Write(Database database, string dictionaryName, string key, string text)
        {
            using (var tr = database.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary dictionary;
                if (nod.Contains(dictionaryName))
                    dictionary = (DBDictionary)tr.GetObject(nod.GetAt(dictionaryName), OpenMode.ForWrite);
                else
                {
                    // The named objects dictionary is opened for write only when a new dictionary
                    // has to be added to it.
                    nod.UpgradeOpen();
                    dictionary = new DBDictionary();
                    nod.SetAt(dictionaryName, dictionary);
                    // New objects have to be added to the transaction, or they are not kept when
                    // it commits.
                    tr.AddNewlyCreatedDBObject(dictionary, true);
                }
                // Group code 1 marks a text value.
                var data = new ResultBuffer(new TypedValue(1, text));
                if (dictionary.Contains(key))
                    ((Xrecord)tr.GetObject(dictionary.GetAt(key), OpenMode.ForWrite)).Data = data;
                else
                {
                    var record = new Xrecord { Data = data };
                    dictionary.SetAt(key, record);
                    tr.AddNewlyCreatedDBObject(record, true);
                }
                // Without this commit, disposing the transaction rolls back every change made in
                // it.
                tr.Commit();
            }
        }
    }
}
