/*
 * Updates factory asset instances in the active drawing and, optionally, in the drawings its
 * sublayouts come from. OnExecute first offers to explode proxy content. It then builds a
 * RefreshAssetsViewModel over the database and wires its update, help and highlight actions to
 * this class. Finally it either reports that everything is up to date or opens the modal
 * RefreshAssetsDialog. When the view model calls DoUpdate, that method makes the xref files
 * editable, locks them and unlocks their layers, asks the view model to run the update, then
 * releases everything and regenerates. The view model field is the state shared between OnExecute
 * and these callbacks.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;

using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

using Autodesk.Factory.Core.AssetUpdate.ViewModels;
using Autodesk.Factory.Core.AssetUpdate.Views;
using Autodesk.Factory.Core.Data.FactoryDataModel.Entities;

using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Properties;

using Autodesk.Factory.DwgUtils;

using Autodesk.Factory.FileManagementSystem.Common;

using Autodesk.Factory.Models.RealDWG.Core;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// The Update Assets command: FACT_UpdateAssets
    /// </summary>
    internal sealed class RefreshAssetsCommand : FactoryAddinCommand, IUICommand
    {
        #region FIELDS
        private const string COMMAND_STRING = "FACT_UpdateAssets";
        /// <summary>
        /// Recreated on every run of OnExecute; DoUpdate and CollectXrefDatabases read this
        /// instance, so they act on the view model of the latest run.
        /// </summary>
        private RefreshAssetsViewModel m_refreshAssetsViewModel;
        #endregion

        public RefreshAssetsCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT",
                                                COMMAND_STRING,
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoPaperSpace)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        #region COMMAND       

        protected override void OnExecute(FactoryDocument doc)
        {
            // The document lock spans only the explode check and the explode; the view model and
            // dialog below run after the lock is released.
            using (doc.NativeDocument.LockDocument("RefreshAssetsCommand"))
            {
                // Answering No does not end the command; it goes on to build the view model over
                // the unexploded database.
                if (doc.NativeDocument.Database.NeedsExploding())
                {
                    // The factory assets have proxies, we need to explode them first.                    
                    if (FactoryCore.DialogService.ShowMessageBox(this,
                                           Resources.ExplodeForUpdateAssets,
                                           Resources.UpdateAssets,
                                           MessageBoxButton.YesNo,
                                           MessageBoxImage.Question,
                                           MessageBoxResult.None) == MessageBoxResult.Yes)
                    {
                        doc.NativeDocument.Database.BatchExplode();
                    }
                }
            }

            m_refreshAssetsViewModel = new RefreshAssetsViewModel(doc.NativeDocument.Database);
            m_refreshAssetsViewModel.IsAutoCAD = true;
            // DoUpdate, ShowHelp and HighlightAssetInstances are handed over as delegates and run
            // later, whenever the view model invokes them.
            m_refreshAssetsViewModel.DoUpdate = new Action(DoUpdate);
            m_refreshAssetsViewModel.DoHelp = new Action(ShowHelp);
            m_refreshAssetsViewModel.DoHighlight = new Action<bool, IEnumerable<List<object>>>(HighlightAssetInstances);
            // When nothing needs updating, the user gets an information box and no dialog opens.
            if (m_refreshAssetsViewModel.IsUpToDate())
            {
                MessageBox.Show(Autodesk.Factory.Core.Properties.Resource.RefreshAssets_AllUpToDate,
                    Autodesk.Factory.Core.Properties.Resource.RefreshAssets_Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // ShowModalWindow blocks until the dialog closes, so any callback invoked from it runs
            // while this method is still on the stack.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(new RefreshAssetsDialog() { ViewModel = m_refreshAssetsViewModel
            });
        }

        /// <summary>
        /// Prepares the layers and xref locks the view model's OnExecute needs, runs it, and in
        /// finally releases every resource it acquired.
        /// </summary>
        private void DoUpdate()
        {
            // Stays null unless IncludeSublayouts is set, because only CollectXrefDatabases
            // assigns it.
            Collection<Database> xrefDatabases = null;
            // Every lock and layer utility created below is added to these collections, so the
            // finally block disposes it even after an early return or an exception.
            Collection<XrefFileLock> fileLocks = new Collection<XrefFileLock>();
            Collection<UnlockDatabaseLayersUtility> layersUtils = new Collection<UnlockDatabaseLayersUtility>();
            // goodToGo becomes false only when the user declines the uneditable-xref warning; it
            // decides both whether the update runs and whether the drawing is regenerated.
            bool goodToGo = true;
            try
            {
                // A layer utility for the active drawing is created first and kept until finally
                // disposes it.
                UnlockDatabaseLayersUtility dbLayerUtil = new UnlockDatabaseLayersUtility(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                layersUtils.Add(dbLayerUtil);

                // Lets go through the assets and see if anything is from another drawing.
                // These are going to be in paperspace tabs so we need to lock the files.
                // If we can't lock the files we are done.
                if (m_refreshAssetsViewModel.IncludeSublayouts)
                {
                    Collection<Database> uneditableDatabases;
                    CollectXrefDatabases(out xrefDatabases, out uneditableDatabases);
                    if (xrefDatabases != null && xrefDatabases.Count > 0)
                    {
                        FactoryFileManagementSystem.PreWorkflowAction(new FileManageActionExecuteSettings { Interactable = true, DelayExecute = false });
                        // If the file management system does not make the xref files editable, the
                        // method returns. Finally still disposes the active layer utility and,
                        // since goodToGo is still true, regenerates.
                        if (!FactoryFileManagementSystem.MakeFilesEditable(xrefDatabases.Select(x => x.Filename).ToArray(), false))
                        {
                            return; // bailing out, no workflow!
                        }

                        // The ASDK requires the xrefs to be locked to make changes here!
                        foreach (Database database in xrefDatabases)
                        {
                            // An AutoCAD exception from locking or from the layer utility moves
                            // that database to the uneditable list instead of stopping the loop.
                            // The database also stays in xrefDatabases.
                            try
                            {
                                // A null lock is simply not recorded; the layer utility is still
                                // created for that database.
                                XrefFileLock fileLock = XrefFileLock.LockFile(database.XrefBlockId);
                                if (fileLock != null)
                                {
                                    fileLocks.Add(fileLock);
                                }

                                UnlockDatabaseLayersUtility dbLayerUtil1 = new UnlockDatabaseLayersUtility(database);
                                layersUtils.Add(dbLayerUtil1);
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception)
                            {
                                // Lets just ignore them, we can correct this in ViewModel::OnExecute() method.
                                uneditableDatabases.Add(database);
                            }
                        }
                    }

                    // Let the user know if an xref is not editable!
                    if (uneditableDatabases != null && uneditableDatabases.Count > 0)
                    {
                        // The message is the warning text, a blank line, then one tab-indented
                        // line per uneditable file holding only its file name.
                        StringBuilder message = new StringBuilder();
                        message.Append(Resources.UpdateAssets_XrefsNotEditable_Warning);
                        message.Append("\n");
                        foreach (Database uneditableDatabase in uneditableDatabases)
                        {
                            message.Append("\n\t").Append(System.IO.Path.GetFileName(uneditableDatabase.Filename));
                        }

                        // Yes continues with the editable files; No sets goodToGo to false.
                        if (MessageBox.Show(message.ToString(), Resources.UpdateAssets_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {
                            // Nope, they do not want to continue!
                            goodToGo = false;
                        }
                    }
                }

                if (goodToGo)
                {
                    m_refreshAssetsViewModel.OnExecute();
                }
                else
                {
                    // Declining sets Success rather than Fail and skips both the view model update
                    // and the regen.
                    m_refreshAssetsViewModel.Status = RefreshAssetsViewModel.StatusEnum.Success;
                }
            }
            catch
            {
                // Any exception, including one from OnExecute, marks the view model Fail; the
                // cleanup in finally still runs.
                m_refreshAssetsViewModel.Status = RefreshAssetsViewModel.StatusEnum.Fail;
                // Keep it simple and shield the user from probable internal IO issues.
                // Exceptions would have been logged already anyway...
            }
            finally
            {
                // Layer utilities are disposed before the xref file locks are released.
                foreach (UnlockDatabaseLayersUtility dbLayerUtil in layersUtils)
                {
                    dbLayerUtil.Dispose();
                }

                foreach (XrefFileLock fileLock in fileLocks)
                {
                    fileLock.Dispose();
                }

                // Regenerates only when goodToGo is true, which includes the early return after
                // MakeFilesEditable fails.
                if (goodToGo)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Regen();
                }
            }
        }

        private void ShowHelp()
        {
            FactoryHelp.ShowHelp(COMMAND_STRING);
        }

        /// <summary>
        /// Highlights or unhighlights nested entity paths. Each inner list holds ObjectIds from the
        /// outermost container inward. It must be non-empty and its first id must be an Entity,
        /// since that entity is opened and given the full path.
        /// </summary>
        private void HighlightAssetInstances(bool bHighlight, IEnumerable<List<object>> objects)
        {
            using (Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                foreach (List<object> list in objects)
                {
                    // For example, a list of two ids gives a two-element path; path[0] is the id
                    // opened below.
                    ObjectId[] path = new ObjectId[list.Count];

                    int i = 0;
                    foreach (object o in list)
                    {
                        path.SetValue((ObjectId)o, i++);
                    }
                    // A null subentity id makes the path refer to the whole innermost entity
                    // rather than to a face or edge.
                    SubentityId subentId = new SubentityId(SubentityType.Null, System.IntPtr.Zero);
                    FullSubentityPath linePath = new FullSubentityPath(path, subentId);

                    Entity entity = tr.GetObject(path[0], OpenMode.ForRead) as Entity;
                    if (bHighlight)
                    {
                        entity.Highlight(linePath, false);
                    }
                    else
                    {
                        entity.Unhighlight(linePath, false);
                    }
                }

                // Highlighting changes only the display, not the database, so the transaction is
                // aborted rather than committed.
                tr.Abort();
            }
        }

        /// <summary>
        /// CanExecute functions need to be light weight as they are executed
        /// all the time to see if the state of the command should be CAN or CANNOT.
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanExecute()
        {
            //Only show it on RDB DWG, and not when editing an Xref
            if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sorts the databases of assets that still need updating into editable xref databases and
        /// uneditable ones. Only families marked ToUpdate are checked, and only their instances
        /// that are outside the top layout and not yet successfully updated. Each database ends up
        /// at most once across the two lists.
        /// </summary>
        private void CollectXrefDatabases(out Collection<Database> xrefDatabases, out Collection<Database> uneditableDatabases)
        {
            xrefDatabases = new Collection<Database>();
            uneditableDatabases = new Collection<Database>();
            Database activeDatabase = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            foreach (RefreshAssetsFamilyViewModel family in m_refreshAssetsViewModel.AssetFamilies.Where(x => x.ToUpdate))
            {
                foreach (AssetInstance instance in family.Instances.Where(x => (!x.IsInTopLayout && !x.IsUpdateSuccessful)))
                {
                    // The instance's native object is an ObjectId whose Database is the drawing
                    // that owns the asset, and that drawing is what gets grouped here.
                    ObjectId objId = (ObjectId)((FactoryEntity)instance.InstanceModel).NativeObject;
                    Database xrefDatabase = objId.Database;
                    // Assets in the active drawing need no lock, and databases already collected
                    // are skipped; e.g. three assets from one xref add that database once.
                    if (xrefDatabase == activeDatabase || xrefDatabases.Contains(xrefDatabase))
                    {
                        continue;
                    }

                    // Later assets from a database already found uneditable are also marked not
                    // updated.
                    if (uneditableDatabases.Contains(xrefDatabase))
                    {
                        instance.Status = AssetInstance.StatusEnum.AssetNotUpdated;
                        continue;
                    }

                    if (XrefFileLock.ConsistencyCheckLocal(xrefDatabase.XrefBlockId).Count > 0)
                    {
                        // Been already locked-out by another database session.
                        instance.Status = AssetInstance.StatusEnum.AssetNotUpdated;
                        uneditableDatabases.Add(xrefDatabase);
                        // Keep going and try to corrrect it below in ViewModel::OnExecute() method.
                        continue;
                    }

                    // Open documents are matched by file name, ignoring case. A matching drawing
                    // open here that is not read-only makes the database uneditable, and its asset
                    // is marked not updated.
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.OfType<Document>().FirstOrDefault(x => x.Database.Filename.Equals(xrefDatabase.Filename, StringComparison.InvariantCultureIgnoreCase));
                    if (doc != null && !doc.IsReadOnly)
                    {
                        instance.Status = AssetInstance.StatusEnum.AssetNotUpdated;
                        uneditableDatabases.Add(xrefDatabase);
                        // Keep going and try to corrrect it below in ViewModel::OnExecute() method.
                        continue;
                    }

                    xrefDatabases.Add(xrefDatabase);
                }
            }
        }
        #endregion
    }
}
