/*
 * Inserts an asset instance into the active drawing, using the asset context stored on the native
 * document under "FACT_AssetContext". OnExecute reads that value, which is either an
 * AssetVariantContext carrying a family and its active variant name or a bare Family whose own
 * active variant is used. Both paths hand the family and variant name to InstanceAsset, which
 * creates the entity and then instances it. With no stored context the command returns at once;
 * otherwise the view is regenerated even when creation was cancelled.
 */
using Autodesk.AutoCAD.ApplicationServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Entities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;

using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.AssetService.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Command to insert an asset instance in the active drawing.
    /// </summary>
    internal sealed class AssetInstanceCommand : FactoryAddinCommand
    {
        /// <summary>
        /// The command name used to invoke the command from AutoCAD.
        /// </summary>
        public const string COMMAND_STRING = "FACT_AssetInstance";

        public AssetInstanceCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// The command entry point.
        /// </summary>
        [CommandMethod("FACT", COMMAND_STRING, null, CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        /// <summary>
        /// Gets the current can execute result.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // The command is offered only while the ribbon view model reports model space.
            return FactoryAddin.RibbonViewModel.InModelSpace;
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            var value = factoryDoc.NativeDocument.GetValue<object>("FACT_AssetContext");
            if (value == null)
            {
                return;
            }

            // A context is checked first, so only a value that is not one is cast to Family below.
            var context = value as AssetVariantContext;
            if (context != null)
            {
                InstanceAsset(factoryDoc.NativeDocument,
                    context.Family, context.ActiveVariantName);
            }
            else
            {
                // Any stored value that is neither an AssetVariantContext nor a Family makes this
                // cast throw InvalidCastException.
                var assetFamily = (Family)value;
                var variant = assetFamily.GetActiveVariant();
                // A family with no active variant passes a null variant name on unchanged.
                var variantName = variant?.VariantName;
                InstanceAsset(factoryDoc.NativeDocument, assetFamily, variantName);
            }

            // Force redraw AutoCAD view
            factoryDoc.NativeDocument.Editor.Regen();
        }

        private void InstanceAsset(Document factoryDoc, Family family, string activeVariantName)
        {
            var assetEntity = AssetInstance.CreateAssetInstanceByFamily(factoryDoc, family, activeVariantName);
            // A null entity is treated as a cancelled creation, so nothing is instanced.
            if (assetEntity == null)
            {
                // Cancelled
                return;
            }

            assetEntity.InstanceAsset();
        }
    }
}
