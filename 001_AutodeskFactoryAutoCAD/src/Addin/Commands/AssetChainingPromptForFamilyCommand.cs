using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Objects;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Same as the asset chaining command, but the family and variant are typed at the command line
    /// instead of taken from the asset browser.
    /// </summary>
    internal class AssetChainingPromptForFamilyCommand : AssetChainingCommand
    {
        /// <summary>
        /// The command name used to invoke the command from AutoCAD.
        /// </summary>
        public new const string COMMAND_STRING = "FACT_AssetChainingPromptForFamily";

        public AssetChainingPromptForFamilyCommand() : base()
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
            // Also disabled while an xref is being edited in place.
            return FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace;
        }

        /// <summary>
        /// prompts for asset chain family and variant and load them
        /// </summary>
        /// <param name="assetChainFamily">asset chain family to load</param>
        /// <param name="variantName">variant name of asset chain family to load</param>
        /// <returns>true if a family and variant were chosen, false if the prompt was cancelled</returns>
        protected override bool LoadAssetChainFamilyAndVariant(out Family assetChainFamily, out string variantName)
        {
            assetChainFamily = null;
            variantName = null;

            var ed = m_factoryDocument.NativeDocument.Editor;

            var options = new PromptStringOptions(Environment.NewLine + Resources.AssetChainingPromptForFamilyName)
            {
                AllowSpaces = true,
                UseDefaultValue = false
            };

            PromptResult promptResult;
            while (true)
            {
                // prompt for the family name
                promptResult = ed.GetString(options);
                // Any non-OK result, including cancel, ends the command without drawing.
                if (promptResult.Status != PromptStatus.OK)
                {
                    return false;
                }
                var familyName = promptResult.StringResult;
                // An empty name is refused and asked for again.
                if (string.IsNullOrEmpty(familyName))
                {
                    ed.WriteMessage(
                        Environment.NewLine +
                        Resources.AssetChainingInvalidInput +
                        Environment.NewLine
                    );
                    continue;
                }

                // Local data sources are reloaded on every attempt before the family is looked up
                // by name.
                FactoryCore.AssetDataService.AssetDataSources.LoadDataSources(DataSourceType.Local);
                assetChainFamily = FactoryCore.AssetDataService.AssetDataSources.GetFamilyByName(familyName);
                // A family that exists but is not an asset chain is reported the same way as a
                // missing one.
                if (assetChainFamily != null && assetChainFamily.IsAssetChain)
                {
                    break;  // exit loop
                }

                // family not found
                var errorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AssetChainingFamilyNotFound, familyName);
                ed.WriteMessage(Environment.NewLine + errorMessage + Environment.NewLine);
            }

            // loop until we get a valid variant name
            // variant can be left blank which means use default variant
            options = new PromptStringOptions(Environment.NewLine + Resources.AssetChainingPromptForVariantName)
            {
                AllowSpaces = true,
                UseDefaultValue = false
            };
            while (true)
            {
                // prompt for the variant name
                promptResult = ed.GetString(options);
                if (promptResult.Status != PromptStatus.OK)
                {
                    return false;
                }
                
                // Variant names are checked against the straight segment family, matching how the
                // base command resolves them.
                var assetChainSegmentFamily = assetChainFamily.AssetChainStraightSegmentFamily;
                // A lone question mark lists the available variants and prompts again.
                if (promptResult.StringResult == "?")
                {
                    // display the available variants
                    ed.WriteMessage(Resources.AssetChainingAvailableVariant);
                    ed.WriteMessage(Environment.NewLine + Resources.AssetChainingDefaultVariant + Environment.NewLine);
                    foreach (var variant in assetChainSegmentFamily.Variants)
                    {
                        ed.WriteMessage(Environment.NewLine + variant.VariantName + Environment.NewLine);
                    }
                    continue;
                }

                variantName = promptResult.StringResult;
                // no user entry (which indicates default variant #) is allowed...
                if (string.IsNullOrEmpty(variantName))
                {
                    break; // exit loop
                }
              
                // or must be a valid variant name
                if (assetChainSegmentFamily.GetVariantWithName(variantName) != null)
                {
                    break;  // exit loop
                }

                // variant not found
                var errorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.AssetChainingVariantNotFound, variantName, assetChainFamily.Name);
                ed.WriteMessage(Environment.NewLine + errorMessage + Environment.NewLine);
            }

            return true;
        }
    }
}
