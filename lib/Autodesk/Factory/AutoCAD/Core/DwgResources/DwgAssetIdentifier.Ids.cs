using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.DwgResources
{
    public static partial class DwgAssetIdentifier
    {
        /// <summary>Whether the id is a block definition that is an asset block.</summary>
        public static bool IsAssetBlockTableRecord(this ObjectId id)
        {
            if (id.IsNull || id.IsErased) return false;
            using (var tr = id.Database.TransactionManager.StartTransaction())
                return tr.GetObject(id, OpenMode.ForRead) is BlockTableRecord block && IsAssetBlockTableRecord(block);
        }
    }
}
