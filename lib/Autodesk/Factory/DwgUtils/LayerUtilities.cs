using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.DwgUtils
{
    public static partial class LayerUtilities
    {
        /// <summary>Whether any of the entities lies on a locked layer (an entity that cannot be changed).</summary>
        public static bool IsAnyEntityOnLockedLayer(this IEnumerable<ObjectId> entityIds)
        {
            var ids = entityIds.Where(id => !id.IsNull).ToList();
            if (ids.Count == 0) return false;
            using (var tr = ids[0].Database.TransactionManager.StartTransaction())
                return ids.Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Entity>()
                    .Any(entity => !entity.LayerId.IsNull && ((LayerTableRecord)tr.GetObject(entity.LayerId, OpenMode.ForRead)).IsLocked);
        }
    }
}
