/*
 * Opens each layer record for read, switches only the locked ones to write, and reports their ids,
 * so a caller such as UnlockDatabaseLayersUtility can lock exactly those layers again.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.DwgUtils
{
    public static partial class LayerUtilities
    {
        /// <summary>Unlocks every locked layer of the drawing; the layers unlocked are given back (to lock them again).</summary>
        public static void UnlockAllLayers(this Database database, out List<ObjectId> unlockedLayerIds)
        {
            // The list is created before the transaction, so when no layer is locked the caller
            // gets an empty list, not null.
            unlockedLayerIds = new List<ObjectId>();
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                var layerTable = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead);
                foreach (ObjectId id in layerTable)
                {
                    var layer = (LayerTableRecord)transaction.GetObject(id, OpenMode.ForRead);
                    if (!layer.IsLocked)
                        continue;
                    layer.UpgradeOpen();
                    layer.IsLocked = false;
                    unlockedLayerIds.Add(id);
                }
                transaction.Commit();
            }
        }
    }
}
