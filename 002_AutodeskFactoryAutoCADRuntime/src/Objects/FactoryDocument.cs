/*
 * Attaches one plug-in object to each AutoCAD Document through its UserData table, and keeps that
 * object's helpers, preferences and event handlers alive for as long as the document is open. Add
 * builds the object, stores it under a fixed key and, for drawings opened from disk, brings them
 * up to date with the data model; Find looks it up again, and Dispose tears it down through
 * Shutdown and Remove. While the document lives, command and Lisp events decide when selection
 * tracking runs and when the station clone handler is on. They also set the undo/redo flags and
 * re-run analysis after undo/redo. Preference getters reach into the resource service and need
 * Database, which Startup creates first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Runtime.Preferences;
using Autodesk.Factory.Common.Dwg.Extensions;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FileManagementSystem.Common;
using Autodesk.Factory.Interop.ReCapAutomation;
using Autodesk.Factory.Models.RealDWG.Core;
using Autodesk.Factory.Utils;
using Autodesk.Factory.Utils.PointCloud;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Class to allow FACTORY Document/DWG specific objects to be attached to the Autocad document,
    /// exposing FACTORY supported concepts
    /// 
    /// </summary>
    public sealed class FactoryDocument : IDisposable
    {
        /// <summary>
        /// Key under which the instance is stored in Document.UserData; Find, Add and Remove all
        /// depend on this single entry.
        /// </summary>
        private const string UserDataKey = "FACT_FactoryDocument";
        /// <summary>
        /// Values of the AutoCAD LUNITS system variable for engineering and architectural linear
        /// units, compared in IsEngineeringDistanceUnitFormat.
        /// </summary>
        private const int LunitsEngineering = 3;
        private const int LunitsArchitectural = 4;
        private Selection m_selection;
        private AssetInstanceSelection m_assetInstanceSelection;
        private StationCloneHandler m_cloneHandler;
        /// <summary>
        /// Set only at the end of Dispose, so CheckDisposedDocument still passes while Shutdown is
        /// running.
        /// </summary>
        private bool m_isDisposed = false; // To detect redundant calls
        /// <summary>
        /// Returns the instance stored in the document's UserData, or null when none has been
        /// added; a null document throws ArgumentNullException.
        /// </summary>
        public static FactoryDocument Find(Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            if (doc.UserData.ContainsKey(UserDataKey))
            {
                return (FactoryDocument)doc.UserData[UserDataKey];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the existing instance if there is one, so a second call for the same document
        /// creates nothing and ignores isNewFactoryDoc. Otherwise it builds, registers and
        /// initializes a new one.
        /// </summary>
        public static FactoryDocument Add(Document doc, bool isNewFactoryDoc = true)
        {
            var factoryDoc = FactoryDocument.Find(doc);

            if (factoryDoc != null)
            {
                return factoryDoc;
            }
            else
            {
                // Computed before construction because Startup may assign default operation
                // preferences to an existing drawing, and the checks below must see the drawing as
                // it was opened.
                var isNotNewFactoryDocAndHasPreferences = !isNewFactoryDoc && FactoryPreferences.HasPreferences<OperationPreferences>(doc.Database);

                factoryDoc = new FactoryDocument(doc, isNewFactoryDoc);

                // Stored before the creation notification so that handlers calling Find get this
                // instance.
                doc.UserData[UserDataKey] = factoryDoc;

                // Simplifies to isNewFactoryDoc or no stored operation preferences. A new drawing
                // or an old one without preferences gets project info and saved preferences; an
                // old drawing that already has them keeps what it has.
                if (isNewFactoryDoc || !isNotNewFactoryDocAndHasPreferences)
                {
                    doc.Database.InitializeProjectInfo();
                }

                FactoryApplication.DocumentManager.OnFactoryDocumentCreated(factoryDoc);

                if (isNewFactoryDoc || !isNotNewFactoryDocAndHasPreferences)
                {
                    //right now we want to save the prefs to both the doc and the registry.
                    //We also want to Save at this point because I believe we do not load preferences from the doc, 
                    //only getting values from the registry, so if we do not save at this stage they will be lost
                    SavePreferences(factoryDoc);
                }

                // Drawings opened from disk whose path can be managed are first updated to the
                // latest file, then refreshed from the data model, and the recent layout list is
                // reloaded afterwards.
                if (isNewFactoryDoc == false)
                {
                    var filePath = doc.Database.Filename;

                    if (filePath.CanManageData())
                    {
                        filePath.UpdateFileToLatest(false, true);
                        filePath.UpdateDocumentFromDataModel(doc.Database, true);

                        RecentLayoutList.Instance.Load();
                    }
                }

                return factoryDoc;
            }
        }

        /// <summary>
        /// Saves all five preference sets without locking the document, so the caller must already
        /// be in a context where writing is allowed.
        /// </summary>
        internal static void SavePreferences(FactoryDocument doc)
        {
            doc.ResourcePreferences.Save();
            doc.OperationPreferences.Save();
            doc.MeterPreferences.Save();
            doc.MeterUnitDefaults.Save();
            doc.PointCloudPreferences.Save();
        }

        /// <summary>
        /// Does nothing when no instance is attached. Optimization is switched off before the entry
        /// leaves UserData so it does not keep running for a document that Find can no longer
        /// reach.
        /// </summary>
        internal static void Remove(Document doc)
        {
            var factDoc = Find(doc);

            if (factDoc == null)
            {
                // Object not found
                return;
            }

            if (factDoc.Database.IsOptimizationActive)
            {
                factDoc.Database.SetOptimizationInactive();
            }

            doc.UserData[UserDataKey] = null;
            // Remove factDoc from the userdata of document.
            doc.UserData.Remove(UserDataKey);
        }

        /// <summary>
        /// Guards members that must not be used after Dispose; only members that call it throw
        /// ObjectDisposedException.
        /// </summary>
        private void CheckDisposedDocument()
        {
            if (this.IsDisposed)
                throw new ObjectDisposedException("FactoryDocument");
        }

        #region Selection Object

        /// <summary>
        /// Throws ObjectDisposedException after disposal; Activate, Deactivate and the command and
        /// Lisp handlers toggle its IsStarted and IsInCommand flags.
        /// </summary>
        public Selection Selection
        {
            get
            {
                CheckDisposedDocument();
                return m_selection;
            }
        }
        public AssetInstanceSelection AssetInstanceSelection
        {
            get
            {
                return m_assetInstanceSelection;
            }
        }
        #endregion

        #region Connection
        /// <summary>
        /// Controller for the connection manager
        /// </summary>
        public ConnectionController ConnectionController { get; private set; }
        public PointCloudAccessPointTransientManager PointCloudAccessPointsManager { get; private set; }
        #endregion

        #region Util methods

        /// <summary>
        /// Every preference getter below goes through here, so Resource and Operation preferences
        /// also throw once the document is disposed.
        /// </summary>
        public ResourceService ResourceService
        {
            get
            {
                CheckDisposedDocument();
                return this.Database.ResourceService;
            }
        }

        #endregion


        /// <summary>
        /// The current AutoCAD document.
        /// </summary>
        public Document NativeDocument { get; private set; }

        /// <summary>
        /// The database of the current AutoCAD document.
        /// </summary>
        public Database NativeDatabase
        {
            get { return NativeDocument.Database; }
        }


        /// <summary>
        /// The FACTORY-tiered database matching the current AutoCAD document's DWG database.
        /// </summary>
        public FactoryDatabase Database { get; private set; }

        /// <summary>
        /// Null until NewAssetBuilderContext is first called; OnDisposing checks for null before
        /// detaching it.
        /// </summary>
        public AssetBuilderContext AssetBuilderContext { get; private set; }

        /// <summary>
        /// The index used by the drawing for generating new station names.
        /// </summary>
        public int StationIndex { get; set; }

        /// <summary>
        /// The index used by the drawing for generating new product names.
        /// </summary>
        public int ProductIndex { get; set; }

        /// <summary>
        /// The index used by the drawing for generating new job names.
        /// </summary>
        public int JobIndex { get; set; }

        /// <summary>
        /// The index used by the drawing for generating new operation names.
        /// </summary>
        public int OperationIndex { get; set; }

        //botch a hack to see if this is the first time we are getting focus
        public bool HasBecomeCurrent { get; set; }

        #region Undo/Redo UI update

            /// <summary>
            /// Starts with an empty delegate so Document_CommandEnded can raise it without a null
            /// check.
            /// </summary>
            public event EventHandler UndoRedoComplete = delegate { };
        #endregion

        #region Browser

        /// <summary>
        /// One browser view model per id, created on demand by GetBrowserViewModel and kept for the
        /// life of the document.
        /// </summary>
        private readonly IDictionary<string, BrowserViewModel> m_browserViewModels = new Dictionary<string, BrowserViewModel>();

        #endregion

        /// <summary>
        /// Private: instances come only from Add, which also registers them in UserData.
        /// </summary>
        private FactoryDocument(Document doc, bool isNewFactoryDoc)
        {
            NativeDocument = doc;

            Startup(isNewFactoryDoc);
        }

        private void Startup(bool isNewFactoryDoc)
        {
            // All four name-generation counters start at 1 for every attached document.
            this.JobIndex = this.OperationIndex = this.ProductIndex = this.StationIndex = 1;

            // Must exist before InitPreferences, because the resource and operation preference
            // getters read Database.ResourceService.
            this.Database = new FactoryDatabase(NativeDocument.Database);
            this.Database.AnalysisEngineActiveChangedEvent += Database_AnalysisEngineActiveChangedEvent;
            // Passed as a delegate, so the database reads the current LUNITS value on each call
            // rather than a copy taken here.
            this.Database.CheckEngineeringDistanceUnitFormat = IsEngineeringDistanceUnitFormat;
            m_selection = new Selection(this.NativeDocument);
            m_cloneHandler = new StationCloneHandler(this.NativeDocument.Database);
            this.ConnectionController = new ConnectionController(this);
            m_assetInstanceSelection = new AssetInstanceSelection(this.NativeDocument);
            // Paired with DatabaseEventsManager.Remove at the end of Shutdown.
            DatabaseEventsManager.Add(NativeDocument.Database);

            HookCommandEvents();
            HookLispEvents();

            InitPreferences();
            // An existing drawing with no stored operation preferences is given the 2012 default
            // operation preferences.
            if (!isNewFactoryDoc && !FactoryPreferences.HasPreferences<OperationPreferences>(NativeDocument.Database))
            {
                SaveOperationPreferences(OperationPreferences.Get2012Defaults<OperationPreferences>(this.NativeDocument.Database));
            }

            //we are having issues with drop down details when users are converting 'new' drawings as part of 
            //various migration activities. There seem to be no real negative impacts or upside to checking if we have 
            //'used autocad asset builder' but finish up with something when all else fails.
            if (isNewFactoryDoc)
            {
                // New drawings start with their asset chain flag set to false.
                this.NativeDatabase.SetHasAssetChain(false);
            }

            // Created last. Only the click handler does work; the mouse enter and leave handlers
            // are empty and are unsubscribed in Shutdown.
            PointCloudAccessPointsManager = new PointCloudAccessPointTransientManager(this);
            PointCloudAccessPointsManager.AccessPointClicked += PointCloudAccessPointsManager_AccessPointClicked;
            PointCloudAccessPointsManager.AccessPointMouseEnter += PointCloudAccessPointsManager_AccessPointOnMouseEnter;
            PointCloudAccessPointsManager.AccessPointMouseLeave += PointCloudAccessPointsManager_AccessPointOnMouseLeave;
        }

        // Analysis engine's property change event may get raised when Database FactoryXref file has been changed.
        // When Database's FactoryXref file is changed to look up based on version, document gets curpt,
        // and that is cased by that Editorpt is disposed and still referenced through ArxHost.Editor.
        // Fix this issue by document.Editor.Regen() and document.Editor.UpdateScreen().
        private void Database_AnalysisEngineActiveChangedEvent(object sender, ActiveChangeEventArgs e)
        {
            // Regenerates and repaints only when this document is the active one; inactive
            // documents are left alone.
            if (NativeDocument.IsActive)
            {
                NativeDocument.Editor.Regen();
                NativeDocument.Editor.UpdateScreen();
            }
        }

        /// <summary>
        /// Check whether this FactoryObject has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return this.m_isDisposed;
            }
        }

        /// <summary>
        /// Dispose of the FactoryDocument and all of it's interal objects.
        /// </summary>
        public void Dispose()
        {
            // Keyed on NativeDocument rather than m_isDisposed, so a second call finds it null and
            // returns. Disposing listeners run before Shutdown, while every helper is still
            // usable.
            if (NativeDocument != null)
            {
                this.OnDisposing();
                this.Shutdown();
                NativeDocument = null;
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Tear down the FactoryDocument object.
        /// This teardown is done when we need to delete this particular document.
        /// This will be called when the document is closed.
        /// </summary>
        private void Shutdown()
        {
            // Stops optimization, disposes the owned helpers and detaches handlers before the
            // UserData entry is removed.
            this.Database.StopOptimization();
            m_selection.Dispose();
            m_cloneHandler.Dispose();
            this.ConnectionController.Dispose();
            this.AssetInstanceSelection.Dispose();
            PointCloudAccessPointsManager.AccessPointClicked -= PointCloudAccessPointsManager_AccessPointClicked;
            PointCloudAccessPointsManager.AccessPointMouseEnter -= PointCloudAccessPointsManager_AccessPointOnMouseEnter;
            PointCloudAccessPointsManager.AccessPointMouseLeave -= PointCloudAccessPointsManager_AccessPointOnMouseLeave;
            PointCloudAccessPointsManager.Dispose();

            // FactoryPreferencesUpdated is static, so this instance stays reachable from it until
            // it is unsubscribed here.
            FactoryPreferences.FactoryPreferencesUpdated -= OnFactoryPreferencesUpdated;

            RemoveBrowserEventsHandler();
            UnhookLispEvents();
            UnhookCommandEvents();

            // Must run before NativeDocument is cleared in Dispose, since Remove and
            // DatabaseEventsManager.Remove both dereference it.
            Remove(NativeDocument);
            DatabaseEventsManager.Remove(NativeDocument.Database);
        }

        public event EventHandler Disposing;
        public event EventHandler<CommandEventArgs> CommandWillStart;
        public event EventHandler<CommandEventArgs> CommandEnded;

        private void OnDisposing()
        {
            // Detaches the asset builder's undo handler before Disposing subscribers are notified.
            if (this.AssetBuilderContext != null)
            {
                this.AssetBuilderContext.RemoveUndoEventHandler(this);
            }
            if (Disposing != null)
            {
                Disposing(this, EventArgs.Empty);
            }
        }

        private void OnCommandWillStart(CommandEventArgs e)
        {
            if (CommandWillStart != null)
            {
                CommandWillStart(this, e);
            }
        }

        private void OnCommandEnded(CommandEventArgs e)
        {
            if (CommandEnded != null)
            {
                CommandEnded(this, e);
            }
        }

        /// <summary>
        /// Paired with Deactivate. Browser view models listen for events, and both selection
        /// trackers run, only while the document is active; view models created later are not
        /// registered until the next Activate.
        /// </summary>
        public void Activate()
        {
            AddBrowserEventsHandler();
            this.Selection.IsStarted = true;
            this.AssetInstanceSelection.Start();
        }

        public void Deactivate()
        {
            RemoveBrowserEventsHandler();
            this.Selection.IsStarted = false;
            this.AssetInstanceSelection.Stop();
        }

        /// <summary>
        /// The flag stops double subscription. Failed and cancelled commands are routed to
        /// Document_CommandEnded so they get the same cleanup as a normal end.
        /// </summary>
        private void HookCommandEvents()
        {
            if (commandEventsHooked)
            {
                return;
            }

            NativeDocument.CommandFailed += Document_CommandEnded;
            NativeDocument.CommandCancelled += Document_CommandEnded;

            commandEventsHooked = true;
        }

        private void UnhookCommandEvents()
        {
            if (!commandEventsHooked)
            {
                return;
            }

            NativeDocument.CommandFailed -= Document_CommandEnded;
            NativeDocument.CommandCancelled -= Document_CommandEnded;

            commandEventsHooked = false;
        }

        bool commandEventsHooked = false;
        bool m_undoCommandActive = false;
        bool m_redoCommandActive = false;

        /// <summary>
        /// Public handler that resets command state. It ends cloning for copy-like commands,
        /// finishes undo/redo bookkeeping and restarts selection unless a Lisp expression is
        /// running, then raises CommandEnded for every command.
        /// </summary>
        public void Document_CommandEnded(object sender, CommandEventArgs e)
        {
            this.Selection.IsInCommand = false;

            bool isUndo = false;
            // Same four names as in Document_CommandWillStart, compared with exact case. The two
            // lists must match so the clone handler is turned off for every command that turned it
            // on.
            if (e.GlobalCommandName == "COPY" || e.GlobalCommandName == "PASTECLIP" || e.GlobalCommandName == "FACT_COPYSTATION" || e.GlobalCommandName == "MIRROR")
            {
                m_cloneHandler.Deactivate();
            }
            else if (IsUndoOrRedo(e.GlobalCommandName, out isUndo))
            {
                // if we do not raise this after the undo/redo has completed we cannot track things that are occuring as we only
                // hook the changes after we have entered undo.
                UndoRedoComplete(this, EventArgs.Empty);

                // Undo and redo can change the model behind an active optimization, so the
                // analysis engine is re-initialized and run again.
                if (this.Database.IsOptimizationActive)
                {
                    this.Database.AnalysisEngine.Initialize();
                    this.Database.AnalysisEngine.Analyze();
                }

                if (isUndo)
                {
                    m_undoCommandActive = false;
                }
                else
                {
                    m_redoCommandActive = false;
                }
            }

            // A command run from inside Lisp leaves selection stopped; Document_LispEnded restarts
            // it instead.
            if (!NativeDocument.GetLispStarted())
            {
                this.Selection.IsStarted = true;
            }

            OnCommandEnded(e);
        }

        /// <summary>
        /// Public handler run before a command. It marks the selection as in a command and clears
        /// the asset instance selection. Depending on the command, it then turns cloning on, sets
        /// the undo/redo flags or stops selection, and raises CommandWillStart.
        /// </summary>
        public void Document_CommandWillStart(object sender, CommandEventArgs e)
        {
            this.Selection.IsInCommand = true;

            // Asset instance selection is kept for these three commands, compared without regard
            // to case, and cleared for all others.
            if (string.Compare(e.GlobalCommandName, "FACT_Properties", StringComparison.OrdinalIgnoreCase) != 0 &&
                string.Compare(e.GlobalCommandName, "GRIP_STRETCH", StringComparison.OrdinalIgnoreCase) != 0 &&
                string.Compare(e.GlobalCommandName, "FACT_REPLACEWITHASSET", StringComparison.OrdinalIgnoreCase) != 0)
            {
                this.AssetInstanceSelection.ClearSelection(true);
            }

            bool isUndo = false;
            if (e.GlobalCommandName == "COPY" || e.GlobalCommandName == "PASTECLIP" || e.GlobalCommandName == "FACT_COPYSTATION" || e.GlobalCommandName =="MIRROR")
            {
                m_cloneHandler.Activate();
            }
            else if (e.GlobalCommandName == "FACT_Analyze" ||
                     e.GlobalCommandName == "FACT_AnalyzeClose" ||
                     e.GlobalCommandName == "FACT_CREATEROUTING")
            {
                // Analysis and routing commands return early: CommandWillStart is not raised and
                // selection stays started.
                return;
            }
            else if (IsUndoOrRedo(e.GlobalCommandName, out isUndo))
            {
                // Example: "UNDO" sets UndoCommandActive and "MREDO" sets RedoCommandActive;
                // Document_CommandEnded clears the same flag.
                if (isUndo)
                {
                    m_undoCommandActive = true;
                }
                else
                {
                    m_redoCommandActive = true;
                }
            }
            else if (!NativeDocument.GetLispStarted())
            {
                // Only commands that are not clone, analysis or undo/redo commands stop selection,
                // and then only outside Lisp.
                this.Selection.IsStarted = false;
            }

            OnCommandWillStart(e);
        }
        /// <summary>
        /// True between the start and end of an undo or redo command; set only by the command
        /// handlers.
        /// </summary>
        public bool UndoCommandActive { get { return m_undoCommandActive; } private set { m_undoCommandActive = value; } }
        public bool RedoCommandActive { get { return m_redoCommandActive; } private set { m_redoCommandActive = value; } }


        bool lispEventsHooked = false;

        /// <summary>
        /// Guarded like HookCommandEvents. Ended and cancelled Lisp both go to Document_LispEnded,
        /// so selection restarts either way.
        /// </summary>
        private void HookLispEvents()
        {
            if (lispEventsHooked)
            {
                return;
            }

            NativeDocument.LispWillStart += Document_LispWillStart;
            NativeDocument.LispEnded += Document_LispEnded;
            NativeDocument.LispCancelled += Document_LispEnded;

            lispEventsHooked = true;
        }

        private void UnhookLispEvents()
        {
            if (!lispEventsHooked)
            {
                return;
            }

            NativeDocument.LispWillStart -= Document_LispWillStart;
            NativeDocument.LispEnded -= Document_LispEnded;
            NativeDocument.LispCancelled -= Document_LispEnded;

            lispEventsHooked = false;
        }

        /// <summary>
        /// The Lisp flag lives on the native document; Document_CommandEnded and
        /// Document_CommandWillStart read it to leave selection alone while Lisp runs.
        /// </summary>
        void Document_LispWillStart(object sender, LispWillStartEventArgs e)
        {
            NativeDocument.SetLispStarted(true);
            Selection.IsStarted = false;
        }
        void Document_LispEnded(object sender, EventArgs e)
        {
            NativeDocument.SetLispStarted(false);
            Selection.IsStarted = true;
        }

        /// <summary>
        /// Static and shared by all documents; it must be set before GetBrowserViewModel is first
        /// asked for an id it has not seen.
        /// </summary>
        public static IBrowserViewModelFactory<Document> BrowserViewModelFactory { get; set; }

        /// <summary>
        /// Creates and caches a view model the first time an id is requested. With forceRefresh,
        /// the tree is rebuilt even when the view model came from the cache.
        /// </summary>
        public BrowserViewModel GetBrowserViewModel(string id, bool forceRefresh = false)
        {
            if (!m_browserViewModels.TryGetValue(id, out var viewModel))
            {
                viewModel = BrowserViewModelFactory.Create(NativeDocument, id);
                m_browserViewModels[id] = viewModel;
            }
            if (forceRefresh)
            {
                viewModel.RefreshTree();
            }
            return viewModel;
        }

        /// <summary>
        /// Reaches only view models already cached; RemoveBrowserEventsHandler is its counterpart
        /// on Deactivate and Shutdown.
        /// </summary>
        private void AddBrowserEventsHandler()
        {
            foreach (var viewModel in m_browserViewModels.Values)
            {
                viewModel.RegisterEvents();
            }
        }

        private void RemoveBrowserEventsHandler()
        {
            foreach (var viewModel in m_browserViewModels.Values)
            {
                viewModel.UnRegisterEvents();
            }
        }

        /// <summary>
        /// When the coordinate unit display format is engineering, we want
        /// to always display the distance unit in the format of feet-and-fractional inches.
        /// The same applies to architectural format.
        /// </summary>
        /// <returns></returns>
        private bool IsEngineeringDistanceUnitFormat()
        {
            var database = this.NativeDatabase;
            // Example: LUNITS 4 (architectural) or 3 (engineering) gives true; 2 gives false.
            if (database.Lunits == LunitsArchitectural || database.Lunits == LunitsEngineering)
            {
                return true;
            } 
            return false;
        }

        /// <summary>
        /// Case-insensitive match under the current culture, so "undo" matches "UNDO".
        /// </summary>
        private static bool CommandMatches(string commandString, params string[] comparands)
        {
            return comparands.Any(c => c.Equals(commandString, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// "U" and "UNDO" give true with isUndo true; "REDO" and "MREDO" give true with isUndo
        /// false; anything else gives false with isUndo false.
        /// </summary>
        private static bool IsUndoOrRedo(string commandString, out bool isUndo)
        {
            if (CommandMatches(commandString, "U", "UNDO"))
            {
                isUndo = true;
                return true;
            }
            else if (CommandMatches(commandString, "REDO", "MREDO"))
            {
                isUndo = false;
                return true;
            }
            isUndo = false;
            return false;
        }

        #region Preferences

        /// <summary>
        /// Copy values of all preferences from IsolatedDocumentPreferences object to shared DocumentPreferences object.
        /// and initialize it in Resource Service and Analysis Engine.
        /// Otherwise when xref open as separated facotry document, analysis engine is indepedent with host doc.
        /// Because we pass Database's copy of preference to AnalysisEngine when creating it in ResourceService.
        /// </summary>
        private void InitPreferences()
        { 
            // Reading the getters forces the point cloud preferences into the cache now and makes
            // the resource and operation preferences available before anything else asks for them.
            var temp1 = PointCloudPreferences; // We need have this preference now to let out engine keep away reading if along with other methods.
            var temp2 = ResourcePreferences;
            var temp3 = OperationPreferences;
            FactoryPreferences.FactoryPreferencesUpdated += OnFactoryPreferencesUpdated;
        }

        /// <summary>
        /// The event is static and raised for any database, so only updates whose sender is this
        /// document's database are handled.
        /// </summary>
        private void OnFactoryPreferencesUpdated(object sender, EventArgs args)
        {
            if ((sender as Database) != NativeDatabase)
            {
                return;
            }
            // Meter preferences and unit defaults are rebuilt from the database; the cached point
            // cloud preferences are kept.
            ResourceService.FactoryModel.ModelsContainer.UpdateFactoryPreferences();
            m_meterPreferences = InitializeMeterPreferences();
            m_meterUnitDefaults = InitializeMeterUnitDefaults();
        }

        /// <summary>
        /// Not cached here; each read returns whatever the models container holds, and
        /// SaveResourcePreferences replaces it.
        /// </summary>
        public ResourcePreferences ResourcePreferences
        {
            get
            {
                return ResourceService.FactoryModel.ModelsContainer.ResourcePreferences;
            }
        }

        public OperationPreferences OperationPreferences
        {
            get
            {
                return ResourceService.FactoryModel.ModelsContainer.OperationPreferences;
            }
        }

        private MeterPreferences m_meterPreferences;
        /// <summary>
        /// Created on first read and cached; SaveMeterPreferences and OnFactoryPreferencesUpdated
        /// replace the cached value.
        /// </summary>
        public MeterPreferences MeterPreferences
        {
            get
            {
                return m_meterPreferences ?? (m_meterPreferences = InitializeMeterPreferences());
            }
        } 
        
        private MeterUnitDefaults m_meterUnitDefaults;
        public MeterUnitDefaults MeterUnitDefaults
        {
            get
            {
                return m_meterUnitDefaults ?? (m_meterUnitDefaults = InitializeMeterUnitDefaults());
            }
        }
        
        private PointCloudPreferences m_pointCloudPreferences;
        public PointCloudPreferences PointCloudPreferences
        {
            get
            {
                return m_pointCloudPreferences ?? (m_pointCloudPreferences = InitializePointCloudPreferences());
            }
        }

        /// <summary>
        /// Assigns to the models container, which is what later reads of ResourcePreferences
        /// return.
        /// </summary>
        public void SaveResourcePreferences(ResourcePreferences preferences)
        {
            ResourceService.FactoryModel.ModelsContainer.ResourcePreferences = preferences;
        }

        public void SaveOperationPreferences(OperationPreferences preferences)
        {
            ResourceService.FactoryModel.ModelsContainer.OperationPreferences = preferences;
        }

        /// <summary>
        /// Replaces the cache first, so the following Save acts on the new object.
        /// </summary>
        public void SaveMeterPreferences(MeterPreferences preferences)
        {
            m_meterPreferences = preferences;
            MeterPreferences.Save();
        }

        public void SavePointCloudreferences(PointCloudPreferences preferences)
        {
            m_pointCloudPreferences = preferences;
            PointCloudPreferences.Save();
        }

        public void SaveMeterUnitDefaults(MeterUnitDefaults meterUnitDefaults)
        {
            m_meterUnitDefaults = meterUnitDefaults;
            MeterUnitDefaults.Save();
        }

        /// <summary>
        /// Locks the document before saving, unlike the overloads that take an object.
        /// </summary>
        public void SaveMeterPreferences()
        {
            using (DocumentExtensions.LockDocument(NativeDocument, "SaveMeterPreferences"))
            {
                MeterPreferences.Save();
            }
        }

        public void SavePointCloudPreferences()
        {
            using (DocumentExtensions.LockDocument(NativeDocument, "SavePointCloudPreferences"))
            {
                PointCloudPreferences.Save();
            }
        }

        /// <summary>
        /// Each call makes a new instance from the native database; the getters and
        /// OnFactoryPreferencesUpdated decide when to call it.
        /// </summary>
        private MeterPreferences InitializeMeterPreferences()
        {
            return FactoryPreferences.CreateInstance<MeterPreferences>(this.NativeDatabase);
        }

        private MeterUnitDefaults InitializeMeterUnitDefaults()
        {
            return FactoryPreferences.CreateInstance<MeterUnitDefaults>(this.NativeDatabase);
        }

        private PointCloudPreferences InitializePointCloudPreferences()
        {
            return FactoryPreferences.CreateInstance<PointCloudPreferences>(this.NativeDatabase);
        }

        #endregion

        #region FactoryOption UI events

        /// <summary>
        /// Notify UI layer that there's a change in datatype.
        /// To add a new datatype, delete a datatype and to rename a datatype.
        /// </summary>
        public event EventHandler<FactoryOptionDataTypeChangeSubmittedArgs> FactoryOptionNewDataTypeSubmitted;
        public event EventHandler<FactoryOptionDataTypeChangeSubmittedArgs> FactoryOptionDeleteDataTypeSubmitted;
        public event EventHandler<FactoryOptionDataTypeNameChangeSubmittedArgs> FactoryOptionDataTypeNameChangeSubmitted;
        public event EventHandler<FactoryOptionUnitChangeSubmittedArgs> FactoryOptionUnitChangeSubmitted;
        /// <summary>
        /// Raises the event for each change it is given. Unit changes fire only when the collection
        /// has entries, and a null collection throws. Each flag is checked on its own, so combined
        /// flags raise several events in a fixed order: renames, then adds, then deletes, with
        /// operation before transportation.
        /// </summary>
        public void OnFactoryPreferenceEvents(UnitChangedProperties unitChangedHelpers, EditingDataType editingDataType, OptionChangeTypes changesMade = OptionChangeTypes.None)
        {
            if (unitChangedHelpers == null)
            {
                throw new ArgumentNullException(nameof(unitChangedHelpers));
            }

            if (unitChangedHelpers.Any())
            {
                FireFactoryOptionUnitChangeSubmitted(unitChangedHelpers, editingDataType);
            }
            // Example: OperationTypeAdded | TransportationTypeDeleted raises the new event for the
            // operation type first, then the delete event for the transportation type.
            if ((changesMade & OptionChangeTypes.OperationTypeRenamed) == OptionChangeTypes.OperationTypeRenamed)
            {
                FireFactoryOptionDataTypeNameChangeSubmitted(OptionChangeCode.OperationTypeRenamed);
            }
            if ((changesMade & OptionChangeTypes.TransportationTypeRenamed) == OptionChangeTypes.TransportationTypeRenamed)
            {
                FireFactoryOptionDataTypeNameChangeSubmitted(OptionChangeCode.TransportationTypeRenamed);
            }
            if ((changesMade & OptionChangeTypes.OperationTypeAdded) == OptionChangeTypes.OperationTypeAdded)
            {
                FireFactoryOptionNewDataTypeSubmitted(OptionChangeCode.OperationTypeAdded);
            }
            if ((changesMade & OptionChangeTypes.TransportationTypeAdded) == OptionChangeTypes.TransportationTypeAdded)
            {
                FireFactoryOptionNewDataTypeSubmitted(OptionChangeCode.TransportationTypeAdded);
            }
            if ((changesMade & OptionChangeTypes.OperationTypeDeleted) == OptionChangeTypes.OperationTypeDeleted)
            {
                FireFactoryOptionDeleteDataTypeSubmitted(OptionChangeCode.OperationTypeDeleted);
            }
            if ((changesMade & OptionChangeTypes.TransportationTypeDeleted) == OptionChangeTypes.TransportationTypeDeleted)
            {
                FireFactoryOptionDeleteDataTypeSubmitted(OptionChangeCode.TransportationTypeDeleted);
            }
        }

        /// <summary>
        /// Fire an event that unit has been changed.
        /// </summary>
        private void FireFactoryOptionUnitChangeSubmitted(UnitChangedProperties propertiesOfUnitChanged, EditingDataType editingDataType)
        {
            // Each Fire method checks for subscribers first, so nothing happens when no UI is
            // listening.
            if (FactoryOptionUnitChangeSubmitted != null)
            {
                FactoryOptionUnitChangeSubmitted(this, new FactoryOptionUnitChangeSubmittedArgs(propertiesOfUnitChanged, editingDataType));
            }
        }

        /// <summary>
        /// Fire an event that datatype name has been changed.
        /// </summary>
        /// <param name="changeCode"></param>
        private void FireFactoryOptionDataTypeNameChangeSubmitted(OptionChangeCode changeCode)
        {
            if (FactoryOptionDataTypeNameChangeSubmitted != null)
            {
                FactoryOptionDataTypeNameChangeSubmitted(this, new FactoryOptionDataTypeNameChangeSubmittedArgs(changeCode));
            }
        }

        /// <summary>
        /// Fire an event that a new datatype has been submitted.
        /// </summary>
        /// <param name="changeCode"></param>
        private void FireFactoryOptionNewDataTypeSubmitted(OptionChangeCode changeCode)
        {
            if (FactoryOptionNewDataTypeSubmitted != null)
            {
                FactoryOptionNewDataTypeSubmitted(this, new FactoryOptionDataTypeChangeSubmittedArgs(changeCode));
            }
        }

        /// <summary>
        /// Fire an event that a datatype has been deleted.
        /// </summary>
        /// <param name="changeCode"></param>
        private void FireFactoryOptionDeleteDataTypeSubmitted(OptionChangeCode changeCode)
        {
            if (FactoryOptionDeleteDataTypeSubmitted != null)
            {
                FactoryOptionDeleteDataTypeSubmitted(this, new FactoryOptionDataTypeChangeSubmittedArgs(changeCode));
            }
        }
        #endregion

        #region Clearing selection

        public void ClearSelections()
        {
            // An empty array clears the editor's implied selection; the screen update makes the
            // change visible before the asset instance selection is cleared too.
            NativeDocument.Editor.SetImpliedSelection(new ObjectId[] { });
            NativeDocument.Editor.UpdateScreen();
            this.AssetInstanceSelection.ClearSelection(true);
        }

        #endregion

        #region Asset builder changes

        public event EventHandler<ObjectErasedEventArgs> Import3DModelDeleted;
        /// <summary>
        /// Re-raises the erase notification with this document as the sender instead of the
        /// original one.
        /// </summary>
        public void OnImport3DModelDeleted(object sender, ObjectErasedEventArgs e)
        {
            if (Import3DModelDeleted != null)
            {
                Import3DModelDeleted(this, e);
            }
        }

        /// <summary>
        /// The old context's undo handler is detached before it is replaced, so only the newest
        /// context listens for undo.
        /// </summary>
        public void NewAssetBuilderContext()
        {
            if (this.AssetBuilderContext != null)
            {
                this.AssetBuilderContext.RemoveUndoEventHandler(this);
            }
            AssetBuilderContext = new AssetBuilderContext
            {
                IsUnderAssetBuilderEnvironment = true
            };
            this.AssetBuilderContext.AddUndoEventHandler(this);
        }

        #endregion

        #region ReCap logic Event
        private void PointCloudAccessPointsManager_AccessPointOnMouseLeave(object sender, PointCloudAccessPointEventArgs e)
        {
        }
        private void PointCloudAccessPointsManager_AccessPointOnMouseEnter(object sender, PointCloudAccessPointEventArgs e)
        {
        }
        /// <summary>
        /// A click opens the access point's scan, identified by point cloud file path and scan id.
        /// </summary>
        private void PointCloudAccessPointsManager_AccessPointClicked(object sender, PointCloudAccessPointEventArgs e)
        {
            EnterToPointCloudRealView(e.PointCloudFilePath, e.AccessPoint.ScanId);
        }

        private void EnterToPointCloudRealView(string rcpProjectFilePath, string scanGuid)
        {
            // Reports an error and returns when ReCap is not installed, without calling it.
            if( !ReCapAutomation.IsReCapInstalled())
            {
                ErrorReporter.ReportError(Utils.Properties.Resources.ReCap_RealView_failed_caption, Utils.Properties.Resources.ReCap_Not_Found_Message);
                return;
            }
            using (new WaitCursor())
            {
                try
                {
                    ReCapAutomation.loadRealView("", rcpProjectFilePath, scanGuid);
                }
                catch (System.Exception exception)
                {
                    var error = exception.Message;
                    // For an AggregateException, the message shown is the inner exception's
                    // message rather than the wrapper's.
                    if (exception is AggregateException)
                    {
                        error = ((AggregateException)exception).InnerException.Message;
                    }
                    // The format string only passes the message through unchanged, using the
                    // current culture.
                    var message = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", error);
                    ErrorReporter.ReportError(Utils.Properties.Resources.ReCap_RealView_failed_caption, message);
                }
            }
        }

        #endregion
    }
}
