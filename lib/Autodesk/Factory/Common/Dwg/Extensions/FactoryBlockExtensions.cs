using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.DwgResources;

namespace Autodesk.Factory.Common.Dwg.Extensions
{
    public static class FactoryBlockExtensions
    {
        /// <summary>The factory block of an asset's drawing: the first block definition that holds asset data; null when none does.</summary>
        public static ObjectId GetFactoryBlockId(this Database database)
        {
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                return blockTable.Cast<ObjectId>().FirstOrDefault(id =>
                    DwgAssetIdentifier.IsAssetBlockTableRecord((BlockTableRecord)transaction.GetObject(id, OpenMode.ForRead)));
            }
        }
    }
}
