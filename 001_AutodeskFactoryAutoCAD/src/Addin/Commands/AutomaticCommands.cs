/*
 * Registers the add-in's AutoCAD commands: entering the Block Editor from the asset builder,
 * writing and loading a factory data model file in the temp folder, redefining an operation
 * connection path, refreshing asset property display, updating a document from managed data, and
 * exporting or dumping factory data to XML. Each class sets CommandString from its COMMAND_STRING
 * constant, and its CommandMethod entry point hands off to the base class Execute. Several
 * override OnCanExecute to gate on ribbon view model flags. The write and load commands share one
 * temp folder, one file name and one environment flag, so a load reads what a write produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;

using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.Core.Requests;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Data;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.Core.Wpf.Dialogs;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FileManagementSystem.Common;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.Utils;
using Autodesk.Factory.Core.Misc;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcadApp = Autodesk.AutoCAD.ApplicationServices;
using FactoryDataModel = Autodesk.Factory.Core.Data.FactoryDataModel;


namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Command to enter Block Editor to update the Asset Block / Reposition the block under the reference point.
    /// </summary>
    internal sealed class EditBlockCommand : FactoryAddinCommand, IUICommand
    {
        /// <summary>
        /// Used both in the CommandMethod attribute and as CommandString, so the registered name
        /// and the command's own name cannot drift apart.
        /// </summary>
        public const string COMMAND_STRING = "FACT_EDITBLOCK";

        public EditBlockCommand()
        {
            CommandString = COMMAND_STRING;
        }

		[CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            // When IsExecuteCommandsInsideAB returns false, the command does nothing at all.
            if(IsExecuteCommandsInsideAB())
                Execute();
        }
        
        protected override void OnExecute(FactoryDocument activeDoc)
        {
            // Returns silently when there is no factory document or no native document behind it.
            if (activeDoc == null || activeDoc.NativeDocument == null)
                return;

            var editor = activeDoc.NativeDocument.Editor;
            // Set before the finish command is issued, so that command runs with the flag already
            // false.
            activeDoc.AssetBuilderContext.NeedCloseDocument = false;

            // Editor.Command runs synchronously, so the asset builder is finished before BEDIT is
            // started below.
            editor.Command("_FACT_FinishAssetBuilder");

            // A selected block is opened directly by name; with no selection, plain BEDIT is run
            // without a block name.
            if (activeDoc.AssetBuilderContext != null && activeDoc.AssetBuilderContext.SelectedBlockID.IsNull == false)
            {
                var blockName = string.Empty;
                // The transaction only reads the block name and is disposed without commit, which
                // loses nothing for read-only access.
                using (Transaction trans = activeDoc.NativeDocument.TransactionManager.StartTransaction())
                {
                    blockName = ((BlockTableRecord)trans.GetObject(activeDoc.AssetBuilderContext.SelectedBlockID, OpenMode.ForRead)).Name;
                }

                // An empty name skips BEDIT entirely, so the Block Editor is not entered in that
                // case.
                if (!string.IsNullOrEmpty(blockName))
                {
                    editor.Command("_.BEDIT", blockName);
                }
            }
            else
            {
                editor.Command("_.BEDIT");
            }


            // Set after BEDIT returns, then the Block Editor environment is restored and its
            // ribbon tab activated, in that order.
            activeDoc.AssetBuilderContext.EnterBlockEditorThroughAssetBuilder = true;
			Utilities.AssetBuilderEnvironmentHelper.RestoreBlockEditorEnvironment();
			Utilities.AssetBuilderEnvironmentHelper.ActiveBlockEditorTab();
        }
    }

    /// <summary>
    /// Writes the factory data model of the current layout to an XML data model file in the temp folder.
    /// </summary>
    internal sealed class WriteFDMCommand : FactoryAddinCommand
    {
        /// <summary>
        /// Same value as LoadFDMCommand.syncXmlFileName, so the file this command writes is the one
        /// the load command reads.
        /// </summary>
        public const string testXmlFileName = "FactoryLayoutModel_ACAD.fdmlayout";
        /// <summary>
        /// The command acts only when the environment variable is exactly this value; unset, empty
        /// or any other text makes it a no-op.
        /// </summary>
        private const string environmentFlagEnabled = "1";
        private const string environmentVariable = "FactoryEnableFDMWriteButton";
        public const string COMMAND_STRING = "FACT_WriteModel";

        /// <summary>
        /// Passes AlwaysExecute to the base command, unlike the load command, which passes
        /// AutoCreateFactoryDocument.
        /// </summary>
        public WriteFDMCommand() : base(AddinCommandFlags.AlwaysExecute)
        {
            CommandString = COMMAND_STRING;
        }

		[CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal)]
		public override void ACADEntryPoint()
        {
            Execute();
        }

        /// <summary>
        ///     Check that no xref is being edited in place and model space is active.
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanExecute()
        {
            var factoryAddin = Objects.FactoryAddin.RibbonViewModel;
            // Allowed only when no xref is edited in place and model space is active.
            if (factoryAddin.NotInPlaceEditXRef && factoryAddin.InModelSpace)
                return true;
            else
                return false;
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            // GetEnvironmentVariable returns null when the variable is unset; the null check keeps
            // that case a silent no-op.
            string environmentFlagValue = System.Environment.GetEnvironmentVariable(environmentVariable);
            if (environmentFlagValue != null && String.Compare(environmentFlagValue, environmentFlagEnabled) == 0)
            {
                // Reads the database of the MDI active document rather than the factoryDoc
                // argument.
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                //get the current layout factory model from the current database first
                var factModel = FactoryHost.Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(db, FactoryDataModel.DomainType.ProcessLayout);

                // Resolves to a FactoryDataModels folder under the user's temp path;
                // CreateDirectory does nothing when it already exists.
                string fdmFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FactoryDataModels");
                System.IO.Directory.CreateDirectory(fdmFolder);

                var sfdmDocFilePath = Path.Combine(fdmFolder, testXmlFileName);
                // The path is fixed, so every run targets the same file in that folder.
                SerializableUtil.Save<FactoryDataModel.FactoryModel>(factModel, sfdmDocFilePath, SerializableUtil.XmlSettings.ReadableWithCDATA);
            }

            return;
        }
    }
    /// <summary>
    /// Updates the current layout from the XML data model file in the temp folder and zooms to extents.
    /// </summary>
    internal sealed class LoadFDMCommand : FactoryAddinCommand
    {
        public const string syncXmlFileName = "FactoryLayoutModel_ACAD.fdmlayout";
        private const string environmentFlagEnabled = "1";
        private const string environmentVariable = "FactoryEnableFDMWriteButton";
        public const string COMMAND_STRING = "FACT_LoadModel";

        /// <summary>
        /// AutoCreateFactoryDocument is passed to the base command, unlike WriteFDMCommand.
        /// </summary>
        public LoadFDMCommand()
            : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

		[CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        /// <summary>
        ///     Check that no xref is being edited in place and model space is active.
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanExecute()
        {
            var factoryAddin = Objects.FactoryAddin.RibbonViewModel;
            if (factoryAddin.NotInPlaceEditXRef && factoryAddin.InModelSpace)
                return true;
            else
                return false;
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            string environmentFlagValue = System.Environment.GetEnvironmentVariable(environmentVariable);
            if (environmentFlagValue != null && String.Compare(environmentFlagValue, environmentFlagEnabled) == 0)
            {
                // Same folder as WriteFDMCommand, so both commands meet at one file path.
                string fdmFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FactoryDataModels");
                System.IO.Directory.CreateDirectory(fdmFolder);

                // When no file exists at this path, the command ends without a message.
                string xmlFilePath = System.IO.Path.Combine(fdmFolder, syncXmlFileName);

                //load from the syncFilder if exist
                if (System.IO.File.Exists(xmlFilePath))
                {
                    //load data 
                    var db = factoryDoc.NativeDocument.Database;

                    var factoryLayoutModel = SerializableUtil.Load<FactoryDataModel.FactoryModel>(xmlFilePath);
                    // The layout is updated from the loaded model, and a zoom to extents is then
                    // queued with SendStringToExecute; the queued string runs after this command
                    // ends, and its trailing space acts as Enter.
                    FactoryHost.Host.FactoryDataModelHandler.UpdateFromDataModel(db, factoryLayoutModel);

                    // zoom to extents after synchronization
                    factoryDoc.NativeDocument.SendStringToExecute("._zoom _e ", true, false, false);

                }
            }

            return;
        }
    }
    /// <summary>
    /// Redefines the connection path from the selected operation to its next operation, either direct or through picked points.
    /// </summary>
    internal sealed class RedefinePathCommand : FactoryAddinCommand
    {
        /// <summary>
        /// Set in OnExecute and read by SelectConnectionMode and PickPathPoint, so those helpers
        /// must only run after OnExecute assigns them.
        /// </summary>
        private FactoryDocument m_factDoc;
        private Editor m_editor;
        /// <summary>
        /// Draws the transient preview of the connection line; its transients are cleared on every
        /// exit once a preview exists.
        /// </summary>
        private ConnectionLineManager m_connectionLineMgr;

        /// <summary>
        /// The connection from the selected operation to its next one, read from the database
        /// before the mode prompt.
        /// </summary>
        private OperationConnection m_connection;

        public const string COMMAND_STRING = "Fact_RedefinePath";

        public RedefinePathCommand()
        {
            CommandString = COMMAND_STRING;
        }

		/// <summary>
		/// Cannot run in the Block Editor and is not added to command history.
		/// </summary>
		[CommandMethod("FACT", COMMAND_STRING, CommandFlags.NoBlockEditor | CommandFlags.NoHistory)]
		public override void ACADEntryPoint()
        {
            Execute();
        }

        /// <summary>
        ///     Check that jobs are available, no xref is being edited in place and model space is active.
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanExecute()
        {
            var factoryAddin = Objects.FactoryAddin.RibbonViewModel;
            // Also requires jobs, unlike the other gates, which only check xref editing and model
            // space.
            if (factoryAddin.HasJobs && factoryAddin.NotInPlaceEditXRef && factoryAddin.InModelSpace)
                return true;
            else
                return false;
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            m_factDoc = factoryDoc;

            // A fresh manager is created per run, so no transients carry over between runs.
            m_connectionLineMgr = new ConnectionLineManager(m_factDoc);

            // Selected Operation Instances
            ICollection<BrowserNodeViewModel> selectedFactoryNodes = factoryDoc.GetBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Processes);
            
            // Get Current Editor
            var editor = factoryDoc.NativeDocument.Editor;
            m_editor = editor;

            // If no Operation Selected.
            if (selectedFactoryNodes.Count != 1)
            {
                // Exactly one selected Processes node is required; none or several selections give
                // the same error.
                editor.WriteMessage(Environment.NewLine + Properties.Resources.RedefinePath_No_Operation_Err);
                return;
            }

            // The as-cast yields null when the node is not an OperationInstance; instances without
            // a parent are rejected along with those.
            OperationInstance selectedOperationInst = selectedFactoryNodes.ElementAt(0).DataObject as OperationInstance;
            if (selectedOperationInst == null || selectedOperationInst.ParentOperationInstance == null)
            {
                editor.WriteMessage(Environment.NewLine + Properties.Resources.RedefinePath_No_Operation_Err);
                return;
            }

            // The operation needs a next connection whose end instance exists; otherwise there is
            // no path to redefine.
            if (selectedOperationInst.NextOperation != null && selectedOperationInst.NextOperation.EndOperationInstance != null)
            {
                // Reads NextOperation from the database Operation object and previews it as a
                // transient line.
                m_connection = selectedOperationInst.ObjectId.Use((Operation op) => op.NextOperation);
                m_connectionLineMgr.ConnectOperations(m_connection, 0.0);
            }
            else
            {
                // Operation Does not have a connection.
                editor.WriteMessage(Environment.NewLine + Properties.Resources.RedefinePath_End_Operation_Err);
                return;
            }

            // A null mode means the prompt was cancelled; the preview is cleared so it does not
            // stay on screen.
            var connectionMode = SelectConnectionMode();
            if (!connectionMode.HasValue)
            {
                m_connectionLineMgr.ClearTransients();
                return;
            }

            // Direct mode sends this empty list to the request; only Path mode fills it.
            IList<Point3d> pathPtCollection = new List<Point3d>();

            // Clear Transients -- Cleans existing polyline before creating new one.
            m_connectionLineMgr.ClearTransients();

            if (ConnectionMode.Path == connectionMode)
            {
                pathPtCollection = PickPathPoint(selectedOperationInst);
            }

            // The request applies the chosen mode and any picked points to the connection of the
            // selected operation.
            new RedefinePartPathRequest(selectedOperationInst, connectionMode.Value, pathPtCollection).Execute(factoryDoc);
        }

        private ConnectionMode? SelectConnectionMode()
        {

            // Global keyword names are paired with localized display names and the mnemonic
            // letters D and P.
            var promptOption = AcadPromptUtil.CreatePromptOptions<PromptKeywordOptions>(Properties.Resources.RedefinePath_SelectConnectionMode,
                 new string[] { "Direct", "Path" },
                 new string[] { Properties.Resources.RedefinePath_Keyword_Direct, Properties.Resources.RedefinePath_Keyword_Path},
                 new char[] { 'D', 'P' });

            // Empty input and free text are rejected, and Direct is set as the default keyword.
            promptOption.AllowNone = false;
            promptOption.AllowArbitraryInput = false;
            promptOption.Keywords.Default = "Direct";

            var promptResult = m_editor.GetKeywords(promptOption);

            // Any status other than OK, such as Cancel, returns null to the caller.
            if (promptResult.Status != PromptStatus.OK)
                return null;

            // StringResult holds the global name, so only the two keywords above can arrive; the
            // default branch throws for anything else.
            switch (promptResult.StringResult)
            {
                case "Direct":
                    return ConnectionMode.Direct;
                case "Path":
                    return ConnectionMode.Path;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Jigs and Prompts User to Select a Path
        /// </summary>
        /// <returns></returns>
        private IList<Point3d> PickPathPoint(OperationInstance operationInst)
        {
            // Loop and Add Path points.
            List<Point3d> pathPtCollection = new List<Point3d>();

            // The transaction is aborted at the end, so the explicit path polyline built here is
            // discarded and only the picked points are returned.
            using (var transaction = m_factDoc.NativeDatabase.TransactionManager.StartTransaction())
            {
                ObjectId<Polyline> explicitPath = ExplicitPathUtil.CreateExplicitPathLine(m_factDoc.NativeDatabase, operationInst.NextOperation);

                // Add a new path point for the connection line.
                m_connectionLineMgr.UpdateOperation(m_connection);

                while (true)
                {
                    // A new jig is made each round so that it sees the polyline with every vertex
                    // added so far.
                    var jigVertex = new PolylineInsertPointJig(explicitPath);
                    m_editor.Drag(jigVertex);

                    // A drag that yields no picked point ends the picking loop.
                    if (jigVertex.PickedPoint.HasValue)
                    {
                        var pathPoint = jigVertex.PickedPoint;

                        pathPtCollection.Add(jigVertex.PickedPoint.Value);

                        explicitPath.UseForWrite((pl) =>
                        {
                            // Each point goes in just before the last vertex, keeping the end
                            // point last: start, end becomes start, p1, end, and the next pick
                            // gives start, p1, p2, end.
                            pl.AddVertexAt((pl.NumberOfVertices - 1), new Point2d(pathPoint.Value.X, pathPoint.Value.Y), 0, 0, 0);
                        });

                        // Add a new path point for the connection line.
                        m_connectionLineMgr.UpdateOperation(m_connection);
                    }
                    else
                    {
                        break;
                    }
                }

                transaction.Abort();
            }

            // Points are returned in pick order, matching their order along the path.
            return pathPtCollection;
        }
    }

    /// <summary>
    /// Updates Display and Display Values in CAD for all asset instances within the current layout
    /// </summary>
    internal sealed class UpdateAllDisplayInCADCommand : AddinCommand
    {
        public const string COMMAND_STRING = "FACT_UpdateAllDisplayInCAD";

        public UpdateAllDisplayInCADCommand()
        {
            CommandString = COMMAND_STRING;
        }

		/// <summary>
		/// Session context means the document is not locked for the command, hence the explicit
		/// LockDocument below.
		/// </summary>
		[CommandMethod("FACT", COMMAND_STRING, CommandFlags.Session | CommandFlags.NoPaperSpace | CommandFlags.NoBlockEditor)]
		public override void ACADEntryPoint()
        {
            Execute();
        }
        
        /// <summary>
        ///     Check that no xref is being edited in place and model space is active.
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanExecute()
        {
            var factoryAddin = Objects.FactoryAddin.RibbonViewModel;
            if (factoryAddin.NotInPlaceEditXRef && factoryAddin.InModelSpace)
                return true;
            else
                return false;
        }

        protected override void OnExecute(AcadApp.Document mdiActiveDocument)
        {
            if (null == mdiActiveDocument)
                return;

            using(var lockDoc = mdiActiveDocument.LockDocument("UpdateAllDisplayInCADCommand"))
            {
                // Uses the overload without a domain type, unlike the write command, which asks
                // for ProcessLayout.
                var factoryModel = FactoryHost.Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(mdiActiveDocument.Database);
                // The cast throws if the host handler is not the AutoCAD data model utility.
                var autoCADfactoryModelUtil = ((AutoCADFactoryDataModelUtility)FactoryHost.Host.FactoryDataModelHandler);
                // When the layout domain is not a FactoryLayoutModel or has no asset list, nothing
                // is updated.
                var layoutModel = factoryModel.LayoutDomain as FactoryDataModel.FactoryLayoutModel;
                if (layoutModel != null && layoutModel.AssetInstanceList != null)
                {
                    foreach (FactoryDataModel.FactoryAssetInstanceModel assetInstance in layoutModel.AssetInstanceList)
                    {
                        // Refreshes the CAD property display of each asset instance's native
                        // object in turn.
                        autoCADfactoryModelUtil.UpdatePropertyDisplayInCAD(assetInstance.NativeObject);
                    }
                }
            }              
        }
    }
    /// <summary>
    /// Makes the current file and its references editable, then updates the document from its managed data model.
    /// </summary>
    internal sealed class UpdateFromInventorCommand : FactoryAddinCommand
    {
        public const string COMMAND_STRING = "FACT_UpdateFromInventor";

        public UpdateFromInventorCommand()
            : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

		[CommandMethod("FACT", COMMAND_STRING, CommandFlags.Session | CommandFlags.NoPaperSpace | CommandFlags.NoBlockEditor)]
		public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override bool OnCanExecute()
        {
            var factoryAddin = Objects.FactoryAddin.RibbonViewModel;
            // Same gate as the other layout commands: no in-place xref editing and model space
            // active.
            return factoryAddin.NotInPlaceEditXRef && factoryAddin.InModelSpace;
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            // The document name is the key used for both the file management and the data
            // management calls.
            string fileName = factoryDoc.NativeDocument.Name;

            FactoryFileManagementSystem.PreWorkflowAction(new FileManageActionExecuteSettings() { Interactable = true, DelayExecute = false });

            FactoryFileFilterSetting factoryFileFilterSetting = new FactoryFileFilterSetting();
            // Asset instance files are left out of the set made editable.
            factoryFileFilterSetting.IncludeAssetInstanceFile = false;
            // When the file and its references cannot be made editable, the command stops before
            // any data is updated.
            if (!FactoryFileManagementSystem.MakeFileWithRefsEditable(fileName, factoryFileFilterSetting, true, false))
            {
                return;
            }
            if (DataManagementSystem.CanManageData(fileName))
            {
                // Session context requires this explicit lock before the database is changed.
                using (var lockDoc = factoryDoc.NativeDocument.LockDocument(InternalName))
                {
                    DataManagementSystem.UpdateDocumentFromDataModel(fileName, factoryDoc.NativeDatabase, true);
                }

                // The recent layout list is reloaded only after a managed update has run.
                RecentLayoutList.Instance.Load();
            }
        }
    }

    /// <summary>
    /// Command to dump all the data in the current factory document to an XML file. 
    /// </summary>
    internal sealed class DumpDataCommand : FactoryAddinCommand
    {
        public const string COMMAND_STRING = "FACT_DATADUMP";

        public DumpDataCommand()
            : base(AddinCommandFlags.HideOptimizationIndicators)
        {
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Registered without a group or flags, unlike the other commands here.
        /// </summary>
        [CommandMethod(COMMAND_STRING)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            // Passes callbacks that never cancel and always choose a fixed temp file, so the dump
            // needs no user input.
            new ExportDataRequest(BlankOrNonUniqueIdsPrompt, GetExportFileName).Execute(factoryDoc.Database);
        }

        private bool BlankOrNonUniqueIdsPrompt()
        {
            // Returning true means the export goes on; this prompt never stops the dump.
            return true;
        }

        private string GetExportFileName(Database db)
        {
            // Always the file adskfactoryout.xml in the temp folder, whatever database is passed.
            return Path.Combine(Path.GetTempPath(), "adskfactoryout.xml");
        }
    }

    /// <summary>
    /// Command to export all the data in the current factory document to an XML file. 
    /// </summary>
    internal sealed class ExportDataCommand : FactoryAddinCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_ExportData";

        public ExportDataCommand()
            : base(AddinCommandFlags.HideOptimizationIndicators)
        {
            CommandString = COMMAND_STRING;
        }
        
        [CommandMethod("FACT", COMMAND_STRING, CommandFlags.NoBlockEditor | CommandFlags.NoPaperSpace)]
		public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override bool OnCanExecute()
        {
            var factoryAddin = FactoryAddin.RibbonViewModel;

            // Also requires factory objects in the document before export is offered.
            if (factoryAddin.HasFactoryObjects && factoryAddin.NotInPlaceEditXRef && factoryAddin.InModelSpace)
                return true;
            else
                return false;
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            // Same request as the dump, but with interactive callbacks for the file name and for
            // blank or duplicate ids.
            new ExportDataRequest(BlankOrNonUniqueIdsPrompt, GetExportFileName).Execute(factoryDoc.Database);
        }

        /// <summary>
        /// Get File Name to save the XML to. 
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        private string GetExportFileName(Database db)
        {
            
            AcadApp.Document doc = Application.DocumentManager.GetDocument(db);
            
            // Get file path from user
            var filedia = (short)Application.GetSystemVariable("FILEDIA");
            // FILEDIA set to 1 shows a Windows save dialog; any other value prompts on the command
            // line instead.
            if (filedia == 1)
            {
                using (var saveFileDlg = new SaveFileDialog())
                {
                    saveFileDlg.Title = Properties.Resources.Export_FileDialog_Caption;
                    saveFileDlg.Filter = Properties.Resources.Export_FileFilter;
                    saveFileDlg.FilterIndex = 1;
                    // The suggested name is the drawing name without extension, and DefaultExt
                    // adds xml.
                    saveFileDlg.FileName = Path.GetFileNameWithoutExtension(doc.Name);
                    saveFileDlg.DefaultExt = "xml";

                    // The wrapper parents the dialog to the AutoCAD main window.
                    var result = saveFileDlg.ShowDialog(new WindowWrapper(Application.MainWindow.Handle));
                    // Any result other than OK falls through to return null.
                    if (result == DialogResult.OK)
                    {
                        return saveFileDlg.FileName;
                    }
                }
            }
            else
            {
                string fileName = db.Filename;
                var options = new PromptSaveFileOptions("\n" + Properties.Resources.Export_FileName_Prompt);
                options.PreferCommandLine = true;
                options.DialogCaption = Properties.Resources.Export_FileDialog_Caption;
                options.Filter = Properties.Resources.Export_FileFilter;
                // Suggests the drawing name with an xml extension, for example Plant.dwg becomes
                // Plant.xml.
                options.InitialFileName = Path.ChangeExtension(Path.GetFileName(doc.Name), ".xml");
                // The initial directory is set only for a saved drawing, taken from db.Filename.
                if(  doc.IsSaved())
                {
                    options.InitialDirectory = Path.GetDirectoryName(fileName);
                }
                
                Editor ed = doc.Editor;
                PromptFileNameResult res = ed.GetFileNameForSave(options);
                // Re-prompts until a usable name is entered or the prompt stops returning OK; a
                // blank entry simply prompts again.
                while (res.Status == PromptStatus.OK)
                {
                    string filename = res.StringResult.Trim();
                    if (!String.IsNullOrEmpty(filename))
                    {
                        string directoryName = Path.GetDirectoryName(filename);
                        // A name with no directory part is accepted without a check; only a named
                        // directory that does not exist is reported.
                        if (!String.IsNullOrEmpty(directoryName)
                            && !Directory.Exists(directoryName))
                        {
                            string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Export_FilePathInvalid, directoryName);
                            ed.WriteLineMessage(message);
                            ed.WriteLineMessage(Properties.Resources.Export_VerifyFilePath);
                        }
                        else
                        {
                            return filename;
                        }
                    }
                    res = ed.GetFileNameForSave(options);
                }
            }

            // Null means the user cancelled the dialog or prompt.
            return null;
        }

        /// <summary>
        /// Read user input to determine what to do when Blanks or Non-Unique Ids are found 
        /// </summary>
        /// <returns></returns>
        private bool BlankOrNonUniqueIdsPrompt()
        {
            // Order matters: index 0 is Export_FixIds and index 1 is CancelCurrentAction.
            var buttonNames = new[] 
                      {
                        Properties.Resources.Export_FixIds,
                        Properties.Resources.CancelCurrentAction
                      };

            // The final argument 1 refers to the Cancel button by its index.
            var result = ErrorReporter.ReportError(Properties.Resources.Export_Error_Caption,
                Properties.Resources.Export_BlankOrNonUniqueIds,
                null,
                buttonNames,
                1);  //Cancel

            // Result 1, the Cancel button, returns false to stop the export; any other result
            // returns true so it goes on.
            if (result == 1)
            {
                return false;
            }
            return true;
        }
    }
}
