// Stand-in for the host's dialogs (part 001's needs): no window; a task dialog writes its text to the command line and
// answers with its default button, a file dialog asks for the file name on the command line (an empty answer cancels).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CadHost;

namespace Autodesk.Windows
{
    public class TaskDialogButton
    {
        public TaskDialogButton(int id, string text) { Id = id; Text = text; }
        public int Id { get; }
        public string Text { get; }
    }

    public enum TaskDialogNotification { ButtonClicked = 2 }

    public class TaskDialogCallbackArgs : EventArgs
    {
        internal TaskDialogCallbackArgs(TaskDialogNotification notification, int buttonId) { Notification = notification; ButtonId = buttonId; }
        public TaskDialogNotification Notification { get; }
        public int ButtonId { get; }
    }

    /// <summary>The task dialog while it is shown.</summary>
    public class ActiveTaskDialog
    {
        internal ActiveTaskDialog(TaskDialog dialog) { Dialog = dialog; }
        public TaskDialog Dialog { get; }
    }

    /// <summary>Told of what happens in the shown dialog; true keeps a clicked dialog open.</summary>
    public delegate bool TaskDialogCallback(ActiveTaskDialog dialog, TaskDialogCallbackArgs e, object sender);

    public partial class TaskDialog
    {
        public string WindowTitle { get; set; }
        public string MainInstruction { get; set; }
        public string ContentText { get; set; }
        public List<TaskDialogButton> Buttons { get; } = new List<TaskDialogButton>();
        public int DefaultButton { get; set; }
        public bool UseCommandLinks { get; set; }
        public TaskDialogCallback Callback { get; set; }

        /// <summary>Writes the dialog's text and buttons (the default one marked) to the command line, then clicks the
        /// default button.</summary>
        public void Show(IntPtr owner)
        {
            foreach (var line in new[] { WindowTitle, MainInstruction, ContentText }.Where(l => !string.IsNullOrEmpty(l))) Console.WriteLine(line);
            foreach (var button in Buttons) Console.WriteLine((button.Id == DefaultButton ? "> " : "  ") + button.Text);
            Callback?.Invoke(new ActiveTaskDialog(this), new TaskDialogCallbackArgs(TaskDialogNotification.ButtonClicked, DefaultButton), null);
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>Asks on the command line for the name of a file to open.</summary>
    public class OpenFileDialog
    {
        [Flags]
        public enum OpenFileDialogFlags { DoNotTransferRemoteFiles = 0x2000 }

        readonly string m_title;

        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialogFlags flags) { m_title = title; }

        public string Filename { get; private set; }

        public System.Windows.Forms.DialogResult ShowDialog() => FileDialog.Ask(m_title, name => Filename = name);
    }

    /// <summary>Asks on the command line for the name of a file to save to.</summary>
    public class SaveFileDialog
    {
        [Flags]
        public enum SaveFileDialogFlags { DoNotTransferRemoteFiles = 0x2000 }

        readonly string m_title;

        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialogFlags flags) { m_title = title; }

        public string Filename { get; private set; }

        public System.Windows.Forms.DialogResult ShowDialog() => FileDialog.Ask(m_title, name => Filename = name);
    }

    static class FileDialog
    {
        internal static System.Windows.Forms.DialogResult Ask(string title, Action<string> setName)
        {
            var name = CommandLine.Prompt(title + ": ");
            if (string.IsNullOrEmpty(name)) return System.Windows.Forms.DialogResult.Cancel;
            setName(name);
            return System.Windows.Forms.DialogResult.OK;
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>The reference being edited in place: none in the stand-in, which has no such edit.</summary>
        public static string GetRefEditName() => "";
    }
}

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>The rollover tooltip of a name and its details; no window, just its text and whether it is open.</summary>
    public class NameDescriptionToolTip
    {
        object m_titleAlignment;
        bool m_open;

        public string Title { get; set; }
        public string Details { get; set; }
        public bool TitleIsBold { get; set; }
        public bool ShowDetails { get; set; }
        public bool ShowSeparator { get; set; }
        public TextAlignment TitleAlignment { get => m_titleAlignment is TextAlignment a ? a : TextAlignment.Left; set => m_titleAlignment = value; }

        public void Show() => m_open = true;
        public bool IsOpen() => m_open;
        public void Close(bool immediately) => m_open = false;
    }
}
