/*
 * Adds a new entity to the drawing's model space within a transaction of its own, committed before
 * the new id is returned.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.Common.Dwg.Extensions
{
    public static class EntityExtensions
    {
        /// <summary>Adds the new entity to the drawing's model space; its id.</summary>
        public static ObjectId AddToModelSpace(this Entity entity, Database database)
        {
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                // Opened for write because appending an entity changes the model space record.
                var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);
                var id = modelSpace.AppendEntity(entity);
                // Lets the transaction take charge of the new entity, so the commit below keeps
                // it.
                transaction.AddNewlyCreatedDBObject(entity, true);
                transaction.Commit();
                return id;
            }
        }
    }
}
