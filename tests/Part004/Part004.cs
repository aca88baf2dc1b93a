using System;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Models;
using CadHost;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

// The host stand-in, like the host, is single-threaded (its object tables are plain static dictionaries).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Makes part 004's objects the way the host reads them back: a record of the class, then its wrapper.</summary>
static class Part004
{
    /// <summary>A new object of the native class, kept in the named objects dictionary.</summary>
    internal static T New<T>(Transaction tr, Database db, string className) where T : DBObject
    {
        var obj = (T)RXObject.Create(NativeObjects.Add(NativeObjects.Create(className)), true);
        var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
        nod.SetAt(Guid.NewGuid().ToString(), obj);
        tr.AddNewlyCreatedDBObject(obj, true);
        return obj;
    }

    internal static T Open<T>(Transaction tr, ObjectId id, OpenMode mode = OpenMode.ForRead) where T : DBObject => (T)tr.GetObject(id, mode);

    internal static void Throws(ErrorStatus status, Action action) => Xunit.Assert.Equal(status, Xunit.Assert.Throws<Exception>(action).ErrorStatus);
}
