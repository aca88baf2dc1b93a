/*
 * Shows errors from core code as AutoCAD task dialogs owned by the host main window: one overload
 * only informs, and the other offers command-link buttons and returns the index of the one
 * clicked.
 */
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.FactoryHost;
using Autodesk.Windows;

namespace Autodesk.Factory.AutoCAD.Addin
{
    internal class TaskDialogErrorReporter : IErrorReporter
    {
        public void ReportError(string title, string message, string detail)
        {
            TaskDialog taskDialog = new TaskDialog();
            taskDialog.WindowTitle = title;
            taskDialog.MainInstruction = message;
            if (!string.IsNullOrEmpty(detail))
            {
                taskDialog.ContentText = detail;
            }
            taskDialog.Show(Host.HostApplicationUtility.MainWindowHandle);
        }

        public int ReportError(string title, string message, string detail, string[] buttonOptions, int defaultButton)
        {
            TaskDialog taskDialog = new TaskDialog();
            taskDialog.WindowTitle = title;
            taskDialog.MainInstruction = message;
            if (!string.IsNullOrEmpty(detail))
            {
                taskDialog.ContentText = detail;
            }
            // Each button's ID is its index in buttonOptions, so the returned value indexes that
            // array; buttonOptions must not be null.
            for (int i = 0; i < buttonOptions.Length; i++)
            {
                taskDialog.Buttons.Add(new TaskDialogButton(i, buttonOptions[i]));
            }
            taskDialog.DefaultButton = defaultButton;
            taskDialog.UseCommandLinks = true;
            // Starts at defaultButton, so the default is returned if no ButtonClicked notification
            // arrives. Example: with options {"Retry","Cancel"} and default 0, clicking Cancel
            // returns 1.
            int chosenbutton = defaultButton;
            taskDialog.Callback = (ActiveTaskDialog atd, TaskDialogCallbackArgs e, object sender) =>
            {
                if (e.Notification == TaskDialogNotification.ButtonClicked)
                {
                    chosenbutton = e.ButtonId;
                }
                return false;
            };
            taskDialog.Show(Host.HostApplicationUtility.MainWindowHandle);
            return chosenbutton;
        }
    }
}
