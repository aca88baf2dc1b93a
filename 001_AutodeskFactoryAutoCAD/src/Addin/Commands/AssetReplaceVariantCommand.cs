/*
 * Runs a stored asset variant replacement for the active document. The entry point calls Execute.
 * OnExecute then looks up an AssetVariantsReplacementContext stored on the document under the
 * command string. From it, OnExecute builds an AssetReplaceVariantRequest with the replacing
 * variant name, the new variant name and the asset family, and executes it against the original
 * asset ID.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Requests;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// This command is used to replace one asset with a list of new assets by creating a replace variant request
    /// </summary>
    internal sealed class AssetReplaceVariantCommand : AddinCommand
    {
        /// <summary>
        /// This value is also the key under which OnExecute finds the replacement context on the
        /// document.
        /// </summary>
        public const string COMMAND_STRING = "FACT_AssetVariantReplacement";

        public AssetReplaceVariantCommand()
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute(Document doc)
        {
            var context = doc.GetValue<AssetVariantsReplacementContext>(COMMAND_STRING);
            // If nothing is stored under the key, the command does nothing, so the context must be
            // set on the document before the command runs.
            if (context != null)
            {
                new AssetReplaceVariantRequest(context.ReplacingVariantName,
                                                            context.NewVariantName, 
                                                            context.AssetFamily).Execute(context.OriginalAssetId);
            }
       }
    }
}
