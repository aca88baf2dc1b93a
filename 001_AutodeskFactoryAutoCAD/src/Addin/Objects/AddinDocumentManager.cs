/*
 * Ties AutoCAD document events and Factory document events to the add-in's palettes, ribbon state,
 * file-management workflow hooks and connector snapping. AddDocumentEvents subscribes once to the
 * collection-level events. Command and database handlers for each document are attached when the
 * document is created and detached before it is destroyed, and factory-document handlers follow
 * the same pattern. Shared static state links the command handlers: CommandWillStart caches
 * connector positions for move and rotate commands, OnObjectModified collects the block references
 * changed while that cache exists, and CommandEnded moves the assets connected to them and then
 * clears both. Palette work goes through PaletteContainer, and pre- and post-workflow actions of
 * the file-management system bracket activation, commands, vault check-in and document
 * destruction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FileManagementSystem.Common;
using Fa = Autodesk.AutoCAD.ApplicationServices;
using Fe = Autodesk.AutoCAD.EditorInput;
using Fde = Autodesk.Factory.AutoCAD.Addin;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using AcRx = Autodesk.AutoCAD.Runtime;


namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    internal static class AddinDocumentManager
    {
        /// <summary>
        /// Guards AddDocumentEvents and RemoveDocumentEvents, so a repeated call neither subscribes
        /// a handler twice nor unsubscribes when nothing was subscribed.
        /// </summary>
        private static bool EventsHandled;
        /// <summary>
        /// Key of a value stored on each document: true while the document is not in in-place
        /// reference editing. documentCreated sets it, REFEDIT and REFCLOSE flip it in
        /// CommandEnded, and documentActivated copies it to the ribbon view model.
        /// </summary>
        private const string NotInPlaceEditXRefName = "FACT_NotInPlaceEditXRef";
        private const string VAULTCHECKINCOMMAND_LOCK = "VLTCHECKIN";
        private const string VAULTCHECKINCOMMAND_UNLOCK = "#VLTCHECKIN";
        /// <summary>
        /// Key of a value on each document: set true when OFFSET starts in a factory document and
        /// reset to false after every command in the document ends.
        /// </summary>
        private const string InOffsetCommand = "FACT_InOffsetCommand";
        private const string TempCachedAssetData = "FACT_CachedAssetData";
        /// <summary>
        /// Connector cache built by AssetWillChange at the start of a move or rotate command and
        /// dropped by AssetChanged when the command ends. While it is non-null, OnObjectModified
        /// records modified block references into m_modifiedBlockRefs.
        /// </summary>
        private static AssetConnectors m_connectors;

        // Cache link blocks modified
        private static System.Collections.Generic.List<BlockReference> m_modifiedBlockRefs = new System.Collections.Generic.List<BlockReference>();
        /// <summary>
        /// True only while MoveConnectedAssets transforms connected blocks. OnObjectModified then
        /// ignores those programmatic changes instead of recording them into the list that is being
        /// enumerated. The finally block resets it even if a transform throws.
        /// </summary>
        private static bool m_IsModifiedViaCode = false;



        /// <summary>
        /// Subscribes the collection-level AutoCAD and Factory document events, the system-variable
        /// event and the content-settings event. A second call is a no-op until
        /// RemoveDocumentEvents has run.
        /// </summary>
        internal static void AddDocumentEvents()
        {
            if (EventsHandled) return;

            var autocadDocumentManager = Fa.Core.Application.DocumentManager;

            autocadDocumentManager.DocumentDestroyed += OnDocumentDestroyed;
            autocadDocumentManager.DocumentActivated += documentActivated;
            autocadDocumentManager.DocumentBecameCurrent += docMgr_DocumentBecameCurrent;
            autocadDocumentManager.DocumentLockModeWillChange += docMgr_DocumentLockModeWillChange; 
            autocadDocumentManager.DocumentLockModeChanged += docMgr_DocumentLockModeChanged;
            autocadDocumentManager.DocumentToBeDeactivated += documentDeactivated;

            // Listen to the system variable changed, used for showing or hidding factory palettes.
            Fa.Core.Application.SystemVariableChanged += Application_SystemVariableChanged;

            var factoryDocumentManager = FactoryApplication.DocumentManager;

            factoryDocumentManager.DocumentCreated += documentCreated;
            factoryDocumentManager.DocumentToBeDestroyed += documentToBeDestroyed;
            factoryDocumentManager.FactoryDocumentCreated += factoryDocumentCreated;
            factoryDocumentManager.FactoryDocumentActivated += factoryDocumentActivated;
            factoryDocumentManager.FactoryDocumentToBeDeactivated += factoryDocumentDeactivated;
            factoryDocumentManager.FactoryDocumentToBeDestroyed += factoryDocumentToBeDestroyed;
            factoryDocumentManager.FactoryDocumentNeedsRefresh += FactoryDocument_DocumentNeedsRefresh;

            ContentSettings.CurrentSettings.ContentSettingsUpdated += ContentSettingsChanged;

            EventsHandled = true;
        }

        /// <summary>
        /// Detaches the collection-level document handlers and the content-settings handler
        /// attached by AddDocumentEvents, and clears the flag so they can be attached again later.
        /// </summary>
        internal static void RemoveDocumentEvents()
        {
            if (!EventsHandled) return;

            var autocadDocumentManager = Fa.Core.Application.DocumentManager;

            autocadDocumentManager.DocumentDestroyed -= OnDocumentDestroyed;
            autocadDocumentManager.DocumentActivated -= documentActivated;
            autocadDocumentManager.DocumentBecameCurrent -= docMgr_DocumentBecameCurrent;
            autocadDocumentManager.DocumentLockModeWillChange -= docMgr_DocumentLockModeWillChange;
            autocadDocumentManager.DocumentLockModeChanged -= docMgr_DocumentLockModeChanged;
            autocadDocumentManager.DocumentToBeDeactivated -= documentDeactivated;

            var factoryDocumentManager = FactoryApplication.DocumentManager;

            factoryDocumentManager.DocumentCreated -= documentCreated;
            factoryDocumentManager.DocumentToBeDestroyed -= documentToBeDestroyed;
            factoryDocumentManager.FactoryDocumentCreated -= factoryDocumentCreated;
            factoryDocumentManager.FactoryDocumentToBeDestroyed -= factoryDocumentToBeDestroyed;
            factoryDocumentManager.FactoryDocumentActivated -= factoryDocumentActivated;
            factoryDocumentManager.FactoryDocumentToBeDeactivated -= factoryDocumentDeactivated;
            factoryDocumentManager.FactoryDocumentNeedsRefresh -= FactoryDocument_DocumentNeedsRefresh;

            ContentSettings.CurrentSettings.ContentSettingsUpdated -= ContentSettingsChanged;

            EventsHandled = false;
        }


        /// <summary>
        /// Gets or sets a value indicating whether core is quitting.
        /// </summary>
        internal static bool Quitting { get; set; }

        /// <summary>
        /// Palettes to restore when the document is not a factory document.
        /// </summary>
        private static PaletteContainer.WhichPalette[] AssetBrowserOnly
        {
            // A new array is built on each read. RestoreVisiblePaletteSets uses it when the
            // document has no FactoryDocument.
            get { return new[] { PaletteContainer.WhichPalette.AssetBrowser }; }
        }

        /// <summary>
        /// Palette list restored for documents that have a FactoryDocument: the asset browser, the
        /// resource browser and the resource properties palette.
        /// </summary>
        private static PaletteContainer.WhichPalette[] AllFactoryToolPalettes
        {
            get { return new[] { PaletteContainer.WhichPalette.AssetBrowser, PaletteContainer.WhichPalette.ResourceBrowser, PaletteContainer.WhichPalette.ResourceProperties }; }
        }

        /// <summary>
        /// Passed as the startup argument when a document becomes current and is active.
        /// </summary>
        public static bool IsApplicationStartUp { get; set; }

        /// <summary>
        /// Event handler for hooking the events of a newly created document.
        /// </summary>
        /// <param name="sender">Sending object of event.</param>
        /// <param name="e">Document event argument.</param>
        private static void documentCreated(object sender, DocumentEventArgs e)
        {
            // Hooks the command and database events for the new document. It also stores the
            // not-editing-in-place value as true, so the value that documentActivated reads back
            // exists, and the ribbon starts in normal editing mode.
            HookDocumentEvents(e.Document);
            e.Document.SetValue(NotInPlaceEditXRefName, true);
            FactoryAddin.RibbonViewModel.NotInPlaceEditBlockOrXRef = true;
            Utilities.AssetBuilderEnvironmentHelper.UpdateAssetBuilderRibbon();

            // One-shot handler: it removes itself the first time this document's editor goes idle.
            e.Document.Editor.EnteringQuiescentState += document_EnteringQuiescentState;
        }

        /// <summary>
        /// Runs once per created document. When exactly one document is open at that moment, the
        /// layout browser command is added to the quick access toolbar.
        /// </summary>
        private static void document_EnteringQuiescentState(object sender, EventArgs e)
        {
            var editor = (Fe.Editor)sender;
            editor.EnteringQuiescentState -= document_EnteringQuiescentState;
            if (Fa.Core.Application.DocumentManager.Count == 1)
            {
                Commands.LayoutBrowserCommand.AddToQAT();
            }
        }

        /// <summary>
        /// Restores the palette sets when the current document is also active. A null document
        /// means that no document is current, so all palettes are closed.
        /// </summary>
        private static void docMgr_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document != null)
            {
                if (e.Document.IsActive)
                {
                    RestoreVisiblePaletteSets(e.Document, IsApplicationStartUp);
                }
            }
            else
            {
                PaletteContainer.ClosePalettes();
            }
        }

        /// <summary>
        /// Brackets a vault check-in with file-management actions. The check-in command taking its
        /// lock runs the non-interactive pre-workflow action, and the "#"-prefixed name reported as
        /// that lock is released runs the post-workflow action for the document's file. Events with
        /// missing arguments are ignored.
        /// </summary>
        private static void docMgr_DocumentLockModeWillChange(object sender, DocumentLockModeWillChangeEventArgs e)
        {
            if (e == null || e.GlobalCommandName == null || e.Document == null || e.Document.Name == null)
            {
                return;
            }

            switch (e.GlobalCommandName)
            {
                case "VLTCHECKIN":
                    {
                        FactoryFileManagementSystem.PreWorkflowAction(
                            new FileManageActionExecuteSettings
                            {
                                Interactable = false,
                                DelayExecute = false
                            });
                        break;
                    }
                case "#VLTCHECKIN":
                    {
                        FactoryFileManagementSystem.PostWorkflowAction(e.Document.Name);
                        break;
                    }
            }
        }

        /// <summary>
        /// Only the SAVE, BSAVE and QSAVE commands are checked. Inside the asset builder
        /// environment the user is asked to confirm. Any answer but OK vetoes the lock change,
        /// which cancels the save. OK first leaves the environment and then lets the save continue.
        /// </summary>
        private static void docMgr_DocumentLockModeChanged(object sender, DocumentLockModeChangedEventArgs e)
        {
            if (e.GlobalCommandName == "SAVE" || e.GlobalCommandName == "BSAVE" || e.GlobalCommandName == "QSAVE")
            {
                var factoryDoc = FactoryDocument.Find(e.Document);
                if (Utilities.AssetBuilderUtil.IsInAssetBuilderEnvironment(e.Document))
                {
                    // check save while editing in block editor
                    var res =
                        FactoryCore.DialogService.ShowMessageBox(null,
                            Properties.Resources.INSIDE_ASSETBUILDER_SAVE_WARINING_DETAIL,
                            Properties.Resources.INSIDE_ASSETBUILDER_SAVE_WARINING_CAPTION, MessageBoxButton.OKCancel,
                            MessageBoxImage.Question, MessageBoxResult.None);
                    if (res != MessageBoxResult.OK)
                    {
                        e.Veto(); // veto the document save operation.
                        return;
                    }

                    Utilities.AssetBuilderEnvironmentHelper.OnLeaveAssetBuilderEnvironment(factoryDoc, true);
                }
            }
        }

        /// <summary>
        /// Turning CLEANSCREENSTATE on closes the factory palettes. Turning it off restores the
        /// palettes that fit the active document, with startup passed as false.
        /// </summary>
        private static void Application_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (string.Equals(e.Name, "CLEANSCREENSTATE", StringComparison.OrdinalIgnoreCase))
            {
                // Convert.ToBoolean treats any nonzero numeric value of the variable as on.
                if (Convert.ToBoolean(Fa.Core.Application.GetSystemVariable("CLEANSCREENSTATE"), CultureInfo.InvariantCulture))
                {
                    PaletteContainer.ClosePalettes();
                }
                else
                {
                    RestoreVisiblePaletteSets(Fa.Core.Application.DocumentManager.MdiActiveDocument, false);
                }
            }
        }

        /// <summary>
        /// Chooses the palette list by whether the document has a FactoryDocument: all three
        /// factory tool palettes for factory drawings, and the asset browser alone otherwise.
        /// </summary>
        private static void RestoreVisiblePaletteSets(Fa.Document doc, bool startup)
        {
            var factoryDoc = FactoryDocument.Find(doc);
            PaletteContainer.RestoreVisibility(factoryDoc != null ? AllFactoryToolPalettes : AssetBrowserOnly, doc);
        }

        /// <summary>
        /// Event handler for creating optimazation container after eventing on opening.
        /// </summary>
        /// <param name="sender">Sending object of event.</param>
        /// <param name="e">Asset Built Event Argument.</param>
        private static void factoryDocumentCreated(object sender, FactoryDocumentEventArgs e)
        {
            // Each new FactoryDocument gets its optimization container before its handlers are
            // hooked. factoryDocumentActivated, factoryDocumentDeactivated, factoryDoc_Disposing
            // and CommandWillStart all call GetOptimizationContainer on it later.
            OptimizationContainer.Create(e.FactoryDocument);
            HookFactoryDocumentEvents(e.FactoryDocument);
        }

        private static void factoryDocumentToBeDestroyed(object sender, FactoryDocumentEventArgs e)
        {
            UnhookFactoryDocumentEvents(e.FactoryDocument);
        }

        /// <summary>
        /// When core is not quitting and the manager reports a single document, the palettes are
        /// refreshed with a null document and then closed. The post-workflow action runs for the
        /// destroyed file's name in every case.
        /// </summary>
        private static void OnDocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            if (!Quitting && Fa.Core.Application.DocumentManager.Count == 1)
            {
                RefreshFactoryBrowser(null, RefreshOptions.All);
                PaletteContainer.ClosePalettes();
            }

            FactoryFileManagementSystem.PostWorkflowAction(e.FileName);
        }

        private static void documentToBeDestroyed(object sender, DocumentEventArgs e)
        {
            // Removes the per-document handlers before the document goes away, mirroring the
            // HookDocumentEvents call made in documentCreated.
            UnhookDocumentEvents(e.Document);
        }

        private static void FactoryDocument_DocumentNeedsRefresh(object sender, FactoryDocumentEventArgs e)
        {
            // Forwards the refresh request to RefreshFactoryBrowser with the native AutoCAD
            // document and the requested option flags.
            RefreshFactoryBrowser(e.FactoryDocument.NativeDocument, e.Options);
        }

        /// <summary>
        /// Registers the events for checking out of dirty file
        /// </summary>
        /// <param name="doc">AutoCAD Document</param>
        private static void HookDocumentEvents(Fa.Document doc)
        {
            // CommandWillStart and CommandEnded bracket each command for connector snapping and
            // file-management actions. The three database handlers feed the block browser, the
            // resource property palette and the list of modified blocks.
            doc.CommandWillStart += CommandWillStart;
            doc.CommandEnded += CommandEnded;
            doc.Database.ObjectErased += OnObjectErased;
            doc.Database.ObjectAppended += OnObjectAppended;
            doc.Database.ObjectModified += OnObjectModified;
        }

        /// <summary>
        /// Unregisters the events for checking out of dirty file
        /// </summary>
        /// <param name="doc">AutoCAD Document</param>
        private static void UnhookDocumentEvents(Fa.Document doc)
        {
            // Removes exactly the five handlers that HookDocumentEvents added.
            doc.CommandWillStart -= CommandWillStart;
            doc.CommandEnded -= CommandEnded;
            doc.Database.ObjectErased -= OnObjectErased;
            doc.Database.ObjectAppended -= OnObjectAppended;
            doc.Database.ObjectModified -= OnObjectModified;
        }

        /// <summary>
        /// Registers the events for checking out of dirty file and block reference erasing
        /// </summary>
        /// <param name="factoryDoc">FactoryDocument</param>
        private static void HookFactoryDocumentEvents(FactoryDocument factoryDoc)
        {
            // register events that need to be listened for the specific doument
            factoryDoc.Disposing += factoryDoc_Disposing;
            // The Disposing handler detaches itself when it runs. The import-3D-model handler
            // checks whether the erased block was the asset builder's imported model.
            factoryDoc.Import3DModelDeleted += factoryDoc_Import3DModelDeleted;
        }

        /// <summary>
        /// Reacts only when the erased object is the block reference recorded as the asset
        /// builder's imported 3D model. A sender that is not a FactoryDocument, a missing context,
        /// or an erased object that is not a block reference makes it return early.
        /// </summary>
        private static void factoryDoc_Import3DModelDeleted(object sender, ObjectErasedEventArgs e)
        {
            var doc = sender as FactoryDocument;
            if (doc == null)
            {
                return;
            }

            AssetBuilderContext abContext = doc.AssetBuilderContext;
            if (abContext == null)
            {
                return;
            }

            var erasedBlock = e.DBObject as BlockReference;
            if (erasedBlock == null)
            {
                return;
            }

            if (abContext.Import3DModelID == erasedBlock.ObjectId)
            {
                Utilities.AssetBuilderUtil.OnImport3DModelDeleted(doc);
            }
        }

        /// <summary>
        /// Unregisters the events for checking out of dirty file and block reference erasing
        /// </summary>
        /// <param name="factoryDoc">FactoryDocument</param>
        private static void UnhookFactoryDocumentEvents(FactoryDocument factoryDoc)
        {
        }

        /// <summary>
        /// Performs the actual activation refresh. Under a ProtectedAutoWrite document lock and an
        /// outer transaction, it refreshes the palettes selected by options, syncs the content
        /// settings with the drawing's project file, and commits. The collection handler calls it
        /// for documents without a FactoryDocument, and factoryDocumentActivated calls it for
        /// factory documents.
        /// </summary>
        private static void documentActivated(
            Fa.Document doc,
            RefreshOptions options = RefreshOptions.All)
        {
            ACFDAUtil.RegisterFactoryAddin();

            using (doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, "documentActivated")) // must lock document
            {
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    RefreshFactoryBrowser(doc, options);

                    RefreshContentSettings(doc);

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Runs for every activation. It runs the non-interactive pre-workflow action, notifies the
        /// block browser and restores the ribbon flag from the document's stored value. The full
        /// refresh runs here only when no FactoryDocument is found, because
        /// factoryDocumentActivated handles factory documents.
        /// </summary>
        private static void documentActivated(object sender, DocumentCollectionEventArgs e)
        {
            FactoryFileManagementSystem.PreWorkflowAction(
                new FileManageActionExecuteSettings
                {
                    Interactable = false,
                    DelayExecute = false
                });

            if (e.Document != null) // Cannot find factory document if not activated, sync it.
            {
                var blockBrowserPalette = PaletteContainer.GetPaletteSet<BlockBrowserPalette>();
                blockBrowserPalette.OnDocumentActivated(e.Document);

                // Reads the value stored under NotInPlaceEditXRefName. documentCreated sets it for
                // each new document, and CommandEnded updates it.
                FactoryAddin.RibbonViewModel.NotInPlaceEditBlockOrXRef = e.Document.GetValue<bool>(NotInPlaceEditXRefName);

                var factoryDoc = FactoryDocument.Find(e.Document);
                if (factoryDoc == null)
                {
                    documentActivated(e.Document, RefreshOptions.All);
                }
            }
        }

        /// <summary>
        /// Hides the instance search palette. Document deactivation and REFEDIT entering in-place
        /// editing both call it.
        /// </summary>
        private static void CloseInstanceSearchPalette()
        {
            var paletteSet = PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.InstanceSearch);
            paletteSet.Hide(false);

        }

        private static void documentDeactivated(object sender, DocumentCollectionEventArgs e)
        {
            // The instance search palette is hidden whenever any document is deactivated. The
            // block browser is told only when a document is given.
            CloseInstanceSearchPalette();
            if (e.Document != null)
            {
                var blockBrowserPalette = PaletteContainer.GetPaletteSet<BlockBrowserPalette>();
                blockBrowserPalette.OnDocumentDeactivated(e.Document);
            }
        }

        /// <summary>
        /// Event handler for updating optimazation container after eventing in Activate function.
        /// </summary>
        /// <param name="sender">Sending object of event.</param>
        /// <param name="e">Asset Built Event Argument.</param>
        private static void factoryDocumentActivated(object sender, FactoryDocumentEventArgs e)
        {
            FactoryDocument doc = e.FactoryDocument;
            // The shared activation refresh runs first, with the options carried by the event. The
            // rollover monitor, the browser view models and Activate follow.
            documentActivated(doc.NativeDocument, e.Options);

            doc.Selection.AddRolloverPointMonitor();

            // check whether this doc has browser view model, if not add a new one, 
            // because the factory document activated before the palette opened
            doc.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Resources);
            doc.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Products);
            doc.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Processes);
            doc.Activate();


            // Transient items in the optimization container's view model are cleared after the
            // document has been activated.
            doc.GetOptimizationContainer().ViewModel.ClearTransient();

            Utilities.AssetBuilderEnvironmentHelper.UpdateAssetBuilderRibbon();

            // The asset builder ribbon is updated before the block editor environment is hidden
            // where needed.
            Utilities.AssetBuilderEnvironmentHelper.HideBlockEditorEnvironmentAsNeeded();
        }

        /// <summary>
        /// Event handler for updating optimazation container after eventing in Deactivate function.
        /// </summary>
        /// <param name="sender">Sending object of event.</param>
        /// <param name="e">Asset Built Event Argement.</param>
        private static void factoryDocumentDeactivated(object sender, FactoryDocumentEventArgs e)
        {
            FactoryDocument doc = e.FactoryDocument;
            // Deactivation only hides the optimization indicators. Removing the container's
            // handlers happens in factoryDoc_Disposing.
            doc.GetOptimizationContainer().HideIndicators();
        }

        /// <summary>
        /// Event handler for updating optimazation container after eventing in OnDocumentClosing function.
        /// </summary>
        /// <param name="sender">Sending object of event.</param>
        /// <param name="e">Asset Built Event Argement.</param>
        private static void factoryDoc_Disposing(object sender, EventArgs e)
        {
            var factoryDoc = (FactoryDocument)sender;
            // Detaches itself first, so the static handler keeps no subscription to the disposing
            // document.
            factoryDoc.Disposing -= factoryDoc_Disposing;

            // The indicators are hidden before the container's event handlers are removed.
            factoryDoc.GetOptimizationContainer().HideIndicators();
            factoryDoc.GetOptimizationContainer().RemoveEventHandlers();

            // Release resource
            var resourcebrowserpalette = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();

            if (resourcebrowserpalette != null)
            {
                // The resource browser nodes are cleared, and the property and block browser
                // palettes are refreshed with a null document.
                resourcebrowserpalette.RemoveAllNodes();
            }
            RefreshResourcePropertyPalette(null);
            RefreshBlockBrowserPalette(null);

            // If opening another document or creating new document, leave asset builder environment of this very document silently.
            if (factoryDoc.AssetBuilderContext != null &&
                factoryDoc.AssetBuilderContext.IsUnderAssetBuilderEnvironment)
            {
                Utilities.AssetBuilderEnvironmentHelper.OnLeaveAssetBuilderEnvironment(factoryDoc, true);
            }
        }

        private static void factoryDoc_Disposed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Event handler for FMS CheckOut
        /// </summary>
        /// <param name="sender">AutoCAD Document</param>
        /// <param name="e">AutoCAD Command Event Arg</param>
        private static void CommandWillStart(object sender, CommandEventArgs e)
        {
            // If AutoCAD started through this way(sending command to the assigned Document), Factory AddIn doesn't register command-start, so register it.
            ACFDAUtil.RegisterFactoryAddin();
            // Every command start runs the non-interactive pre-workflow action before any
            // factory-specific handling.
            FactoryFileManagementSystem.PreWorkflowAction(
                new FileManageActionExecuteSettings
                {
                    Interactable = false,
                    DelayExecute = false
                });

            Fa.Document doc = sender as Fa.Document;
            FactoryDocument factoryDoc = FactoryDocument.Find(doc);
            if (factoryDoc != null)
            {
                // Factory documents get their own command-start handling before the
                // command-specific cases below. Documents without a FactoryDocument skip straight
                // to the move and rotate check.
                factoryDoc.Document_CommandWillStart(sender, e);

                // Deleting 2D entities or exploding hides the optimization indicators before the
                // command changes the geometry.
                if (e.GlobalCommandName == "AMDELETE2D" || e.GlobalCommandName == "EXPLODE")
                {
                    factoryDoc.GetOptimizationContainer().HideIndicators();
                }
                else if (e.GlobalCommandName == "OFFSET")
                {
                    // Marks the document as being inside OFFSET. CommandEnded resets the mark
                    // after any command.
                    doc.SetValue(InOffsetCommand, true);
                }
                else if (e.GlobalCommandName == "BEDIT" || e.GlobalCommandName == "BCLOSE")
                {
                    // For both BEDIT and BCLOSE, an active asset builder environment first has the
                    // block editor environment restored and the leave step prepared. On BCLOSE,
                    // when the block editor was entered through the asset builder, a command is
                    // queued to enter it again: the asset editor when InEditMode is set, and the
                    // asset builder otherwise.
                    if (factoryDoc.AssetBuilderContext != null)
                    {
                        // close asset builder environment
                        if (factoryDoc.AssetBuilderContext.IsUnderAssetBuilderEnvironment)
                        {
                            Utilities.AssetBuilderEnvironmentHelper.RestoreBlockEditorEnvironment();
                            Utilities.AssetBuilderEnvironmentHelper.PreLeaveAssetBuilderEnvironment(factoryDoc);
                        }

                        if (e.GlobalCommandName == "BCLOSE" &&
                            factoryDoc.AssetBuilderContext.EnterBlockEditorThroughAssetBuilder)
                        {
                            // init asset builder environment
                            if (factoryDoc.AssetBuilderContext.InEditMode)
                            {
                                factoryDoc.SendCommandToExecute("_FACT_EnterAssetEditor",
                                    SendCommandOptions.Document | SendCommandOptions.Echo);
                            }
                            else
                            {
                                factoryDoc.SendCommandToExecute("_FACT_EnterAssetBuilder",
                                    SendCommandOptions.Document | SendCommandOptions.Echo);
                            }
                        }
                    }
                }
            }

            // Cache Connectors to find the connected connectors after the asset is moved or rotated
            if (e.GlobalCommandName == "MOVE" ||
                e.GlobalCommandName == "ROTATE" ||
                e.GlobalCommandName == "GRIP_STRETCH" ||
                e.GlobalCommandName == "3DMOVE" ||
                e.GlobalCommandName == "3DROTATE")
            {
                // Also runs for documents without a FactoryDocument. AssetWillChange itself checks
                // the snapping preference.
                AssetWillChange(doc);
            }
        }
        /// <summary>
        /// Prepares connector snapping for a move or rotate. With snapping off nothing changes.
        /// Otherwise the previous cache and block list are cleared, and a fresh AssetConnectors
        /// caches the current connector WCS transforms. Inside the asset builder environment the
        /// cache stays null, so OnObjectModified collects no blocks for that command.
        /// </summary>
        private static void AssetWillChange(Document doc)
        {
            if (!FactoryApplication.AppPreferences.SnapToConnector)
            {
                return;
            }
            m_connectors = null;

            m_modifiedBlockRefs.Clear();
            if (Utilities.AssetBuilderUtil.IsInAssetBuilderEnvironment(doc))
            {
                return;
            }
            m_connectors = new AssetConnectors(doc.Editor, null);
            m_connectors.CacheCurrentConnectorsWCS();
        }
        /// <summary>
        /// Applies the moved connector's displacement to the blocks connected to the modified
        /// blocks. The offset is the new WCS multiplied by the inverse of the cached one, which is
        /// the transform carrying the old placement to the new one. For example, a connector
        /// shifted from (0,0,0) to (10,0,0) with no rotation gives a translation of 10 along X, and
        /// that translation is applied to each connected top-level block.
        /// </summary>
        private static void MoveConnectedAssets(Document doc, Connector movedConnector, Transaction trans)
        {
            var originalWCS = movedConnector.CachedWCS;
            var modifiedWCS = movedConnector.WCS;

            // offset matrix in WCS
            var offset = modifiedWCS.PostMultiplyBy(originalWCS.Inverse());

            m_IsModifiedViaCode = true;
            try
            {
            // handledBlocks starts with the modified blocks themselves, so they are not
            // transformed a second time. Each connected block is added after its transform, so a
            // block connected to two modified blocks moves only once.
            List<BlockReference> handledBlocks = new List<BlockReference>();
            handledBlocks.AddRange(m_modifiedBlockRefs);
            foreach (var item in m_modifiedBlockRefs)
            {
                m_connectors.GetConnectedTopBlocks(item, trans).ForEach(n =>
                {
                    if (!handledBlocks.Contains(n))
                    {
                        ((BlockReference)trans.GetObject(n.Id, OpenMode.ForWrite)).TransformBy(offset);
                        handledBlocks.Add(n);
                    }
                });
            }
            }
            finally
            {
                m_IsModifiedViaCode = false;
            }
        }
        /// <summary>
        /// Used to move the assets when connected one is changed
        /// </summary>
        /// <param name="doc">Document</param>
        private static void AssetChanged(Document doc)
        {
            // Runs at the end of every command. With snapping off it returns at once and leaves
            // the cached state as it is.
            if (!FactoryApplication.AppPreferences.SnapToConnector)
            {
                return;
            }
            // The offset comes only from the first connector of the first modified block. If that
            // block has no connector, the transaction is disposed without a commit and nothing
            // moves.
            if (m_connectors != null && m_modifiedBlockRefs.Count > 0)
            {
                using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
                {
                    var mvConnector = m_connectors.GetConnectorsOnBlock(m_modifiedBlockRefs.First(), trans).FirstOrDefault();
                    if (mvConnector != null)
                    {
                        // update parent matrix because BlockReference.BlockTransform is not updated yet. (usually update when committed the transaction)
                        mvConnector.UpdateParentTransform();
                        MoveConnectedAssets(doc, mvConnector, trans);
                        trans.Commit();
                    }
                }
            }
            // Clearing here closes the collection window that AssetWillChange opened, so edits
            // made outside move and rotate commands are not recorded.
            m_modifiedBlockRefs.Clear();
            m_connectors = null;
        }
        /// <summary>
        /// Event Handler.
        /// </summary>
        /// <param name="sender">Sending object.</param>
        /// <param name="e">AutoCAD Command Event Arg</param>
        private static void CommandEnded(object sender, CommandEventArgs e)
        {
            // one connector will be moved at a time
            Fa.Document doc = sender as Fa.Document;
            // Connector snapping is resolved first for every command, before the reference-edit
            // and factory handling below.
            AssetChanged(doc);
            // REFCLOSE sets the document back to normal editing once the in-place environment is
            // actually closed. It saves the edited reference's layout data only when the in-place
            // edit was saved. REFEDIT does the opposite once the environment is open, and it also
            // hides the instance search palette.
            if (e.GlobalCommandName == "REFCLOSE")
            {
                if (Utilities.DocumentUtil.IsEditXrefEnvClosed(doc))
                {
                    doc.SetValue(NotInPlaceEditXRefName, true);
                    FactoryAddin.RibbonViewModel.NotInPlaceEditBlockOrXRef = true;
                    if (Utilities.DocumentUtil.IsEditInPlaceSaved)
                    {
                        Utilities.DocumentUtil.SaveEditXrefLayoutData(doc);
                    }
                }
            }
            else if (e.GlobalCommandName == "REFEDIT")
            {
                if (!Utilities.DocumentUtil.IsEditXrefEnvClosed(doc))
                {
                    doc.SetValue(NotInPlaceEditXRefName, false);
                    FactoryAddin.RibbonViewModel.NotInPlaceEditBlockOrXRef = false;
                    CloseInstanceSearchPalette();
                    Utilities.DocumentUtil.SetEditXrefName(doc);
                }
            }

            FactoryDocument factoryDoc = FactoryDocument.Find(doc);
            if (factoryDoc != null)
            {
                // Factory documents get their own command-end handling. A drawing that has a point
                // cloud but no FactoryDocument is added as one once the command ends.
                factoryDoc.Document_CommandEnded(sender, e);
            }
            else if (PointCloudUtils.HasPointCloud(doc))
            {
                FactoryDocument.Add(doc, true);
            }

            // the drawing units may have been changed by the unit setup command
            if (e.GlobalCommandName == "AECDWGUNITSSETUP")
            {
                // update settings (AssetConfiguration) only ;
                // DO NOT change dwg setting again (binding factory document property with xdata).
                AssetConfiguration.LengthUnitType = DBUnitUtils.GetLengthUnitType(doc.Database);
                AssetConfiguration.AngularityUnitType = DBUnitUtils.GetAngularityUnitType(doc.Database);
            }

            // BEDIT started outside the asset builder environment calls ActiveBlockEditorTab once
            // the command ends.
            if (e.GlobalCommandName == "BEDIT")
            {
                if ((factoryDoc != null) && (factoryDoc.AssetBuilderContext != null) &&
                    (!factoryDoc.AssetBuilderContext.IsUnderAssetBuilderEnvironment))
                {
                    Utilities.AssetBuilderEnvironmentHelper.ActiveBlockEditorTab();
                }
            }

            // After the finish-asset-builder command, the block editor environment is restored
            // unless exiting the asset editor was cancelled.
            if (e.GlobalCommandName == "FACT_FINISHASSETBUILDER")
            {
                if (!factoryDoc.AssetBuilderContext.ExitAssetEditorCancelled)
                {
                    Utilities.AssetBuilderEnvironmentHelper.RestoreBlockEditorEnvironment();
                }
            }

            // The post-workflow action runs for the document's file after every command, and the
            // OFFSET mark is reset whichever command ended.
            FactoryFileManagementSystem.PostWorkflowAction(doc.Name);

            doc.SetValue(InOffsetCommand, false);
        }

        /// <summary>
        /// An erased block reference goes to the active factory document's OnImport3DModelDeleted.
        /// For publishable block definitions, an erase reaches the block browser only during PURGE,
        /// UNDO or MREDO. When Erased is false the definition has been unerased, which counts as an
        /// append during UNDO or MREDO.
        /// </summary>
        private static void OnObjectErased(object sender, ObjectErasedEventArgs e)
        {
            var deletedBlockReference = e.DBObject as BlockReference;
            if (deletedBlockReference != null)
            {
                FactoryDocument factoryDoc = FactoryDocument.Find(Fa.Core.Application.DocumentManager.MdiActiveDocument);
                if (factoryDoc != null)
                {
                    factoryDoc.OnImport3DModelDeleted(factoryDoc, e);
                }
            }
            else
            {
                var blockDefinition = e.DBObject as BlockTableRecord;
                if (blockDefinition != null)
                {
                    if (!Utilities.AssetBuilderUtil.BlockCanBePublished(blockDefinition))
                    {
                        return;
                    }

                    // The command name is read from the active document, not from the database
                    // that raised the event.
                    var command = Fa.Core.Application.DocumentManager.MdiActiveDocument.CommandInProgress;

                    if (e.Erased)
                    {
                        // "UNDO" "MREDO" for undoing the block publishing, "PURGE" for the case that user may run "purge" command to deleting block definition.
                        if (command == "PURGE" || command == "MREDO" || command == "UNDO")
                        {
                            var blockBrowserPalette = PaletteContainer.GetPaletteSet<BlockBrowserPalette>();
                            blockBrowserPalette.OnBlockDefinitionErased(sender, blockDefinition);
                        }
                    }
                    else
                    {
                        // An unerased definition that does not belong to the active document's
                        // database is ignored.
                        if (!Utilities.AssetBuilderUtil.BlockTableRecordBelongsToDatabase(Fa.Core.Application.DocumentManager.MdiActiveDocument.Database, blockDefinition))
                        {
                            // it is a temporary block (created only for a while by a dynamic block), do nothing.
                            return;
                        }

                        if (command == "UNDO" || command == "MREDO")
                        {
                            var blockBrowserPalette = PaletteContainer.GetPaletteSet<BlockBrowserPalette>();
                            blockBrowserPalette.OnBlockDefinitionAppended(sender, blockDefinition);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// A newly appended publishable block definition reaches the block browser only while BLOCK
        /// or INSERT is running. Other objects and definitions that cannot be published return
        /// early.
        /// </summary>
        private static void OnObjectAppended(object sender, ObjectEventArgs e)
        {
            var blockDefinition = e.DBObject as BlockTableRecord;

            if (blockDefinition == null)
            {
                return;
            }

            if (!Utilities.AssetBuilderUtil.BlockCanBePublished(blockDefinition))
            {
                return;
            }

            var command = Fa.Core.Application.DocumentManager.MdiActiveDocument.CommandInProgress;
            if (command == "BLOCK" || command == "INSERT")
            {
                var blockBrowserPalette = PaletteContainer.GetPaletteSet<BlockBrowserPalette>();
                blockBrowserPalette.OnBlockDefinitionAppended(sender, blockDefinition);
            }
        }

        /// <summary>
        /// Changes made by MoveConnectedAssets are skipped first. Objects not reported as modified
        /// are skipped next, before any palette work.
        /// </summary>
        private static void OnObjectModified(object sender, ObjectEventArgs e)
        {
            if (m_IsModifiedViaCode)
            {
                // it is not user-made change, skip move or delete the assets
                return;
            }
            if (e.DBObject.IsModified == false)
            {
                // To avoid performance problem, we need to ignore the model changes which is NOT deserved to do snap operation.
                return;
            }

            // Cache link blocks modified
            if (m_connectors != null)
            {
                // Recorded only while a connector cache exists, that is, between AssetWillChange
                // and AssetChanged. The same block may be added more than once, and
                // MoveConnectedAssets tolerates that through handledBlocks.
                var mdfiedBlock = e.DBObject as BlockReference;
                if (mdfiedBlock != null)
                {
                    m_modifiedBlockRefs.Add(mdfiedBlock);
                }
            }

            // refresh resource property if block modified.
            var blockReference = e.DBObject as BlockReference;
            if (blockReference != null)
            {
                // Each modified block reference is passed to the resource property palette when
                // that palette exists.
                var resourcePropertyPalette = PaletteContainer.GetPaletteSet<ResourcePropertyPalette>();
                if (resourcePropertyPalette != null)
                {
                    resourcePropertyPalette.OnNativeObjectModified(blockReference);
                }
            }

            // limit to current commands to avoid unexpected refresh of block browser
            var doc = Fa.Core.Application.DocumentManager.MdiActiveDocument;
            var command = doc.CommandInProgress;
            // The block browser is notified only during RENAME, UNDO or MREDO.
            if (command == "RENAME" || command == "UNDO" || command == "MREDO")
            {
                // ReSharper disable once CanBeReplacedWithTryCastAndCheckForNull
                var blockDefinition = e.DBObject as BlockTableRecord;
                // When the modified object is not a block definition, an Xrecord owned by the
                // asset builder's selected-block dictionary counts as a change to the selected
                // block. That block is opened read-only through an open-close transaction and then
                // handled like a modified definition.
                if (blockDefinition == null)
                {
                    // ReSharper disable once CanBeReplacedWithTryCastAndCheckForNull
                    var dictionary = e.DBObject as Xrecord;
                    if (dictionary != null)
                    {
                        FactoryDocument factoryDoc = FactoryDocument.Find(doc);
                        if (factoryDoc != null && factoryDoc.AssetBuilderContext != null &&
                            factoryDoc.AssetBuilderContext.IsUnderAssetBuilderEnvironment)
                        {
                            var ownerId = dictionary.OwnerId;
                            if ((!ownerId.IsNull) && ownerId == factoryDoc.AssetBuilderContext.SelectedBlockDictionaryID)
                            {
                                if (!factoryDoc.AssetBuilderContext.SelectedBlockID.IsNull)
                                {
                                    // read-only user-data
                                    using (
                                        OpenCloseTransaction transaction =
                                            dictionary.Database.TransactionManager.StartOpenCloseTransaction())
                                    {
                                        blockDefinition =
                                            transaction.GetObject(factoryDoc.AssetBuilderContext.SelectedBlockID,
                                                OpenMode.ForRead, false) as BlockTableRecord;
                                        transaction.Commit();
                                    }
                                }
                            }
                        }
                    }
                }

                // The definition, direct or resolved from the Xrecord, must still pass the
                // publishability check before the block browser hears of it.
                if (blockDefinition != null && Utilities.AssetBuilderUtil.BlockCanBePublished(blockDefinition))
                {
                    var blockBrowserPalette = PaletteContainer.GetPaletteSet<BlockBrowserPalette>();
                    blockBrowserPalette.OnBlockDefinitionModified(sender, blockDefinition);
                }
            }

        }

        /// <summary>
        /// Each flag in options selects one palette to refresh, and palettes whose PaletteSet is
        /// null are skipped. The doc parameter may be null, as it is when OnDocumentDestroyed
        /// resets the palettes.
        /// </summary>
        private static void RefreshFactoryBrowser(Fa.Document doc,
            RefreshOptions options = RefreshOptions.All)
        {
            if (options.HasFlag(RefreshOptions.ResourceBrowser))
            {
                var resourceBrowserPaletteSet = PaletteContainer.GetPaletteSet(
                    PaletteContainer.WhichPalette.ResourceBrowser);
                if (resourceBrowserPaletteSet.PaletteSet != null)
                {
                    resourceBrowserPaletteSet.Refresh(doc);
                }
            }

            if (options.HasFlag(RefreshOptions.ResourceProperty))
            {
                RefreshResourcePropertyPalette(doc);
            }

            if (options.HasFlag(RefreshOptions.BlockBrowser))
            {
                RefreshBlockBrowserPalette(doc);
            }
        }

        /// <summary>
        /// Records the active document's name and syncs the library project setting with the
        /// drawing's Inventor project file. Nothing happens when both paths are empty. When they
        /// differ, the drawing's value wins and asset data is fully reloaded. For example, moving
        /// from a drawing whose project file is A to one whose file is B sets the setting to B and
        /// reloads.
        /// </summary>
        private static void RefreshContentSettings(Fa.Document doc)
        {
            var localDB = doc.Database;
            ContentSettings.CurrentSettings.ActiveDocumentName = doc.Name;
            var currentInventorDocumentProject = ContentSettings.CurrentSettings.InventorDocumentProjectForLibraries;
            var inventorProjectFile = DwgInvUtils.GetInventorProjectFile(localDB);
            if (!string.IsNullOrEmpty(currentInventorDocumentProject) || !string.IsNullOrEmpty(inventorProjectFile))
            {
                if (!PathUtilities.PathsAreEqual(currentInventorDocumentProject, inventorProjectFile))
                {
                    ContentSettings.CurrentSettings.InventorDocumentProjectForLibraries = inventorProjectFile;

                    // Force full reload on document switch
                    FactoryCore.AssetDataService.Refresh(DataSourceType.None);
                }
            }
        }

        /// <summary>
        /// Counterpart of RefreshContentSettings on the settings side. On Update with a changed
        /// project path, the new path is written into the active drawing and the document is added
        /// again as a FactoryDocument. On AutoDetect, the path is read from the active drawing into
        /// the new settings.
        /// </summary>
        private static void ContentSettingsChanged(object sender, ContentSettingsUpdatedEventArgs e)
        {
            var newSettings = (ContentSettings)sender;

            if (e.Action == ContentSettingsUpdateAction.Update)
            {
                var oldSettings = e.OldSettings;

                if (!PathUtilities.PathsAreEqual(newSettings.InventorDocumentProjectForLibraries, oldSettings.InventorDocumentProjectForLibraries))
                {
                    var doc = Fa.Core.Application.DocumentManager.MdiActiveDocument;

                    // Put new value into document
                    DwgInvUtils.SetInventorProjectFile(doc.Database, newSettings.InventorDocumentProjectForLibraries);

                    // Force full reload on change
                    Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument.Add(doc, true);
                }
            }
            else if (e.Action == ContentSettingsUpdateAction.AutoDetect)
            {
                var localDB = Fa.Core.Application.DocumentManager.MdiActiveDocument.Database;
                newSettings.InventorDocumentProjectForLibraries = DwgInvUtils.GetInventorProjectFile(localDB);
            }
        }

        /// <summary>
        /// Applies modifications to the Resource Property Palette as needed
        /// </summary>
        /// <param name="doc">The document.</param>
        private static void RefreshResourcePropertyPalette(Fa.Document doc)
        {
            // Refreshes the resource properties palette for the given document, which may be null.
            // Nothing is refreshed when that palette's PaletteSet is null.
            var resourcepropertypalette =
                PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.ResourceProperties);
            if (resourcepropertypalette.PaletteSet != null)
            {
                resourcepropertypalette.Refresh(doc);
            }
        }

        private static void RefreshBlockBrowserPalette(Fa.Document doc)
        {
            // Refreshes the block browser palette for the given document, which may be null, but
            // only when that palette's PaletteSet exists.
            var blockBrowserPalette = PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.BlockBrowser);
            if (blockBrowserPalette.PaletteSet != null)
            {
                blockBrowserPalette.Refresh(doc);
            }
        }
    }
}
