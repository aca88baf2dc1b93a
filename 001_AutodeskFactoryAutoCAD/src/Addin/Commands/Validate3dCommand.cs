/*
 * Loads the 3D model file associated with the current asset-builder context into the drawing and
 * fits it to the selected block as the FACT_Validate3D command, while a modal progress dialog runs
 * on a separate STA thread. It is enabled only when a model path is associated and the context is
 * not tied to an NWS model. OnExecute rejects an already imported or missing file, then runs
 * StartShowProgressDialog, PreImport, ImportFile and PostImport in order, checking for
 * cancellation between steps. Both threads share m_dialogReadyEvent, m_progressDialog and the
 * token source; each failure inside the try clears Import3DModelID.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Addin.Views;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.Wpf.Dialogs;
using Autodesk.Factory.Core.Main;

using DB = Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using AutoCAD = Autodesk.AutoCAD;

    internal sealed class Validate3dCommand : FactoryAddinCommand, IUICommand
    {
        #region Private Members
        /// <summary>
        /// Index that GetWindowLong and SetWindowLong use to read and write the window's style
        /// bits.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x80000; //the window has a window menu on its title bar. The WS_CAPTION style must also be specified.

        /// <summary>
        /// Created unsignalled for each run and set once the dialog has been activated or has
        /// failed to show; CloseProgressDialog and InvokeToProgressDialog wait on it, and while it
        /// is still null because no run has started, CloseProgressDialog returns at once.
        /// </summary>
        private ManualResetEventSlim m_dialogReadyEvent;
        /// <summary>
        /// Written on the dialog thread and read on the command thread; null before the dialog is
        /// built, after a failed show and after CloseProgressDialog.
        /// </summary>
        private Window m_progressDialog;
        private Validate3dViewModel m_importProgressVM;

        /// <summary>
        /// Replaced for each run and also given to the progress view model; CancelToken reads it,
        /// so it must exist before any cancellation check.
        /// </summary>
        private CancellationTokenSource m_cancellationTokenSource;

        /// <summary>
        /// Associated model path captured by OnExecute; the dialog thread shows its file name and
        /// ImportFile translates it.
        /// </summary>
        private string m_strSourceFile = string.Empty;
        private string m_translatedDWGFile = string.Empty;
        /// <summary>
        /// Block reference created by ImportFile; PostImport transforms it only when the id is
        /// valid.
        /// </summary>
        private DB.ObjectId m_3dModelBlkrefId = DB.ObjectId.Null;
        #endregion

        #region Constructor
        public Validate3dCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            this.CommandString = COMMAND_STRING;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public const string COMMAND_STRING = "FACT_Validate3D";

        [AutoCAD.Runtime.CommandMethod("FACT", COMMAND_STRING, AutoCAD.Runtime.CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            // When IsExecuteCommandsInsideAB returns false the command does nothing.
            if (AddinCommand.IsExecuteCommandsInsideAB())
            {
                base.Execute();
            }
        }

        /// <summary>
        /// False when there is no active document, no factory document or no asset-builder context;
        /// otherwise the context decides.
        /// </summary>
        internal bool HasAssociated3dNWSModel
        {
            get
            {
                AutoCAD.ApplicationServices.Document acDoc = AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (acDoc == null)
                    return false;

                FactoryDocument activeDoc = FactoryDocument.Find(acDoc);

                return activeDoc != null && activeDoc.AssetBuilderContext != null ? activeDoc.AssetBuilderContext.IsAssociatedWithNWSModel() : false;
            }
        }

        /// <summary>
        /// True only when the context has a non-empty Associated3DModelPath; whether the file
        /// exists is checked later in OnExecute.
        /// </summary>
        internal bool HasAssociated3dModel
        {
            get
            {
                AutoCAD.ApplicationServices.Document acDoc = AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (acDoc == null)
                    return false;

                FactoryDocument activeDoc = FactoryDocument.Find(acDoc);

                if (activeDoc != null && activeDoc.AssetBuilderContext != null)
                {
                    if (!string.IsNullOrEmpty(activeDoc.AssetBuilderContext.Associated3DModelPath))
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        protected override bool OnCanExecute()
        {
            // Example: a context with a model path that is not NWS-associated enables the command;
            // an NWS association or an empty path disables it.
            return this.HasAssociated3dModel && !this.HasAssociated3dNWSModel;
        }
        #endregion

        #region Public members
        /// <summary>
        /// Assigned at the start of OnExecute; NativeDocument reads through it, so it must be set
        /// before that property is used.
        /// </summary>
        public FactoryDocument FactDocument { get; set; }

        public AutoCAD.ApplicationServices.Document NativeDocument
        {
            get { return this.FactDocument.NativeDocument; }
        }

        public CancellationToken CancelToken
        {
            // Valid only after StartShowProgressDialog has created the token source.
            get { return this.m_cancellationTokenSource.Token; }
        }
        #endregion

        /// <summary>
        /// Begin to Associate to attached 3D Model
        /// </summary>
        /// <param name="doc"></param>
        protected override void OnExecute(FactoryDocument doc)
        {
            FactDocument = doc;
            if (FactDocument.AssetBuilderContext == null)
                return;

            // Preliminary check for reloading same 3D Model
            if (string.Compare(FactDocument.AssetBuilderContext.CurrentImport3DModelPath, FactDocument.AssetBuilderContext.Associated3DModelPath, true) == 0)
            {
                // Reached when the two paths match ignoring case, so C:\Models\Pump.dwg and
                // c:\models\PUMP.DWG count as the same model and the reload is refused.
                System.Windows.MessageBox.Show(Resources.Validate3dCommand_AlreadyImportModelWarningDescription,
                    Resources.Validate3dCommand_ImportModelWarningTitle, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                return;
            }

            m_strSourceFile = doc.AssetBuilderContext.Associated3DModelPath;
            // File.Exists is also false for an empty path or one the process lacks permission for.
            if (!File.Exists(m_strSourceFile))
            {
                System.Windows.MessageBox.Show(Resources.Import_FileNameInvalid, Resources.Validate3dCommand_ImportModelWarningTitle,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            try
            {
                // Start showing the progress dialog
                StartShowProgressDialog();

                // Each check throws OperationCanceledException once cancellation is requested, so
                // a cancel ends the run between steps rather than inside one.
                CancelToken.ThrowIfCancellationRequested();

                 PreImport();

                CancelToken.ThrowIfCancellationRequested();

                bool isSuccess = ImportFile();

                CancelToken.ThrowIfCancellationRequested();

                // A false result from ImportFile, for instance when IsImport3DModelValid rejects
                // the model, leads to the error box and clears the imported model id that
                // ImportFile had stored.
                if (isSuccess)
                {
                    PostImport();


                    ((AutoCAD.Interop.AcadApplication)AutoCAD.ApplicationServices.Application.AcadApplication).ZoomExtents();
                    NativeDocument.Editor.UpdateScreen();

                    // Recording the path only after success lets the same-path check refuse the
                    // next run on this model, while a failed run can be retried.
                    FactDocument.AssetBuilderContext.CurrentImport3DModelPath = FactDocument.AssetBuilderContext.Associated3DModelPath;
                }
                else
                {
                    CloseProgressDialog();
                    FactoryCore.DialogService.ShowMessageBox(null,
                   Resources.VALIDATE_3D_FAILED_ERROR_CAPTION, Resources.VALIDATE_3D_FAILED_ERROR_TITLE,
                   System.Windows.MessageBoxButton.OK,
                   System.Windows.MessageBoxImage.Error,
                   System.Windows.MessageBoxResult.None);

                    FactDocument.AssetBuilderContext.Import3DModelID = DB.ObjectId.Null;
                }

            }
            catch (OperationCanceledException cancelException)
            {
                // Cancellation shows no message; the dialog is closed by the finally block.
                FactDocument.AssetBuilderContext.Import3DModelID = DB.ObjectId.Null;
            }
            catch (AutoCAD.Runtime.Exception acEx)
            {
                // AutoCAD runtime errors are written to the command line and shown in a dialog,
                // the same pattern as the two handlers below.
                CloseProgressDialog();
                NativeDocument.Editor.WriteLineMessage(string.Format(Resources.ASSOCIATE_3D_MODEL_IS_NOT_VALIDATE_CAPTION, acEx.Message));
                FactoryCore.DialogService.ShowMessageBox(null,
                    Resources.ASSOCIATE_3D_MODEL_IS_NOT_VALIDATE_CAPTION, Resources.VALIDATE_3D_FAILED_ERROR_TITLE,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    System.Windows.MessageBoxResult.None);

                FactDocument.AssetBuilderContext.Import3DModelID = DB.ObjectId.Null;
            }
            catch (UnauthorizedAccessException unAuthorizedEx)
            {
                CloseProgressDialog();
                NativeDocument.Editor.WriteLineMessage(string.Format(Resources.ASSOCIATE_3D_MODEL_CAN_NOT_ACCESS_CAPTION, unAuthorizedEx.Message));
                FactoryCore.DialogService.ShowMessageBox(null,
                    Resources.ASSOCIATE_3D_MODEL_CAN_NOT_ACCESS_CAPTION, Resources.VALIDATE_3D_FAILED_ERROR_TITLE,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    System.Windows.MessageBoxResult.None);

                FactDocument.AssetBuilderContext.Import3DModelID = DB.ObjectId.Null;
            }
            catch (Exception unknownException)
            {
                CloseProgressDialog();
                NativeDocument.Editor.WriteLineMessage(string.Format(Resources.VALIDATE_3D_UNKNOWN_EXCEPTION_CAPTION, unknownException.Message));
                FactoryCore.DialogService.ShowMessageBox(null,
                    Resources.VALIDATE_3D_UNKNOWN_EXCEPTION_CAPTION, Resources.VALIDATE_3D_FAILED_ERROR_TITLE,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    System.Windows.MessageBoxResult.None);

                FactDocument.AssetBuilderContext.Import3DModelID = DB.ObjectId.Null;
            }
            finally
            {
                // Errors here are swallowed so cleanup never hides the outcome;
                // CloseProgressDialog may run twice on error paths, and the second call returns
                // on the nulled dialog.
                try
                {
                    RibbonUtil.UpdateRibbons();
                    CloseProgressDialog();
                }
                catch (Exception ex) { }
            }
        }

        /// <summary>
        /// Creates a fresh ready event and token source before starting the thread, so both exist
        /// before the dialog thread or CancelToken reads them.
        /// </summary>
        private void StartShowProgressDialog()
        {
            m_dialogReadyEvent = new ManualResetEventSlim(false);
            this.m_cancellationTokenSource = new CancellationTokenSource();

            var thread = new System.Threading.Thread(ShowProgressDialog);
            thread.Name = "Validate 3d Model Thread";
            // WPF windows need an STA thread; as a background thread it cannot keep the process
            // alive, and copying the UI culture keeps the dialog's localized strings in the same
            // language as the command thread.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            thread.Start();
        }

        /// <summary>
        /// Runs on the dialog thread: builds the view model and window, hooks the events, then
        /// shows it through ShowDialogWithinMainWindow. An InvalidOperationException clears the
        /// dialog and signals the ready event, so threads waiting in CloseProgressDialog are
        /// released.
        /// </summary>
        private void ShowProgressDialog()
        {
            try
            {
                var associated3dFileName = Path.GetFileName(m_strSourceFile);

                m_importProgressVM = new ViewModels.Validate3dViewModel();
                m_importProgressVM.CancelTokenSource = m_cancellationTokenSource;
                m_importProgressVM.Associated3dFileName = associated3dFileName;

                var vi = new Validate3dView(m_importProgressVM);
                m_progressDialog = new System.Windows.Window
                {
                    Title = Resources.Validate3dDlg_Title,
                    Content = vi,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };

                // Loaded removes the system menu, Activated signals readiness, and Closing blocks
                // every close not made by CloseProgressDialog.
                m_progressDialog.Loaded += ProgressDialog_Loaded;
                m_progressDialog.Activated += ProgressDialog_Shown;
                m_progressDialog.Closing += ProgressDialog_Closing;

                m_progressDialog.ShowDialogWithinMainWindow();
            }
            catch (System.InvalidOperationException)
            {
                m_progressDialog = null;
                m_dialogReadyEvent.Set();
            }
        }

        /// <summary>
        /// Waits until the dialog is ready or has failed, then closes it on its own thread after
        /// unhooking ProgressDialog_Closing, which would otherwise cancel the close; nulling the
        /// field makes a later call return early.
        /// </summary>
        private void CloseProgressDialog()
        {
            if (m_dialogReadyEvent == null)
                return;
            m_dialogReadyEvent.Wait();
            if (m_progressDialog == null)
                return;
            InvokeToProgressDialog(() =>
            {
                m_progressDialog.Closing -= ProgressDialog_Closing;
                m_progressDialog.Close();
            });

            m_progressDialog = null;
        }

        /// <summary>
        /// Dispatcher.Invoke runs func synchronously on the dialog's thread, which owns the WPF
        /// window.
        /// </summary>
        private void InvokeToProgressDialog(Action func)
        {
            // Blocks until the dialog is shown or has failed to show; a failed one is null here.
            m_dialogReadyEvent.Wait();
            Window dialog = m_progressDialog;
            if (dialog != null)
            {
                dialog.Dispatcher.Invoke(func);
            }
        }

        private void ProgressDialog_Loaded(object sender, EventArgs e)
        {
            var interopWindow = new WindowInteropHelper(m_progressDialog);
            var windowHandler = interopWindow.Handle;

            // Clears the WS_SYSMENU bit from the current style, removing the title-bar menu and
            // close button: a style of 0x00CF0000 masked with ~0x80000 becomes 0x00C70000.
            SetWindowLong(windowHandler, GWL_STYLE, GetWindowLong(windowHandler, GWL_STYLE) & ~WS_SYSMENU);
        }

        private void ProgressDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels every close request, so the user cannot dismiss the dialog; only
            // CloseProgressDialog closes it, after removing this handler.
            e.Cancel = true;
        }

        private void ProgressDialog_Shown(object sender, EventArgs e)
        {
            // Activated fires on every activation, so the handler unsubscribes itself and the
            // event is set once per dialog.
            m_dialogReadyEvent.Set();
            m_progressDialog.Activated -= ProgressDialog_Shown;
        }

        /// <summary>
        /// Translates the source file into a DWG and thumbnail, loads the result into the drawing
        /// relative to SelectedBlockID under a document lock, caches the imported blocks, stores
        /// the paths, block id and its original transform in the context, and returns the validity
        /// check. It returns false without importing when the file is missing or the context is
        /// null; exceptions reach the handlers in OnExecute.
        /// </summary>
        private bool ImportFile()
        {
            try
            {
                // Check Source File
                if (!File.Exists(m_strSourceFile))
                {
                    return false;
                }

                if ((!File.Exists(m_strSourceFile)) || FactDocument.AssetBuilderContext == null)
                    return false;

                this.CancelToken.ThrowIfCancellationRequested();

                // Start to Validate 3D Model
                string strDWGFile = string.Empty;
                string strThumbnail = string.Empty;
                // Both outputs come back through ref arguments; strDWGFile is stored in the
                // context below and strThumbnail is passed to the loader.
                AssetBuilderUtil.TranslateOtherFilesToDWG(m_strSourceFile, ref strDWGFile, ref strThumbnail);

                this.CancelToken.ThrowIfCancellationRequested();

                var fromDb = NativeDocument.Database;
                // The database writes of the load happen under an explicit document lock.
                using (NativeDocument.LockDocument("FACT_LoadTranslatedDWG"))
                {
                    DB.IdMapping mapping = null;
                    m_3dModelBlkrefId = (AssetBuilderUtil.LoadTranslatedDWG(
                        FactDocument.AssetBuilderContext.SelectedBlockID,
                        strThumbnail,
                        fromDb,
                        ref mapping));

                    AssetBuilderUtil.CacheImported3DBlocks(FactDocument.AssetBuilderContext, mapping);
                }

                FactDocument.AssetBuilderContext.TranslatedDWGPathForAssociate3D = strDWGFile;
                FactDocument.AssetBuilderContext.Import3DModelID = m_3dModelBlkrefId;
                // The transform is read right after loading, before PostImport moves the block.
                FactDocument.AssetBuilderContext.Import3DModelOriginalTransform = AssetBuilderUtil.GetBlockReferenceTransform(FactDocument.AssetBuilderContext.Import3DModelID);

                return AssetBuilderUtil.IsImport3DModelValid(FactDocument);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the selected block's extents for the fitting path of PostImport; an invalid
        /// selected block id leaves the previous extents in place.
        /// </summary>
        private void PreImport()
        {
            // Pre-import step,  calculate the exent of reference model block
            if (FactDocument.AssetBuilderContext.SelectedBlockID.IsValid)
            {
                FactDocument.AssetBuilderContext.SelectedBlockExtents = AssetBuilderUtil.GetBlockExtents(FactDocument.AssetBuilderContext.SelectedBlockID);
            }
        }

        /// <summary>
        /// Positions the loaded block: a non-identity pivot transform in the context applies
        /// GetImport3DModelTransform, otherwise the model is fitted to the selected block extents.
        /// It then sets the view with -VPOINT and the Realistic visual style through
        /// Editor.Command.
        /// </summary>
        private void PostImport()
        {
            // Finally, apply transformation to the validate model
            if (m_3dModelBlkrefId.IsValid)
            {
                // Check is pivot is user provide or it from previous import
                if (FactDocument.AssetBuilderContext.Associated3DModelPivotTransform != AutoCAD.Geometry.Matrix3d.Identity)
                {
                    AssetBuilderUtil.TransformBlockReference(NativeDocument, m_3dModelBlkrefId, AssetBuilderUtil.GetImport3DModelTransform(FactDocument));
                }
                else
                {
                    AssetBuilderUtil.Transform3dModel(NativeDocument, FactDocument.AssetBuilderContext.SelectedBlockExtents, m_3dModelBlkrefId);
                }
            }

            // The Rotate option sets the view direction at 225 degrees from the X axis in the XY
            // plane and 30 degrees above that plane.
            NativeDocument.Editor.Command(
                "_.-VPOINT",
                "_Rotate",
                225,
                30);
            NativeDocument.Editor.Command("_.VSCURRENT", "_Realistic");
        }
    }
}
