using Autodesk.AutoCAD.DatabaseServices;

/// <summary>Adds entities to a test drawing's current space.</summary>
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
}
