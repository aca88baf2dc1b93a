using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Properties;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    /// <summary>Drawings inserted as a group of assets.</summary>
    public static class InsertAssetGroupUtils
    {
        /// <summary>Whether the drawing is an asset group: its model space holds an asset instance. When it is not, the user is told.</summary>
        public static bool ValidateSelectedFile(Database database)
        {
            bool valid;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
                valid = modelSpace.Cast<ObjectId>().Any(id => DwgAssetIdentifier.IsAssetInstance(transaction.GetObject(id, OpenMode.ForRead)));
                transaction.Commit();
            }
            if (!valid)
                ErrorReporter.ReportError(Resource.InsertAssetGroup_Title, Resource.InsertAssetGroup_InvalidFile);
            return valid;
        }
    }
}
