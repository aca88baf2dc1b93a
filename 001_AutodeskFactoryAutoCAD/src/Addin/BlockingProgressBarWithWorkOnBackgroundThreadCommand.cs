using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.Core.AssetService.Utility;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Base class for commands that:
    /// - Runs a blocking modal progress bar while running heavy work in another thread, so as to avoid getting ACCoreX unhandled exceptions due to it not being thread-safe.
    /// </summary>
    internal abstract class BlockingProgressBarWithWorkOnBackgroundThreadCommand : AddinCommand
    {
        private ProgressBar progressBar;

        public BlockingProgressBarWithWorkOnBackgroundThreadCommand(string internalName)
        {
        }

        /// <summary>
        /// Executes this instance
        /// </summary>
        protected override void OnExecute(Document document)
        {
            if (!OnExecuteOnMainThreadBeforeBackgroundWork(document))
                return;

            // The window is created before the task starts, because DoBackgroundWork closes it
            // when it finishes.
            progressBar = new ProgressBar(this.ProgressBarTitle, this.ProgressBarProcessingMessage, true)
            {
                ShowCancelButton = Visibility.Collapsed,
                IsIndeterminate = true,
            };

            // Only OnExecuteBackgroundWork runs off the main thread. The before and after hooks
            // stay on the calling thread.
            var backgroundWorkTask = new Task(DoBackgroundWork);
            backgroundWorkTask.Start();

            // This one is blocking
            progressBar.StartProgressDialog(true);

            try
            {
                // The dialog can close before the task reaches a final state. This loop waits and
                // pumps messages until the status is RanToCompletion, Canceled or Faulted,
                // checking every 100 ms.
                while (backgroundWorkTask.Status != TaskStatus.RanToCompletion &&
                       backgroundWorkTask.Status != TaskStatus.Canceled &&
                       backgroundWorkTask.Status != TaskStatus.Faulted)
                {
                    Thread.Sleep(100);      // Let the ProgressBar window to close
                    System.Windows.Forms.Application.DoEvents();
                }

                // Background failures come back to this thread here. Once they are raised, the
                // after-work hook is skipped and OnException decides whether to rethrow.
                backgroundWorkTask.PropagateExceptions();
                OnExecuteOnMainThreadAfterBackgroundWork(document);
            }
            catch (Exception ex)
            {
                // When OnException returns false, the exception is rethrown to
                // AddinCommand.Execute, which writes it out.
                if (!OnException(ex))
                    throw;
            }
        }

        /// <summary>
        /// The finally block makes sure the blocking dialog closes even when the work throws.
        /// Without it, the main thread would stay stuck in StartProgressDialog.
        /// </summary>
        private void DoBackgroundWork()
        {
            try
            {
                // Your background work here
                OnExecuteBackgroundWork();
            }
            finally
            {
                // Close the ProgressBar window
                if (this.progressBar != null)
                    this.progressBar.CloseProgressDialog();
            }
        }

        protected abstract bool OnExecuteOnMainThreadBeforeBackgroundWork(Document document);
        protected abstract void OnExecuteOnMainThreadAfterBackgroundWork(Document document);
        protected abstract void OnExecuteBackgroundWork();


        protected abstract bool OnException(Exception ex);
        protected abstract string ProgressBarTitle { get; }
        protected abstract string ProgressBarProcessingMessage { get; }
    }
}
