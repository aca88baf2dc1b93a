/*
 * Runs a batch asset publish from a modal dialog while a separate progress window reports on it,
 * then reports failures, 3D warnings or a missing NWC file. OnExecute gives the dialog's view
 * model a fresh ACADPublishContext and subscribes to PublishStarted. That handler hands the
 * context a cancellation token and progress callbacks, then opens the progress window modally on a
 * background STA thread. Each callback takes m_locker, does nothing once cancellation is
 * requested, waits until the window has been activated and then runs on the window's dispatcher.
 * After the publish dialog returns, CloseProgressDialog detaches the close blocker and closes the
 * window before any result message appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Views;

using Autodesk.Factory.Core.AssetPublish.ViewModels;
using Autodesk.Factory.Core.AssetPublish.Views;

using Autodesk.Factory.Web.Storage.IO;
using System.Windows.Interop;

using Autodesk.Factory.AutoCAD.Runtime.Objects;
using System.Windows.Threading;
using Autodesk.Factory.AutoCAD.Core;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class BatchPublishCommand : FactoryAddinCommand, IUICommand
    {
        public const string COMMAND_STRING = @"FACT_BatchPublish";
        /// <summary>
        /// These are the Win32 window-style index and the system-menu style bit;
        /// ProgressDialog_Loaded clears that bit so the progress window has no title-bar close
        /// button.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x00080000;

        /// <summary>
        /// Serializes the progress callbacks, so label changes, progress steps, asset counts and
        /// cancel toggles reach the dialog one at a time, and the asset counter is incremented and
        /// read under the same lock.
        /// </summary>
        private readonly object m_locker = new object();

        private ACADPublishContext m_publishContext;
        /// <summary>
        /// Count of completed assets, reset to zero at each PublishStarted and copied into the
        /// progress view model's NumObjectsComplete.
        /// </summary>
        private int m_nAssetsProcessed = 0;
        private ProgressViewModel m_progressVM;
        private Window m_progressDialog;

        private CancellationTokenSource m_cancellationTokenSource;
        /// <summary>
        /// Set once the progress window has been activated, or when showing it fails; every
        /// dispatch to the dialog waits on it, so nothing is invoked before the window and its view
        /// model exist.
        /// </summary>
        private System.Threading.ManualResetEventSlim m_dialogReadyEvent;
        /// <summary>
        /// Dispatcher of the thread that raised PublishStarted, used by RunActionOnUIThread to run
        /// work the publish code sends back to that thread.
        /// </summary>
        private Dispatcher uiThreadDispatcher;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public BatchPublishCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            m_publishContext = null;
            CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", "FACT_BatchPublish", CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute(FactoryDocument mdiActiveDocument)
        {
            BatchPublishDialog publish2dialog = new BatchPublishDialog();
            BatchPublishViewModel vm = publish2dialog.ViewModel;

            m_publishContext = new ACADPublishContext();

            vm.PublishContext = m_publishContext;
            vm.PublishContext.AssetBuilderContext = new Autodesk.Factory.AutoCAD.Runtime.Objects.AssetBuilderContext();
            vm.PublishStarted += PublishStarted;

            bool cancelPublish = false;

            try
            {
                bool? result = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(publish2dialog);

                // A null or false dialog result counts as cancellation and suppresses all
                // reporting; only true continues to the error and NWC checks.
                cancelPublish = !result.HasValue || !result.Value;
            }
            catch (OperationCanceledException)
            {
                cancelPublish = true;
            }
            catch (AggregateException ex)
            {
                // Cancellation is recognised only when one of the aggregated exceptions itself
                // wraps an OperationCanceledException as its InnerException; any other aggregate
                // failure leaves cancelPublish false.
                if (ex.InnerExceptions != null && ex.InnerExceptions.Count > 0 && ex.InnerExceptions.Any(e => e.InnerException is OperationCanceledException))
                {
                    cancelPublish = true;
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // The publish step is complete once ShowModalWindow is resolved.
                try
                {
                    // Disposing the view model and closing the progress window sit in the finally
                    // block, so the progress thread's window is closed on every exit path,
                    // including swallowed exceptions.
                    vm.Dispose();
                    CloseProgressDialog();
                }
                catch (System.Exception)
                {
                    // Ignore any dispose errors caused by cancelation.
                }
            }

            if (cancelPublish)
            {
                return;
            }

            if (m_publishContext != null)
            {
                // Either flag sends the run to DisplayErrorMessage and skips the NWC reminder;
                // only a run without either flag reaches the reminder.
                if (m_publishContext.HasError == true || m_publishContext.Has3dPublishWarning == true)
                {
                    DisplayErrorMessage();
                    return;
                }
            }

            RemindUserNWCIsAbsentWhenNecessary();
        }

        /// <summary>
        /// Collects the names of assets whose Succeeded is false and of those whose HadWarning is
        /// true, and one asset may land in both lists. Each section uses the singular or plural
        /// resource text, lists tab-indented names below it and is separated from the next by a
        /// blank line; any failure switches the icon to Hand. Two failures and one warning give the
        /// plural failure text and two names, then the singular warning text and one name.
        /// </summary>
        private void DisplayErrorMessage()
        {
            List<string> lstFailures = new List<string>();
            List<string> lstWarnings = new List<string>();

            foreach (var publish in m_publishContext.Assets)
            {
                if (publish.Succeeded == false)
                {
                    lstFailures.Add(publish.AssetBlockVM.AssetName);
                }

                if (publish.HadWarning == true)
                {
                    lstWarnings.Add(publish.AssetBlockVM.AssetName);
                }
            }

            MessageBoxImage icon = MessageBoxImage.Asterisk;

            StringBuilder msg = new StringBuilder();

            if (lstFailures.Count > 0)
            {
                msg.Append(lstFailures.Count == 1 ?
                    Resources.PublishAsset_FailedToPublish1 :
                    Resources.PublishAsset_FailedToPublish2);

                msg.Append("\n");

                foreach (string name in lstFailures)
                {
                    msg.Append("\n\t").Append(name);
                }

                icon = MessageBoxImage.Hand;
            }

            if (lstFailures.Count > 0 && lstWarnings.Count > 0)
            {
                msg.Append("\n\n");
            }

            if (lstWarnings.Count > 0)
            {
                msg.Append(lstWarnings.Count == 1 ?
                    Resources.PublishAsset_3dPublishWarning1 :
                    Resources.PublishAsset_3dPublishWarning2);

                msg.Append("\n");

                foreach (string name in lstWarnings)
                {
                    msg.Append("\n\t").Append(name);
                }
            }

            // When the context flags an error or warning but no asset is marked, both lists are
            // empty and no box is shown.
            if (lstFailures.Count > 0 || lstWarnings.Count > 0)
            {
                MessageBox.Show(msg.ToString(), Resources.PublishAsset_Title, MessageBoxButton.OK, icon);
            }
        }

        /// <summary>
        /// Shows a warning only when an associated 3D model path is set, that file exists, and the
        /// builder context reports that NWC generation did not succeed for the asset; the dialog is
        /// owned by the main AutoCAD window.
        /// </summary>
        private void RemindUserNWCIsAbsentWhenNecessary()
        {
            if (String.IsNullOrEmpty(m_publishContext.AssetBuilderContext.Associated3DModelPath) ||
                !System.IO.File.Exists(m_publishContext.AssetBuilderContext.Associated3DModelPath))
            {
                // NWC is not necessary as associated model doesn't exist or hasn't been set yet.
                return;
            }

            if (m_publishContext.AssetBuilderContext.IsNWCSuccessfullyGeneratedForAsset)
            {
                // NWC has been generated successfully already.
                return;
            }

            Autodesk.Windows.TaskDialog td = new Autodesk.Windows.TaskDialog()
            {
                Id = "Publish2dAsset.NoNWCOUT",
                MainIcon = Autodesk.Windows.TaskDialogIcon.TaskDialogIconWarning,
                CommonButtons = Autodesk.Windows.TaskDialogCommonButtons.Ok,
                WindowTitle = Resources.PublishAsset_Title,
                ContentText = Resources.PublishAsset_NWCFileIsNotGeneratedWarning,
                VerificationText = Resources.DontShowThisAgain,
                VerificationHandlerData = Resources.PublishAsset_Title,
                AllowDialogCancellation = true,
            };

            td.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
        }

        // Handle the progress dialog MVVM and communication
        private void PublishStarted(object sender, EventArgs e)
        {
            // Reset asset counter
            m_nAssetsProcessed = 0;

            // Each publish gets a fresh token source, and the progress view model is handed this
            // same source, so its cancellation and the checks in the callbacks observe one token.
            m_cancellationTokenSource = new CancellationTokenSource();

            m_publishContext.CancelToken = m_cancellationTokenSource.Token;

            // Set progress hooks
            m_publishContext.UpdateProgressStepLabel = UpdateProgressDialogStepLabel;

            m_publishContext.RunActionOnMainUIThread = RunActionOnUIThread;

            // we initializing the progress dialog task on a separate thread,
            //  therefore we need to save reference to the main UI thread
            // ATTENTION: Do not change the order of these two lines!
            this.uiThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            m_publishContext.StepForwardProgress = UpdateProgressDialog;

            m_publishContext.UpdateAssetsProgress = UpdateProgressDialogAssetsComplete;
            m_publishContext.EnablePublishCancel = EnablePublishCancel;

            // The event is created unsignalled before the thread starts, so callbacks made before
            // the window activates block in InvokeToProgressDialog instead of using a view model
            // that is not yet assigned.
            m_dialogReadyEvent = new System.Threading.ManualResetEventSlim();

            Thread thread = new Thread(ShowProgressDialog) { Name = "Publish Progress Thread" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            // Pass the surrent thread culture to the new thread culture
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start();
        }

        /// <summary>
        /// Runs on the progress thread. It builds the ProgressView window, sets TotalObjects to the
        /// context's asset count, and blocks in ShowModalWindow until CloseProgressDialog closes
        /// the window through this thread's dispatcher.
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
                    Title = Resources.PublishAsset_Title,
                    Content = progressView,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };

                m_progressDialog.Loaded += ProgressDialog_Loaded;
                m_progressDialog.Activated += ProgressDialog_Shown;
                m_progressDialog.Closing += ProgressDialog_Closing;

                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(m_progressDialog);

            }
            catch (InvalidOperationException)
            {
                // If the window cannot be shown, the dialog reference is cleared and the ready
                // event is signalled, so waiters proceed and later dispatches find no dialog and
                // do nothing.
                m_progressDialog = null;
                m_dialogReadyEvent.Set();
            }
        }

        /// <summary>
        /// The wait is skipped if the ready event was never created, and a null dialog reference
        /// means there is nothing to close.
        /// </summary>
        private void CloseProgressDialog()
        {
            if (m_dialogReadyEvent != null)
            {
                m_dialogReadyEvent.Wait();
            }

            if (m_progressDialog != null)
            {
                // The Closing handler cancels every close, so it is detached first (on the dialog's
                // thread) or Close would do nothing.
                InvokeToProgressDialog((() =>
                {
                    m_progressDialog.Closing -= ProgressDialog_Closing;
                    m_progressDialog.Close();
                }));

                // The reference is cleared after the synchronous Invoke returns, so later progress
                // callbacks find no dialog and skip their updates.
                m_progressDialog = null;
            }
        }

        private void ProgressDialog_Loaded(object sender, EventArgs e)
        {
            var hwnd = new WindowInteropHelper(m_progressDialog).Handle;

            // Removing close button
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        private void ProgressDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Disable closing.
            e.Cancel = true;
        }

        /// <summary>
        /// Readiness is signalled on the first activation and the handler then unsubscribes, so
        /// later activations do not touch the event.
        /// </summary>
        private void ProgressDialog_Shown(object sender, EventArgs e)
        {
            m_dialogReadyEvent.Set();
            m_progressDialog.Activated -= ProgressDialog_Shown;
        }

        /// <summary>
        /// Blocks until the dialog is ready, then copies the dialog reference once so a concurrent
        /// clear cannot null it between the check and the call. The action runs synchronously on
        /// the dialog's dispatcher; with no dialog, the action is dropped.
        /// </summary>
        private void InvokeToProgressDialog(Action func)
        {
            m_dialogReadyEvent.Wait();
            Window dialog = m_progressDialog;
            if (dialog != null)
            {
                dialog.Dispatcher.Invoke(func);
            }
        }

        private void UpdateProgressDialogStepLabel(string label)
        {
            lock (m_locker)
            {
                if (m_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                InvokeToProgressDialog(() => 
                {
                    m_progressVM.StepMessage = label;
                });
            }
        }

        private void RunActionOnUIThread(Action action)
        {
            this.uiThreadDispatcher.Invoke(action);
        }

        private void UpdateProgressDialog(double increaseRatio, object callbackData)
        {
            lock (m_locker)
            {
                if (m_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                InvokeToProgressDialog(() =>
                {
                    m_progressVM.StepProgressForward(increaseRatio);
                });
            }
        }

        private void UpdateProgressDialogAssetsComplete()
        {
            lock (m_locker)
            {
                if (m_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                // The counter is incremented before the dispatch, and the lambda reads the field
                // while the lock is still held, so the view model receives this call's value.
                ++m_nAssetsProcessed;

                InvokeToProgressDialog(() =>
                {
                    m_progressVM.NumObjectsComplete = m_nAssetsProcessed;
                });
            }
        }

        private void EnablePublishCancel(bool bEnableCancel)
        {
            lock (m_locker)
            {
                if (m_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                InvokeToProgressDialog(() =>
                {
                    m_progressVM.Cancellable = bEnableCancel;
                });
            }
        }
    }
}
