// Stand-in for the host's task dialog (part 001's publishing needs): its icon, common buttons, the "don't show again"
// check box and its id; nothing is shown, the dialog writes its text and answers with its default button.
namespace Autodesk.Windows
{
    public enum TaskDialogIcon { None, Information, TaskDialogIconWarning }

    [System.Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1 }

    public partial class TaskDialog
    {
        /// <summary>The dialog's name, under which "don't show again" is kept.</summary>
        public string Id { get; set; }
        public TaskDialogIcon MainIcon { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        /// <summary>The text of the "don't show again" check box.</summary>
        public string VerificationText { get; set; }
        /// <summary>What the verification handler is handed.</summary>
        public object VerificationHandlerData { get; set; }
        /// <summary>Whether Esc or the close box may dismiss the dialog.</summary>
        public bool AllowDialogCancellation { get; set; }
    }
}
