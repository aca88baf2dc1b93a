using System;
using System.Windows.Input;

namespace Autodesk.Factory.Utils.Wpf.MvvmFoundation
{
    /// <summary>
    /// A command that runs an action, enabled while its condition holds (always, without one). Views ask again whether it
    /// can run whenever the input system suggests it.
    /// </summary>
    public class RelayCommand : ICommand
    {
        readonly Action m_execute;
        readonly Func<bool> m_canExecute;

        public RelayCommand(Action execute) : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            m_execute = execute ?? throw new ArgumentNullException(nameof(execute));
            m_canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { if (m_canExecute != null) CommandManager.RequerySuggested += value; }
            remove { if (m_canExecute != null) CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => m_canExecute == null || m_canExecute();

        public void Execute(object parameter) => m_execute();
    }
}
