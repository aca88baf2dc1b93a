/*
 * Publishes the asset block selected in the Asset Builder or, in asset edit mode, saves it back
 * over the original library asset, then reports failed assets, 3D publish warnings or a missing
 * NWC file. OnExecute builds the view models and a publish context, and handles PublishStarted by
 * wiring the context's progress callbacks and starting a separate STA thread that shows a modal
 * progress window. Each progress callback takes a shared lock, does nothing once cancellation is
 * requested, and marshals its update to the window's dispatcher after waiting on a ready event.
 * The finally block in OnExecute closes that window, first waiting until it has appeared or failed
 * to appear.
 */
namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    #region Using directives

    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.Factory.AutoCAD.Addin.Objects;
    using Autodesk.Factory.AutoCAD.Addin.Utilities;
    using Autodesk.Factory.AutoCAD.Addin.ViewModels;
    using Autodesk.Factory.AutoCAD.Addin.Views;
    using Autodesk.Factory.AutoCAD.Runtime;
    using Autodesk.Factory.AutoCAD.Runtime.Objects;
    using Autodesk.Factory.Core.AssetPublish.ViewModels;
    using Autodesk.Factory.Core.AssetPublish.Views;
    using Autodesk.Factory.Core.AssetService.Adapters;
    using Autodesk.Factory.Core.AssetService.Objects;
    using Autodesk.Factory.Core.Main;
    using Autodesk.Factory.Web.Storage.IO;
    using Autodesk.Windows;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using FactoryResources = AutoCAD.Addin.Properties.Resources;
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    #endregion

    /// <summary>
    /// Factory Relevance Object Command: Publish Asset
    /// </summary>
    internal sealed class PublishAssetCommand : FactoryAddinCommand, IUICommand
    {
        #region Members

        /// <summary>
        /// Command string of the command
        /// </summary>
        public const string COMMAND_STRING = "FACT_PublishAsset";

        /// <summary>
        /// Created anew for each execution; shared by the publish view model, the progress
        /// callbacks, and the error and NWC reporting that runs afterwards.
        /// </summary>
        private ACADPublishContext m_publishContext;

        /// <summary>
        /// Count of assets reported complete; reset in PublishStarted and only incremented under
        /// m_locker.
        /// </summary>
        private int m_nAssetsProcessed;

        // Publish Progress
        private ProgressViewModel m_progressVM;
        /// <summary>
        /// Window shown on the progress thread. It is null before a publish starts, when showing it
        /// failed, and after CloseProgressDialog.
        /// </summary>
        private Window m_progressDialog;
        /// <summary>
        /// Created per publish in PublishStarted. Its token goes to the publish context and the
        /// source to the progress view model, so both see the same cancellation.
        /// </summary>
        private CancellationTokenSource m_cancellationTokenSource;
        /// <summary>
        /// Set when the progress window first activates, or when showing it fails. Waits on it in
        /// InvokeToProgressDialog and CloseProgressDialog depend on one of these happening.
        /// </summary>
        private ManualResetEventSlim m_dialogReadyEvent;
        /// <summary>
        /// Serialises the progress callbacks so the cancellation check, the counter increment and
        /// the marshalled update happen as one step.
        /// </summary>
        private readonly Object m_locker = new Object();
        #endregion

        #region Constructor

        public PublishAssetCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            this.CommandString = COMMAND_STRING;
        }
        #endregion

        #region ACADEntryPoint

        /// <summary>
        /// AutoCAD Command method for the command
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT", COMMAND_STRING, null, Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            // execute the command inside our AssetBuilder window only when requested
            if (AddinCommand.IsExecuteCommandsInsideAB())
            {
                // call the base class to execute the command inside AssetBuilder
                base.Execute();
            }
        }
        #endregion

        #region OnExecute

        /// <summary>
        /// AutoCAD Command execution method that performs the actual functionality for the command
        /// </summary>
        /// <param name="doc"></param>
        protected override void OnExecute(FactoryDocument doc)
        {
            AssetBuilderUtil.SetImport3DModelPivotTransform(doc);
            // With no block selected in the Asset Builder the command returns before any publish
            // state or progress dialog exists.
            var blkViewModel = new CreateAssetViewModel(doc.AssetBuilderContext.SelectedBlockID);
            if (blkViewModel.SelectedBlock == null)
                return;
            var assetBlockVM = blkViewModel.SelectedBlock;
            // The block is flagged as an asset and pending changes are saved before the publish
            // view model reads it.
            assetBlockVM.IsAsset = true;
            if (assetBlockVM.IsModified)
                assetBlockVM.Save();

            using (var pubViewModel = new PublishAssetViewModel(blkViewModel))
            {
                // PublishStarted is subscribed before the view is shown or AssetEditSave runs, so
                // the progress wiring is in place whenever publishing begins.
                m_publishContext = new ACADPublishContext();
                pubViewModel.PublishContext = m_publishContext;
                pubViewModel.PublishStarted += PublishStarted;

                m_publishContext.AssetBuilderContext = doc.AssetBuilderContext;
                pubViewModel.SelectAllBlocks(true);

                // Set by a rejected dialog, a missing original asset or a cancellation exception;
                // when set, no results are reported.
                bool isCancelled = false;

                try
                {
                    if (!doc.AssetBuilderContext.InEditMode)
                    {
                        // A false or null dialog result, or a view model marked Canceled, counts
                        // as a cancel.
                        bool? result = Application.ShowModalWindow(new PublishAssetView(pubViewModel));
                        if (!result.GetValueOrDefault(false) || pubViewModel.Canceled)
                            isCancelled = true;
                    }
                    else
                    {
                        // In edit mode no destination dialog is shown; the destination is copied
                        // from the original asset being edited.
                        Guid originAssetId = AssetEditUtil.GetEditAssetId(doc.NativeDocument);
                        // get original asset
                        Family orgAsset = FactoryCore.AssetDataService.SearchEditableResultInLibrary(originAssetId);
                        if (orgAsset == null)
                        {
                            FactoryCore.DialogService.ShowMessageBox(null, FactoryResources.SaveAsset_Error_AssetNotExist,
                                FactoryResources.SaveAsset_Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                            doc.AssetBuilderContext.ExitAssetEditorCancelled = true;
                            isCancelled = true;
                            // The return still runs the finally block, so any progress dialog is
                            // closed.
                            return;
                        }

                        // server asset
                        ServerFamily serverAsset = orgAsset as ServerFamily;
                        // Server assets keep their target type and category path, and for cloud
                        // adapters also their shared state.
                        if (serverAsset != null)
                        {
                            pubViewModel.PublishDestinationViewModel.PublishTarget = serverAsset.ServerTargetType;
                            pubViewModel.PublishDestinationViewModel.TargetCategoryPath = serverAsset.ServerCategoryPath;
                            CloudAssetDataAdapter cloudAdapter = serverAsset.DataAdapter as CloudAssetDataAdapter;
                            if (cloudAdapter != null)
                                pubViewModel.PublishDestinationViewModel.Shared = cloudAdapter.IsShared(serverAsset);
                        }
                        else // local arc/local
                        {
                            // Local assets use the parent of the component directory; for example
                            // a ComponentDirectoryPath of C:\Lib\Pumps\PumpA gives C:\Lib\Pumps.
                            pubViewModel.PublishDestinationViewModel.TargetCategoryPath = Path.GetDirectoryName(orgAsset.ComponentDirectoryPath);
                            pubViewModel.PublishDestinationViewModel.PublishTarget = Autodesk.Factory.Core.AssetPublish.Objects.PublishTargetType.None;
                        }

                        // Retrieve the asset again in case the show/hide asset url property has been updated by PublishAssetViewModel.Prepare()
                        orgAsset = FactoryCore.AssetDataService.SearchResult(originAssetId);

                        // replace asset with new asset
                        var editBlk = pubViewModel.BlockList.FirstOrDefault();
                        // Both the edited block and the Asset Builder context point at the
                        // re-fetched original asset before the save.
                        editBlk.OriginalFamily = orgAsset;
                        doc.AssetBuilderContext.OriginalFamily = orgAsset;

                        // notify asset browser to search for this asset
                        FactoryCore.Messenger.NotifyColleagues("DoFindInLibrary", null, originAssetId);

                        // create the result asset 
                        pubViewModel.AssetEditSave();

                        // Marks the current version as saved once AssetEditSave returns without
                        // throwing.
                        doc.AssetBuilderContext.CurrentSavedVersion = doc.AssetBuilderContext.CurrentAssetVersion;
                    }
                }
                catch (OperationCanceledException)
                {
                    isCancelled = true;
                }
                catch (AggregateException ae)
                {
                    // Counts as a cancel only when some inner exception itself wraps an
                    // OperationCanceledException, which is checked through its InnerException. Any
                    // other AggregateException is swallowed and reporting continues.
                    if (ae.InnerExceptions != null && ae.InnerExceptions.Count > 0)
                    {
                        if (ae.InnerExceptions.Any(e => e.InnerException is OperationCanceledException))
                        {
                            isCancelled = true;
                        }
                    }
                }
                catch (Exception) { }
                finally
                {
                    try
                    {
                        // Runs on every path so the progress thread's modal window is closed; when
                        // no publish started the ready event is null and nothing happens.
                        CloseProgressDialog();
                    }
                        // ReSharper disable once EmptyGeneralCatchClause
                    catch (Exception) { }
                }

                if (isCancelled)
                    return;

                // let the user know if error or warning occurs
                if (m_publishContext != null)
                {
                    // after publishing the asset(s), we check to see if errors/warnings need to be reported
                    if (m_publishContext.HasError || m_publishContext.Has3dPublishWarning)
                    {
                        // Errors or 3D warnings are reported instead of the NWC reminder.
                        DisplayErrorMessage();
                        return;
                    }
                }

                RemindUserNWCIsAbsentWhenNecessary();
            }
        }

        /// <summary>
        /// Collects failed and warned assets from the publish context; one asset can appear in both
        /// lists. For example, two failures and one warning give the plural failure header, a blank
        /// line, two tab-indented names, a blank line, the singular warning header, a blank line
        /// and one name, shown with the Error icon.
        /// </summary>
        private void DisplayErrorMessage()
        {
            var errorAssets = new List<string>();
            var warnAssets = new List<string>();
            foreach (var assetData in m_publishContext.Assets)
            {
                if (!assetData.Succeeded)
                    errorAssets.Add(assetData.AssetBlockVM.AssetName);
                if (assetData.HadWarning)
                {
                    warnAssets.Add(assetData.AssetBlockVM.AssetName);
                }
            }

            var mbImage = MessageBoxImage.Information;
            var sb = new System.Text.StringBuilder();
            if (errorAssets.Count > 0)
            {
                sb.Append(errorAssets.Count == 1
                    ? FactoryResources.PublishAsset_FailedToPublish1
                    : FactoryResources.PublishAsset_FailedToPublish2);
                sb.Append("\n");
                foreach (var assetName in errorAssets)
                {
                    sb.Append("\n\t").Append(assetName);
                }

                // Any failure raises the icon to Error; warnings alone keep Information.
                mbImage = MessageBoxImage.Error;
            }

            if (errorAssets.Count > 0 && warnAssets.Count > 0)
                sb.Append("\n\n");

            if (warnAssets.Count > 0)
            {
                sb.Append(warnAssets.Count == 1
                    ? FactoryResources.PublishAsset_3dPublishWarning1
                    : FactoryResources.PublishAsset_3dPublishWarning2);
                sb.Append("\n");
                foreach (var assetName in warnAssets)
                {
                    sb.Append("\n\t").Append(assetName);
                }
            }

            // If the context flags were set but no asset entry is marked, no message box is shown.
            if (errorAssets.Count > 0 || warnAssets.Count > 0)
            {
                MessageBox.Show(sb.ToString(), FactoryResources.PublishAsset_Title,
                    MessageBoxButton.OK, mbImage);
            }
        }
        /// <summary>
        /// Only reached when publishing reported no errors or warnings.
        /// </summary>
        private void RemindUserNWCIsAbsentWhenNecessary()
        {
            // [LMV-943]
            // We already asked user to confirm the conversion at the start of publish.
            // If user agreed and the conversion had been performed, yet we still cannot retrieve the target NWC,
            // it might caused by exception while conversion.
            // In such case, notify user to retry manually.
            if (string.IsNullOrEmpty(m_publishContext.AssetBuilderContext.Associated3DModelPath) ||
                !File.Exists(m_publishContext.AssetBuilderContext.Associated3DModelPath))
            {
                // Without an existing associated 3D model file there is no NWC to expect.
                return;
            }

            if (m_publishContext.AssetBuilderContext.IsNWCSuccessfullyGeneratedForAsset)
            {
                return;
            }

            var taskDialog = new TaskDialog
            {
                Id = "Publish2dAsset.NoNWCOUT",
                MainIcon = TaskDialogIcon.Information,
                CommonButtons = TaskDialogCommonButtons.Ok,
                WindowTitle = FactoryResources.PublishAsset_Title,
                ContentText = FactoryResources.PublishAsset_NWCFileIsNotGeneratedWarning,
                VerificationText = FactoryResources.DontShowThisAgain,
                VerificationHandlerData = FactoryResources.PublishAsset_Title,
                AllowDialogCancellation = true,
            };
            // Owned by the AutoCAD main window; the verification text lets the user suppress it.
            taskDialog.Show(Application.MainWindow.Handle);
        }
        #endregion

        #region Publish Progress

        /// <summary>
        /// Runs on the thread that raises PublishStarted, and that thread's dispatcher becomes the
        /// target of RunActionOnMainUIThread.
        /// </summary>
        private void PublishStarted(object sender, EventArgs e)
        {
            m_nAssetsProcessed = 0;
            m_cancellationTokenSource = new CancellationTokenSource();
            m_publishContext.CancelToken = m_cancellationTokenSource.Token;
            m_publishContext.UpdateProgressStepLabel = UpdateProgressDialogStepLabel;

            m_publishContext.RunActionOnMainUIThread = RunActionOnUIThread;
            uiThreadDispatcher = Dispatcher.CurrentDispatcher;

            m_publishContext.StepForwardProgress = UpdateProgressDialog;
            m_publishContext.UpdateAssetsProgress = UpdateProgressDialogAssetsComplete;
            m_publishContext.EnablePublishCancel = EnablePublishCancel;

            // Created before the thread starts, so any later close or update waits until the
            // dialog is up or has failed.
            m_dialogReadyEvent = new ManualResetEventSlim();

            // WPF windows need an STA thread. As a background thread it does not keep the process
            // alive, and it copies the UI culture so resources load in the same language.
            Thread thread = new Thread(ShowProgressDialog)
            {
                Name = "Publish Progress Thread"
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start();
        }

        /// <summary>
        /// Runs on the progress thread. ShowModalWindow blocks this thread until
        /// CloseProgressDialog closes the window, and TotalObjects uses the asset count at that
        /// moment.
        /// </summary>
        private void ShowProgressDialog()
        {
            try
            {
                ProgressView progressView = new ProgressView();
                m_progressVM = (ProgressViewModel)progressView.DataContext;
                m_progressVM.ShowObjectsCompleteMessage = false;
                m_progressVM.TotalObjects = m_publishContext.Assets.Count;
                m_progressVM.CancelTokenSource = m_cancellationTokenSource;

                m_progressDialog = new Window
                {
                    Title = m_publishContext.AssetBuilderContext.InEditMode ? FactoryResources.SaveAsset_ProgressDialog_Title : FactoryResources.PublishAsset_Title,
                    Content = progressView,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                // Loaded removes the title bar system menu, Activated signals readiness, and
                // Closing blocks closing by the user.
                m_progressDialog.Loaded += ProgressDialog_Loaded;
                m_progressDialog.Activated += ProgressDialog_Shown;
                m_progressDialog.Closing += ProgressDialog_Closing;

                Application.ShowModalWindow(m_progressDialog);
            }
            catch (InvalidOperationException)// 'progressDialog' has not been closed
            {
                // Clearing the dialog and setting the event stops waiters from blocking forever;
                // InvokeToProgressDialog then skips all updates.
                m_progressDialog = null;
                m_dialogReadyEvent.Set();
            }

        }

        private void CloseProgressDialog()
        {
            if (m_dialogReadyEvent != null)
            {
                // Waiting first ensures the window exists, so it is not left open on the progress
                // thread after publishing ends.
                m_dialogReadyEvent.Wait();
            }

            if (m_progressDialog != null)
            {
                InvokeToProgressDialog(() =>
                {
                    // Unhooking Closing is required, or ProgressDialog_Closing would cancel this
                    // Close and the progress thread would stay blocked.
                    m_progressDialog.Closing -= ProgressDialog_Closing;
                    m_progressDialog.Close();
                });
                // Nulling after the synchronous Invoke makes later updates skip the dialog.
                m_progressDialog = null;
            }
        }

        private const int GWL_STYLE = -16; //WPF's Message code for Title Bar's Style
        private const int WS_SYSMENU = 0x80000; //WPF's Message code for Title Bar's Close Button

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private void ProgressDialog_Loaded(object sender, EventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(m_progressDialog).Handle;
            // Reads the window style, clears the WS_SYSMENU bit (0x80000) and writes it back,
            // which removes the title bar close button.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        private void ProgressDialog_Closing(object sender, CancelEventArgs e)
        {
            // Every close is cancelled while this handler is attached; only CloseProgressDialog
            // detaches it.
            e.Cancel = true;
        }

        private void ProgressDialog_Shown(object sender, EventArgs e)
        {
            m_dialogReadyEvent.Set();
            // Activated fires on every activation, so the handler detaches after the first one.
            m_progressDialog.Activated -= ProgressDialog_Shown;
        }

        private void InvokeToProgressDialog(Action func)
        {
            // Blocks until the progress window has first activated, so m_progressDialog and its
            // dispatcher exist before anything is marshalled to it. A dialog that failed to show is
            // null here, and nothing is marshalled.
            m_dialogReadyEvent.Wait();
            // A local copy prevents a null reference if CloseProgressDialog clears the field
            // between the check and the call.
            Window dialog = m_progressDialog;
            if (dialog != null)
            {
                // Dispatcher.Invoke is synchronous, so the calling callback, still holding
                // m_locker, waits until the window thread has applied the update.
                dialog.Dispatcher.Invoke(func);
            }
        }

        private void UpdateProgressDialogStepLabel(string label)
        {
            lock (m_locker)
            {
                // After cancellation is requested, label updates are dropped rather than sent to
                // the dialog.
                if (m_cancellationTokenSource.Token.IsCancellationRequested)
                    return;
                InvokeToProgressDialog(() => m_progressVM.StepMessage = label);
            }
        }

        private Dispatcher uiThreadDispatcher;
        private void RunActionOnUIThread(Action action)
        {
            // Run method on main thread
            uiThreadDispatcher.Invoke(action);
        }

        private void UpdateProgressDialog(double increaseRatio, object callbackData)
        {
            lock (m_locker)
            {
                if (m_cancellationTokenSource.Token.IsCancellationRequested)
                    return;
                // increaseRatio is passed straight to StepProgressForward, which advances the step
                // progress.
                InvokeToProgressDialog(() => m_progressVM.StepProgressForward(increaseRatio));
            }
        }

        private void UpdateProgressDialogAssetsComplete()
        {
            lock (m_locker)
            {
                if (m_cancellationTokenSource.Token.IsCancellationRequested)
                    return;
                // The lambda reads the field when it runs, but Invoke completes inside the lock,
                // so each completion shows its own count: the third call displays 3.
                ++m_nAssetsProcessed;
                InvokeToProgressDialog(() => m_progressVM.NumObjectsComplete = m_nAssetsProcessed);
            }
        }

        private void EnablePublishCancel(bool bEnableCancel)
        {
            lock (m_locker)
            {
                if (m_cancellationTokenSource.Token.IsCancellationRequested)
                    return;
                // Turns the progress view model's Cancellable flag on or off.
                InvokeToProgressDialog(() => m_progressVM.Cancellable = bEnableCancel);
            }
        }
        #endregion
    }
}
