/*
 * Finds a layer by name or creates it. UnlockAllLayers is wrapped in a disposable object, so
 * inside a using block the locked layers stay unlocked, and on disposal only those same layers are
 * locked again.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.DwgUtils
{
    public static partial class LayerUtilities
    {
        /// <summary>The drawing's layer of that name; made (with the default colour) when the drawing has none.</summary>
        public static ObjectId GetOrCreateLayerByName(Database database, string layerName)
        {
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead);
                ObjectId id;
                if (layers.Has(layerName))
                    id = layers[layerName];
                else
                {
                    // The table is opened for write only when a layer has to be added.
                    layers.UpgradeOpen();
                    var layer = new LayerTableRecord { Name = layerName };
                    id = layers.Add(layer);
                    transaction.AddNewlyCreatedDBObject(layer, true);
                }
                // Both branches commit, and this commit is what keeps a newly added layer.
                transaction.Commit();
                return id;
            }
        }
    }

    /// <summary>Unlocks the drawing's locked layers for as long as it lives; disposing it locks them again.</summary>
    public sealed class UnlockDatabaseLayersUtility : System.IDisposable
    {
        readonly Database m_database;
        /// <summary>
        /// Holds only the layers this object unlocked, so a layer that was already unlocked before
        /// it was created stays unlocked after Dispose.
        /// </summary>
        readonly System.Collections.Generic.List<ObjectId> m_unlockedLayerIds;

        public UnlockDatabaseLayersUtility(Database database)
        {
            m_database = database;
            database.UnlockAllLayers(out m_unlockedLayerIds);
        }

        public void Dispose()
        {
            using (Transaction transaction = m_database.TransactionManager.StartTransaction())
            {
                // A layer erased while this object was alive is skipped rather than opened for
                // write.
                foreach (ObjectId id in m_unlockedLayerIds)
                    if (!id.IsErased)
                        ((LayerTableRecord)transaction.GetObject(id, OpenMode.ForWrite)).IsLocked = true;
                transaction.Commit();
            }
        }
    }
}
