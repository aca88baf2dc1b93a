using System.Collections.ObjectModel;
using System.Windows.Input;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.Browser
{
    /// <summary>
    /// An item of a browser's context menu: its text and command, a check mark where it is checkable, and the help shown
    /// for it (always, or only while its command can't run).
    /// </summary>
    public class ContextMenuViewModel : ObservableObject
    {
        bool m_isChecked;

        public ContextMenuViewModel(string header, ICommand command, bool isCheckable, bool isChecked, bool helpOnlyWhenDisabled, string helpInformation)
        {
            Header = header;
            Command = command;
            IsCheckable = isCheckable;
            m_isChecked = isChecked;
            HelpOnlyWhenDisabled = helpOnlyWhenDisabled;
            HelpInformation = helpInformation;
        }

        public string Header { get; }

        public ICommand Command { get; }

        public bool IsCheckable { get; }

        public bool IsChecked
        {
            get => m_isChecked;
            set
            {
                if (m_isChecked == value) return;
                m_isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public bool HelpOnlyWhenDisabled { get; }

        public string HelpInformation { get; }
    }

    /// <summary>The items of a context menu, in the order shown.</summary>
    public class ContextMenuItemCollection : ObservableCollection<ContextMenuViewModel>
    {
        public void Add(string header, ICommand command, string helpInformation = "", bool helpOnlyWhenDisabled = false) =>
            Add(new ContextMenuViewModel(header, command, false, false, helpOnlyWhenDisabled, helpInformation));
    }
}
