using System.Windows;

namespace Autodesk.Factory.Core.Main
{
    /// <summary>Asks the user through a message box; the caller (a view model, a command) is the box's owner in name only.</summary>
    public class DialogService
    {
        public MessageBoxResult ShowMessageBox(object owner, string message, string caption, MessageBoxButton button,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None) =>
            MessageBox.Show(message, caption, button, icon, defaultResult);
    }

    /// <summary>The names of the messages the parts send each other through the messenger.</summary>
    public static class MessageTokens
    {
        public const string AddIndicatorContextMenuClicked = nameof(AddIndicatorContextMenuClicked);
        public const string DoFindInLibrary = nameof(DoFindInLibrary);
    }
}
