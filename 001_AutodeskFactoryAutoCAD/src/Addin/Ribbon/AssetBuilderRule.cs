/*
 * Reports whether the active AutoCAD drawing is in the asset builder environment, as recorded in
 * the asset builder context of its factory document.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using System.Windows;

namespace Autodesk.Factory.AutoCAD.Addin.Ribbon
{
    public class AssetBuilderRule
    {
        public const string UserData_FactInAssetBuilderCommand = "FACT_InAssetBuilderCommand";

        public static bool ShowAssetBuilderTab
        {
            get
            {
                // Starts false, so a missing active document, factory document or asset builder
                // context each yield false.
                bool ret = false;
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return ret;
                FactoryDocument factoryDoc = FactoryDocument.Find(doc);

                if (factoryDoc != null && factoryDoc.AssetBuilderContext != null)
                {
                    ret = factoryDoc.AssetBuilderContext.IsUnderAssetBuilderEnvironment;
                }
                return ret;
            }
        }
    }
}
