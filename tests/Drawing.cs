using System;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin;

/// <summary>Adds entities to a test drawing's current space; runs a command behind the licence check; reads what work writes.</summary>
static class Drawing
{
    internal static ObjectId Append(Database db, Entity entity)
    {
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var id = ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(entity);
            tr.AddNewlyCreatedDBObject(entity, true);
            tr.Commit();
            return id;
        }
    }

    /// <summary>The command's own OnExecute on the document or factory document, as after the licence check.</summary>
    internal static void Run(AddinCommand command, object document) =>
        command.GetType().GetMethod("OnExecute", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { document.GetType() }, null)
            .Invoke(command, new[] { document });

    /// <summary>What the work writes on the command line.</summary>
    internal static string Output(Action work)
    {
        var output = new StringWriter();
        var before = Console.Out;
        Console.SetOut(output);
        try { work(); }
        finally { Console.SetOut(before); }
        return output.ToString();
    }
}
