using System.Collections.Generic;

namespace Autodesk.Factory.FactoryApiCurrency.AssetLibrary
{
    /// <summary>What the asset library asks of the CAD host about an asset's component drawing.</summary>
    public interface IAssetOperator
    {
        /// <summary>Points the drawing's links to its asset at the asset's new name; whether any link changed.</summary>
        bool UpdateAssetOLELinks(string componentFilePath, string oldAssetName);

        /// <summary>Renames the blocks of the drawing for the family's new id.</summary>
        void RenameBlocks(string dwgFilePath, string newFamilyId, IDictionary<string, string> oldBlockNamesToNewBlockNames);

        /// <summary>The connector class the component drawing names; empty when it names none.</summary>
        string GetConnectorClass(string componentFilePath);
    }
}
