/*
 * Converts asset chains, meaning polylines that HasRouteIntelligence accepts, through
 * AutoCADAssetChainUtils. OnExecute uses the pickfirst selection when it holds chains. Otherwise
 * it prompts for a selection that OnSelectionAdded filters as objects are added, and the "LL"
 * keyword takes every chain in the database instead. An indeterminate progress window without a
 * cancel button covers the conversion, and any equipment tags reported missing are listed
 * afterwards. A static overload converts a whole database under the same kind of progress window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Common.Dwg.Extensions;
using Autodesk.Factory.Core.AssetService.Utility;
using Visibility = System.Windows.Visibility;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class ConvertAssetChainCommand : FactoryAddinCommand, IUICommand
    {
        public const string COMMAND_STRING = @"FACT_ConvertChain";

        public ConvertAssetChainCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", "FACT_ConvertChain", CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace | CommandFlags.Redraw)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute(FactoryDocument factDoc)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            bool bConvertAll = false;

            // The implied pickfirst selection is tried first; GetSelectedAssetChains drops any
            // objects in it that are not chains.
            PromptSelectionResult selRes = ed.SelectImplied();
            Collection<ObjectId> assetChainIds = GetSelectedAssetChains(selRes);

            // if no items selected ask the user if they would like to select all asset chains.
            if (assetChainIds.Count == 0)
            {
                PromptSelectionOptions options = new PromptSelectionOptions();

                options.Keywords.Add("LL", "LL", Resources.ConvertAssetChain_Keyword_All);
                options.MessageForAdding = Resources.ConvertAssetChain_SelectPrompt + options.Keywords.GetDisplayString(true);
                // Choosing the keyword loads every asset chain, marks the run as convert-all and
                // sends "\x3" to end the open prompt; because that prompt then does not return OK,
                // the check below keeps the full list.
                options.KeywordInput += (sender, e) =>
                {
                    doc.SendStringToExecute("\x3", false, false, false);
                    assetChainIds = AutoCADAssetChainUtils.GetAllAssetChains(doc.Database);
                    bConvertAll = true;
                };

                // The filter is attached only for this prompt and detached right after it, so
                // other selections in the editor are not filtered.
                ed.SelectionAdded += OnSelectionAdded;
                selRes = ed.GetSelection(options);
                ed.SelectionAdded -= OnSelectionAdded;

                // If objects were selected get the selection
                if (selRes.Status == PromptStatus.OK)
                {
                    assetChainIds = GetSelectedAssetChains(selRes);
                }

                // Returning here covers a cancelled prompt, an empty pick, a pick without chains,
                // and a keyword choice in a database with no chains; no progress window is shown
                // in these cases.
                if (assetChainIds.Count == 0)
                {
                    return;
                }
            }

            // Add progress dialog.
            ProgressBar pb = new ProgressBar(Resources.ContextMenu_ConvertAssetChain, Resources.ConvertAssetChain_Progress, true);
            pb.ShowCancelButton = Visibility.Collapsed;
            pb.IsIndeterminate = true;
            pb.StartProgressDialog();

            IList<string> missingEquipTags;

            try
            {
                // Convert each asset chain.
                if (AutoCADAssetChainUtils.ConvertAssetChains(doc.Database, assetChainIds, out missingEquipTags) && bConvertAll)
                {
                    doc.Database.SetHasAssetChain(false);
                }
            }
            finally
            {
                if (pb != null)
                {
                    pb.CloseProgressDialog();
                }
            }

            // The message box comes after the progress window has closed, with each missing tag on
            // its own tab-indented line below the heading.
            if (missingEquipTags.Any())
            {
                StringBuilder sbMsg = new StringBuilder(Resources.ConvertAssetChain_MissingAssets);
                sbMsg.Append("\n");

                foreach (string missingEquipTag in missingEquipTags)
                {
                    sbMsg.Append("\n\t");
                    sbMsg.Append(missingEquipTag);
                }

                MessageBox.Show(sbMsg.ToString(), Resources.ConvertAssetChain_Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Handles each batch of objects added during the filtered prompt and removes added objects
        /// that are not polylines carrying route intelligence, so the pick is limited to asset
        /// chains. The checks run inside a transaction that is disposed without a commit, because
        /// nothing is changed.
        /// </summary>
        private void OnSelectionAdded(object sender, SelectionAddedEventArgs e)
        {
            Editor ed = sender as Editor;
            if (ed == null)
            {
                throw new InvalidOperationException("ed");
            }

            using (ed.Document.TransactionManager.StartTransaction())
            {
                // Loop through added objects.
                for (int i = 0; i < e.AddedObjects.Count; i++)
                {
                    var objId = e.AddedObjects[i].ObjectId;

                    // Remove the selection if not an asset chain.
                    if (objId.ObjectClass != RXObject.GetClass(typeof(Polyline)) || !AutoCADAssetChainUtils.HasRouteIntelligence(objId))
                    {
                        e.Remove(i);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps, in selection order, only the polyline ids that HasRouteIntelligence accepts; a
        /// status other than OK or an empty pick yields an empty collection, never null.
        /// </summary>
        private static Collection<ObjectId> GetSelectedAssetChains(PromptSelectionResult selectionResult)
        {
            Collection<ObjectId> assetChainIds = new Collection<ObjectId>();

            RXClass rxPolylineClass = RXObject.GetClass(typeof(Polyline));
            if (selectionResult.Status == PromptStatus.OK)
            {
                ObjectId[] selectedObjIds = selectionResult.Value.GetObjectIds();
                if (selectedObjIds.Length > 0)
                {
                    foreach (ObjectId selectedId in selectedObjIds)
                    {
                        if (selectedId.ObjectClass == rxPolylineClass && AutoCADAssetChainUtils.HasRouteIntelligence(selectedId))
                        {
                            assetChainIds.Add(selectedId);
                        }
                    }
                }
            }

            return assetChainIds;
        }

        /// <summary>
        /// Converts the asset chains of the database.
        /// </summary>
        internal static void ConvertAssetChains(Database database)
        {
            // Add progress dialog.
            ProgressBar pb = new ProgressBar(Resources.ContextMenu_ConvertAssetChain, Resources.ConvertAssetChain_Progress, true);
            pb.ShowCancelButton = Visibility.Collapsed;
            pb.IsIndeterminate = true;
            pb.StartProgressDialog();

            try
            {
                // Unlike OnExecute, this overload neither collects missing tags nor changes the
                // has-asset-chain flag; the finally block closes the progress window even if the
                // conversion throws.
                AutoCADAssetChainUtils.ConvertAssetChains(database);
            }
            finally
            {
                if (pb != null)
                {
                    pb.CloseProgressDialog();
                }
            }
        }
    }
}
