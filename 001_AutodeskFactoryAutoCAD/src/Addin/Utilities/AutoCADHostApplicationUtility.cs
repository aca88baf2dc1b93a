/*
 * Implements the host-application interface for AutoCAD by turning generic requests into calls on
 * the AutoCAD document manager, databases, editor and COM interop objects. Document entities
 * passed across the interface are AutoCAD Database objects and asset instance keys are ObjectIds,
 * so callers must hand back values of those types. Each layout file is paired with a drawing of
 * the same name and a .dwg extension. InvokeCommand routes menu commands to CreateLayoutFile and
 * OpenLayoutFile, which create or reuse that drawing, open or activate it, and record the layout
 * path in the recent-layout list. Vault commands only run when AutoCADModuleMgr reports the Vault
 * add-in module as loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.Common.Dwg.Extensions;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Data.Interfaces;
using Autodesk.Factory.Core.Data.Constants;
using Autodesk.Factory.Core.Data.Constants.MarkerInterface;
using Autodesk.Factory.Core.FDMUtils;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FileManagementSystem.Common;
using Autodesk.Factory.FileManagementSystem.Vault;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Models.RealDWG.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.AutoCAD.Editor;

namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    using Interop = Autodesk.AutoCAD.Interop;
    public class AutoCADHostApplicationUtility : IHostApplicationUtility, IMarkerInterfaceACADApplicationStringValueConverter, IStringValueConverter
    {
        #region constants

        const string VAULT_CHECKIN_COMMAND = "VLTCHECKIN";
        const string VAULT_LOGIN_COMMAND = "VLTLOGIN";
        const string DEFAULT_ACAD_TEMPLATE_FILE_NAME = "acad.dwt";
        /// <summary>
        /// AUNITS value meaning radians; ValueAsString compares the database's angle units to it to
        /// choose the angle conversion factor.
        /// </summary>
        const int AUNITS_RADIANS = 3;

        #endregion

        #region Implementation of IHostApplicationUtility

        /// <summary>
        /// Looks for an already loaded database with the given path: first the active document's
        /// own database, then each database in its host xref graph. The path match ignores case,
        /// and the method returns null when no document is active or nothing matches; it never
        /// opens a file itself.
        /// </summary>
        public object FindExistingDocumentEntity(string filePath)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null)
                return null;

            if (string.Compare(acDoc.Database.Filename, filePath, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return acDoc.Database;
            }
            else
            {
                // Xref nodes whose database is not loaded have a null Database and are skipped by
                // the check inside the loop.
                Autodesk.AutoCAD.DatabaseServices.XrefGraph graph = acDoc.Database.GetHostDwgXrefGraph(false);
                for (int i = 0; i < graph.NumNodes; i++)
                {
                    Database xrefDatabase = graph.GetXrefNode(i).Database;
                    if (xrefDatabase != null && string.Compare(xrefDatabase.Filename, filePath, StringComparison.InvariantCultureIgnoreCase) == 0)
                        return xrefDatabase;
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the file through the document manager and returns its Database rather than the
        /// Document, matching the other document-entity members.
        /// </summary>
        public object OpenDocumentEntity(string filePath)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(filePath);
            return acDoc.Database;
        }

        /// <summary>
        /// Finds the open document whose database is the same object as the one given, compared by
        /// reference, and closes it without saving. Returns false when no open document owns that
        /// database.
        /// </summary>
        public bool CloseDocumentEntity(object documentEntity)
        {
            Database db = documentEntity as Database;

            System.Collections.IEnumerator tmp = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetEnumerator();
            while (tmp.MoveNext())
            {
                Autodesk.AutoCAD.ApplicationServices.Document acDoc = tmp.Current as Document;
                if (acDoc.Database != db)
                    continue;

                acDoc.CloseAndDiscard();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs one host command. Only the two Vault cases can return true: login returns the
        /// connection state after the command has run, and check-in returns true once it is issued.
        /// Every layout case and every unmet precondition ends in false, so false does not mean
        /// that a layout action failed.
        /// </summary>
        public bool InvokeCommand(HostApplicationCommand command)
        {
            switch (command)
            {
                case HostApplicationCommand.VAULT_LOGIN:
                    {
                        if (InnerCanVaultCommandBeExecuted())
                        {
                            // Editor.Command runs synchronously, so the connection check on the
                            // next line is made after the login command has finished.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Command(new object[] { VAULT_LOGIN_COMMAND });
                            return DataManageAssetDataSource.IsDMSystemConnected;
                        }
                    }
                    break;
                case HostApplicationCommand.VAULT_SAVECHANGES:
                    {
                        // Check-in also needs an active Vault session; unlike the open-from-Vault
                        // case below, no login is attempted here.
                        if (InnerCanVaultCommandBeExecuted() && VaultManagementSystem.Instance.IsActive())
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Command(new object[] { VAULT_CHECKIN_COMMAND });
                            return true;
                        }
                    }
                    break;
                case HostApplicationCommand.ADD_NEW_LAYOUT_FILE:
                    // An empty template path makes CreateLayoutFile fall back to the default
                    // AutoCAD template.
                    CreateLayoutFile(string.Empty);
                    break;
                case HostApplicationCommand.ADD_NEW_LAYOUT_FILE_FROM_TEMPLATE:
                    {
                        // The dialog filters on the dwt extension, and the chosen template is
                        // passed on to CreateLayoutFile.
                        OpenFileDialog dialog = new OpenFileDialog(Resources.CreateLayoutFromTemplate_DialogTitle, null, "dwt",
                            "CreateFactoryLayout", OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles);
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            CreateLayoutFile(dialog.Filename);
                        }
                    }
                    break;
                case HostApplicationCommand.ADD_EXISTING_LAYOUT_FILE:
                    {
                        // The dialog filters on the LayoutData extension; OpenLayoutFile then
                        // switches to the .dwg of the same name.
                        OpenFileDialog dialog = new OpenFileDialog(Resources.OpenLayout_DialogTitle, null, "LayoutData",
                            "OpenFactoryLayout", OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles);
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            OpenLayoutFile(dialog.Filename, false);
                        }
                    }
                    break;
                case HostApplicationCommand.OPEN_FACTORY_LAYOUT_FROM_VAULT:
                    {
                        // Uses the public check, which does not require an active document or
                        // editor, unlike the check used by the other Vault commands.
                        if (!this.CanVaultCommandBeExecuted())
                            return false;

                        if (!VaultManagementSystem.Instance.IsActive())
                        {
                            if (!VaultManagementSystem.LoginVault())
                                return false;
                        }

                        // Registers the help action on the Vault selection dialog's help provider
                        // before the dialog is shown.
                        VaultDialogUtils.FactoryVaultSelectDialogHelpProvider.Instance.ShowHelpAction = () =>
                        {
                            FactoryHelp.ShowHelp(@"FACT_LB_SELECTOPTION");
                        };

                        String filePath = VaultDialogUtils.GetFileFromVaultByDialog(Resources.OpenLayout_DialogTitle,
                            Resources.OpenLayoutFromVault_SelectFileFilter, true, false, null, null);

                        if (string.IsNullOrEmpty(filePath))
                            return false;

                        // When the returned path does not exist on disk, nothing is opened and
                        // false is returned.
                        if (!File.Exists(filePath))
                            return false;

                        OpenLayoutFile(filePath, false);
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Opens the drawing paired with a layout file; for example, Line1.LayoutData maps to
        /// Line1.dwg in the same folder. The drawing is first updated to latest through the file
        /// management system. If it still does not exist, it is created from the default template.
        /// If it is already open, its window is activated and, when bUpdateIfOpen is set, refreshed
        /// from the data model. Otherwise it is opened and zoomed to extents. Returns the Document,
        /// or null when creation produced no file.
        /// </summary>
        public object OpenLayoutFile(string layoutFilePath, bool bUpdateIfOpen)
        {
            // A null, empty or nonexistent path all raise ArgumentNullException naming the
            // parameter.
            if (string.IsNullOrEmpty(layoutFilePath) || !File.Exists(layoutFilePath))
                throw new System.ArgumentNullException("layoutFilePath");

            string dataFileName = Path.ChangeExtension(layoutFilePath, "dwg");

            // Update to latest of the layout file.
            FactoryFileManagementSystem.UpdateFileToLatest(dataFileName, true, true);

            Autodesk.AutoCAD.ApplicationServices.Document acOpenedDoc = null;
            if (!File.Exists(dataFileName))
            {
                // A null template makes CreateLayoutFile use the default template. The file is
                // only saved, not opened, so acOpenedDoc stays null and the block below opens it.
                CreateLayoutFile(dataFileName, null, false);
                if (!File.Exists(dataFileName))
                    return null;
            }
            else
            {
                // Matches open documents by full name against the .dwg path, ignoring case.
                foreach (Autodesk.AutoCAD.Windows.DocumentWindow docWin in Autodesk.AutoCAD.ApplicationServices.Application.DocumentWindowCollection)
                {
                    Autodesk.AutoCAD.ApplicationServices.Document adoc = docWin.Document as Autodesk.AutoCAD.ApplicationServices.Document;
                    if (adoc != null && adoc.Name.Equals(dataFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        acOpenedDoc = adoc;
                        docWin.Activate();
                        if (bUpdateIfOpen)
                        {
                            if (DataManagementSystem.CanManageData(dataFileName))
                            {
                                // The update writes data-model values into the drawing, so the
                                // document stays locked throughout, and the view is regenerated
                                // only when the update returns true.
                                using (acOpenedDoc.LockDocument("UpdateDocument"))
                                {
                                    if (DataManagementSystem.UpdateDocumentFromDataModel(dataFileName, acOpenedDoc.Database, true))
                                        acOpenedDoc.Editor.Regen();
                                }
                            }
                        }
                    }
                }
            }

            if (acOpenedDoc == null)
            {
                // The false argument opens the drawing read-write. It is made the active document
                // before the COM ZoomExtents call, which acts on the active document.
                acOpenedDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(dataFileName, false);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = acOpenedDoc;
                (Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as Interop.AcadApplication).ZoomExtents();
            }

            if (acOpenedDoc != null)
            {
                // The layout path, not the .dwg path, is what goes into the recent list.
                RecentLayoutList.Instance.InsertLayout(layoutFilePath);
            }

            return acOpenedDoc;
        }

        /// <summary>
        /// Creates a new layout from the menu. It asks for a layout file name, suggesting one from
        /// Vault's automatic naming, and activates the matching drawing if it is already open.
        /// Otherwise it creates the .dwg from the template, deletes any file at the chosen layout
        /// path, then opens, zooms and saves the new drawing and adds the layout path to the recent
        /// list.
        /// </summary>
        private void CreateLayoutFile(string templateFilePath)
        {
            string defaultFileName = VaultManagementSystem.GenerateAutoFileName();

            string layoutFilePath = FDMSyncUtils.PromptForLayoutFileName(string.Empty, defaultFileName);
            if (string.IsNullOrEmpty(layoutFilePath))
                return;

            string dataFileName = Path.ChangeExtension(layoutFilePath, "dwg");

            // The open-document check uses the .dwg path, since that is the file AutoCAD has open.
            Autodesk.AutoCAD.ApplicationServices.Document acOpenedDoc = LayoutUtils.GetOpenedDocument(dataFileName);
            if (acOpenedDoc != null)
            {
                (acOpenedDoc.GetAcadDocument() as Interop.AcadDocument).Activate();
                return;
            }

            CreateLayoutFile(dataFileName, templateFilePath, true);

            // A file at the chosen layout path is deleted. If deletion fails, the message is only
            // printed to debug output and the drawing is still opened.
            if (File.Exists(layoutFilePath))
            {
                try
                {
                    File.Delete(layoutFilePath);
                }
                catch (System.Exception ex)
                {
                    Debug.Print(ex.Message);
                }
            }

            if (File.Exists(dataFileName))
            {
                // Switch to the new created dwg file.
                Document layoutDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(dataFileName,
                    false);
                // Once the zoom has been applied, the drawing is saved back under the same path
                // before the layout is recorded in the recent list.
                if (layoutDoc != null)
                {
                    (Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as Interop.AcadApplication).ZoomExtents();
                    (layoutDoc.GetAcadDocument() as Interop.AcadDocument).SaveAs(dataFileName);
                    RecentLayoutList.Instance.InsertLayout(layoutFilePath);
                }
            }
        }

        /// <summary>
        /// True only for a path that is not null, empty or whitespace and names an existing file.
        /// </summary>
        private bool IsVaildFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            if (string.IsNullOrWhiteSpace(filePath))
                return false;

            if (!File.Exists(filePath))
                return false;

            return true;
        }

        /// <summary>
        /// Picks the template in order: the QNEW template preference if that file exists, then
        /// acad.dwt in the configured template folder, otherwise an empty string, which
        /// CreateLayoutFile treats as no template.
        /// </summary>
        private string GetDefaultTemplateFilePath()
        {
            string templateFilePath = (Autodesk.AutoCAD.ApplicationServices.Application.Preferences as Interop.AcadPreferences).Files.QNewTemplateFile;
            if (IsVaildFile(templateFilePath))
                return templateFilePath;

            templateFilePath = Path.Combine((Autodesk.AutoCAD.ApplicationServices.Application.Preferences as Interop.AcadPreferences).Files.TemplateDwgPath, DEFAULT_ACAD_TEMPLATE_FILE_NAME);
            if (IsVaildFile(templateFilePath))
                return templateFilePath;

            return string.Empty;
        }

        /// <summary>
        /// Writes a new drawing to filePath without opening it in the editor, and returns null in
        /// every case. With a usable template, the drawing is read from that template; without one,
        /// the Database constructor builds default drawing content because its first argument is
        /// true. In both cases a models container is ensured, the asset-chain flag is cleared,
        /// XCLIPFRAME is set to 0, and the file is saved in the current DWG format.
        /// </summary>
        public object CreateLayoutFile(string filePath, string templateFilePath, bool bNewLayout)
        {
            if (!IsVaildFile(templateFilePath))
            {
                templateFilePath = GetDefaultTemplateFilePath();
            }
            bool hasTemplate = IsVaildFile(templateFilePath);

            Autodesk.AutoCAD.ApplicationServices.Document dummyAcadDoc = null;
            // Locking needs an active document, so when none is open a temporary document is added
            // for the lock and discarded without saving at the end.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
            {
                dummyAcadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add(null);
            }

            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Database db = new Autodesk.AutoCAD.DatabaseServices.Database(!hasTemplate, false))
                {
                    if (hasTemplate)
                    {
                        // The template is opened for reading only, shared with other sessions.
                        db.ReadDwgFile(templateFilePath, FileOpenMode.OpenForReadAndAllShare, true, null);
                    }

                    // create models container
                    if (!FactoryDWGModel.HasModelsContainer(db))
                    {
                        ModelsContainer.Create(db);
                    }

                    db.SetHasAssetChain(false);

                    // XCLIPFRAME 0 keeps xref clipping boundaries hidden in the new drawing.
                    db.XclipFrame = 0;
                    db.SaveAs(filePath, DwgVersion.Current);
                }
            }

            if (dummyAcadDoc != null)
            {
                dummyAcadDoc.CloseAndDiscard();
            }

            return null;
        }

        /// <summary>
        /// A database counts as a factory layout only if it stores operation preferences; any
        /// argument that is not a Database gives false.
        /// </summary>
        public bool IsFactoryLayoutFile(object documentEntity)
        {
            Database db = documentEntity as Database;

            if (db == null)
                return false;

            return FactoryPreferences.HasPreferences<OperationPreferences>(db);
        }

        /// <summary>
        /// Stricter form of CanVaultCommandBeExecuted that also requires an active document with an
        /// editor, because the Vault commands are sent through that editor.
        /// </summary>
        private static bool InnerCanVaultCommandBeExecuted()
        {
            if (!AutoCADModuleMgr.IsVaultArxLoaded)
                return false;

            if (!Autodesk.Factory.FileManagementSystem.Vault.VaultManagementSystem.Instance.IsAvailable())
                return false;
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
                return false;
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor == null)
                return false;

            return true;
        }

        /// <summary>
        /// Resolves a sub-layout, given as the ObjectId of a block reference in the parent
        /// database, to the file name of the xref database behind its block definition. Returns an
        /// empty string when the parent is not a Database, the id is not a block reference, or the
        /// block definition has no xref database.
        /// </summary>
        public string GetSubLayoutLocalFilePath(object parentDocumentEntity, object subLayoutNativeObject)
        {
            Database db = parentDocumentEntity as Database;
            if (db == null)
                return string.Empty;

            ObjectId subLayoutId = (ObjectId)subLayoutNativeObject;
            if (subLayoutId.ObjectClass != Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference)))
                return string.Empty;

            string sublayoutLocalFilePath = string.Empty;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockReference brSubLayout = tr.GetObject(subLayoutId, OpenMode.ForRead) as BlockReference;
                sublayoutLocalFilePath = (tr.GetObject(brSubLayout.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord).GetXrefDatabase(false)?.Filename ?? string.Empty;
                tr.Commit();
            }

            return sublayoutLocalFilePath;
        }

        public IntPtr MainWindowHandle => Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;

        public object ActiveDocumentEntity
        {
            get
            {
                Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (acDoc == null)
                    return null;

                return acDoc.Database;
            }
        }

        public bool DisplayInCADSupported => true;

        public bool AnalyticsEnabled => Autodesk.AutoCAD.Editor.Cip.IsOperational;

        public string ProductName => "AutoCAD";

        public void UpdateView()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null)
                return;

            acDoc.Editor.UpdateScreen();
        }

        /// <summary>
        /// Highlight casts this same value back to ObjectId, so native objects handed in here must
        /// be ObjectIds.
        /// </summary>
        public object GetAssetInstanceKey(object nativeObject)
        {
            // return ObjectId as the key of asset instance.
            return nativeObject;
        }

        public void Select(object instanceKey)
        {
        }

        public void Select(IEnumerable<object> entities)
        {
        }

        public void ClearSelections()
        {
        }

        /// <summary>
        /// Highlights by making the block reference the editor's implied (pickfirst) selection,
        /// which replaces whatever was selected; invalid ids and objects other than block
        /// references are ignored.
        /// </summary>
        public void Highlight(object instanceKey)
        {
            ObjectId blkId = (ObjectId)instanceKey;
            if (!blkId.IsValid || blkId.ObjectClass != Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference)))
                return;

            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(new []{blkId});
        }

        /// <summary>
        /// Because highlighting uses the implied selection, removing one highlight clears the whole
        /// selection, whatever key is passed.
        /// </summary>
        public void RemoveHighlight(object instanceKey)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(new ObjectId[0]);
        }

        public void ClearHighlights()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(new ObjectId[0]);
        }

        public void MeasurePropertyDistance(ICommandCallbacks ICmdCallback)
        {
            MeasureUtilities.PropertyMeasureDistance(ICmdCallback);
        }

        public void CancelMeasureProperty()
        {
            MeasureUtilities.CancelMeasure();
        }

        /// <summary>
        /// Converts a numeric string between data-model and drawing units using the drawing's
        /// length factor, short unit name and angle factor. The database comes from the native
        /// object, or from the active document when the object is null. A missing database, or a
        /// value that does not parse as a double, returns the input string unchanged.
        /// </summary>
        public string ValueAsString(object nativeObject, string stringValue, string unitsType, bool dataModelToDocument,
            bool includeUnits)
        {
            Database db = null;
            if (nativeObject == null)
            {
                db = ActiveDocumentEntity as Database;
            }
            else
            {
                db = DatabaseUtilities.GetDatabase(nativeObject);
            }

            if (db == null)
                return stringValue;

            Double dVal = .0;
            // Double.TryParse uses the current culture, so under a comma-decimal culture "1,5"
            // parses as 1.5.
            if (!Double.TryParse(stringValue, out dVal))
                return stringValue;

            DocUnitInfo unitInfo = new DocUnitInfo();
            unitInfo.DocLengthUnitFactor = DatabaseUtilities.GetUnitsConversionFactor(db);
            unitInfo.DocLengthUnitString = DBUnitUtils.GetInsUnitShort(db);
            // The factor is 1.0 when AUNITS is radians and π/180 (about 0.01745) for every other
            // AUNITS value.
            unitInfo.DocAngleUnitFactor = (db.Aunits != AUNITS_RADIANS) ? (Math.PI/180.0) : 1.0;
            unitInfo.DocAngleUnitString = string.Empty;

            return FDMUtils.GetValueStringByUnitType(stringValue, unitsType, dataModelToDocument, includeUnits, unitInfo);
        }

        public bool IsActiveDocumentModifiable()
        {
            return true;
        }

        /// <summary>
        /// Returns the active document's DocumentLock; the caller must dispose it to release the
        /// lock.
        /// </summary>
        public IDisposable LockActiveDocument(string reason)
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument(reason);
        }

        /// <summary>
        /// The transaction is started on the database that owns the native object, which need not
        /// be the active one; the reason argument is not passed on.
        /// </summary>
        ITransactionWrapper IHostApplicationUtility.StartTransaction(object nativeObject, string reason)
        {
            return new ACADTransaction(DatabaseUtilities.GetDatabase(nativeObject).TransactionManager.StartTransaction());
        }

        /// <summary>
        /// Refreshes the resource properties palette for the active document only when its palette
        /// set has been created.
        /// </summary>
        public void RefreshPropertyPalette()
        {
            Addin.Objects.FactoryPaletteSet resourcePalettes = PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.ResourceProperties);
            if (resourcePalettes.PaletteSet != null)
            {
                resourcePalettes.Refresh(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
            }
        }

        public void AssetPropertyDoHelp()
        {
            FactoryHelp.ShowHelp(@"FACT_ASSETTAG");
        }

        public void PalettesBrowserDoHelp()
        {
            FactoryHelp.ShowHelp(@"FACT_AssetBrowser");
        }

        public void ShowModalWindow(System.Windows.Window dialog)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(dialog);
        }

        /// <summary>
        /// Returns a wrapping text block showing a fixed resource message in place of an editor;
        /// the asset list is not read.
        /// </summary>
        public UIElement CustomAssetEditor(IList<FactoryAssetInstanceModel> assets)
        {
            return new TextBlock
            {
                Text = Resources.ILogicEditingMessage,
                TextWrapping = TextWrapping.Wrap,
                FontWeight = FontWeights.Normal,
                Margin = new Thickness(0, 0, 0, 8)
            };
        }
        
        public bool CanModifyFactoryDataModel => true;

        public bool SupportSubLayout => true;

        /// <summary>
        /// Needs only the Vault add-in loaded and Vault available, without checking for an active
        /// document or editor.
        /// </summary>
        public bool CanVaultCommandBeExecuted()
        {
            if (!AutoCADModuleMgr.IsVaultArxLoaded)
                return false;

            if (!Autodesk.Factory.FileManagementSystem.Vault.VaultManagementSystem.Instance.IsAvailable())
                return false;

            return true;
        }
        #endregion
    }
}
