using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.DwgUtils
{
    /// <summary>Proxy entities in a layout (objects of classes no loaded module defines), which the factory commands can only read once exploded.</summary>
    public static class ProxyExploding
    {
        /// <summary>Whether the layout's model space holds proxy entities.</summary>
        public static bool NeedsExploding(this Database database)
        {
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
                var any = space.Cast<ObjectId>().Any(id => transaction.GetObject(id, OpenMode.ForRead) is ProxyEntity);
                transaction.Commit();
                return any;
            }
        }

        /// <summary>Replaces each proxy entity of the layout's model space by the entities it was shown as.</summary>
        public static void BatchExplode(this Database database)
        {
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);
                foreach (var id in space.Cast<ObjectId>().ToList())
                {
                    var proxy = transaction.GetObject(id, OpenMode.ForWrite) as ProxyEntity;
                    if (proxy == null)
                        continue;
                    var parts = new DBObjectCollection();
                    proxy.Explode(parts);
                    foreach (Entity part in parts)
                    {
                        space.AppendEntity(part);
                        transaction.AddNewlyCreatedDBObject(part, true);
                    }
                    proxy.Erase();
                }
                transaction.Commit();
            }
        }
    }
}
