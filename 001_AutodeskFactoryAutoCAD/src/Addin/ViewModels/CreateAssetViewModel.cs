using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    /// <summary>The block an asset is created from: the block definition chosen (in the asset builder), as an asset block.</summary>
    internal class CreateAssetViewModel
    {
        /// <summary>The block definition of the id; none (SelectedBlock null) when the id is null or erased or names no block definition.</summary>
        public CreateAssetViewModel(ObjectId selectedBlockId)
        {
            if (selectedBlockId.IsNull || selectedBlockId.IsErased)
                return;

            using (Transaction transaction = selectedBlockId.Database.TransactionManager.StartTransaction())
            {
                var blockDef = transaction.GetObject(selectedBlockId, OpenMode.ForRead) as BlockTableRecord;
                if (blockDef != null)
                    SelectedBlock = new AssetBlockViewModel(blockDef);
                transaction.Commit();
            }
        }

        public AssetBlockViewModel SelectedBlock { get; private set; }
    }
}
