using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetService.Utility
{
    /// <summary>
    /// A progress dialog shown while work runs: its title, its message and a bar (indeterminate when the work's length is
    /// not known). Shown modally it blocks its caller until it is closed; else it runs on a thread of its own, so the
    /// caller works on. It may be closed from any thread.
    /// </summary>
    public class ProgressBar : ObservableObject
    {
        readonly bool m_topmost;
        readonly object m_lock = new object();
        Window m_window;
        bool m_closed;
        Visibility m_showCancelButton = Visibility.Visible;
        bool m_isIndeterminate;

        public ProgressBar(string title, string message, bool topmost)
        {
            Title = title;
            Message = message;
            m_topmost = topmost;
        }

        public string Title { get; }

        public string Message { get; }

        /// <summary>Whether the dialog shows the button that closes it.</summary>
        public Visibility ShowCancelButton
        {
            get { return m_showCancelButton; }
            set { m_showCancelButton = value; OnPropertyChanged(nameof(ShowCancelButton)); }
        }

        public bool IsIndeterminate
        {
            get { return m_isIndeterminate; }
            set { m_isIndeterminate = value; OnPropertyChanged(nameof(IsIndeterminate)); }
        }

        /// <summary>Shows the dialog: modally (returning when it is closed) or on a thread of its own; not once it was closed.</summary>
        public void StartProgressDialog(bool modal = false)
        {
            if (modal)
            {
                CreateWindow()?.ShowDialog();
                return;
            }
            var shown = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                var window = CreateWindow();
                if (window != null)
                {
                    window.Closed += (sender, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    window.Show();
                }
                shown.Set();
                if (window != null) Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            shown.Wait();
        }

        /// <summary>Closes the dialog, from whichever thread; a dialog not shown yet is not shown.</summary>
        public void CloseProgressDialog()
        {
            Window window;
            lock (m_lock)
            {
                m_closed = true;
                window = m_window;
            }
            window?.Dispatcher.Invoke(() => window.Close());
        }

        Window CreateWindow()
        {
            var bar = new System.Windows.Controls.ProgressBar { Height = 16, Margin = new Thickness(0, 8, 0, 8) };
            bar.SetBinding(System.Windows.Controls.ProgressBar.IsIndeterminateProperty, new Binding(nameof(IsIndeterminate)));
            var cancel = new Button { Content = "Cancel", Width = 75, HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
            cancel.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(ShowCancelButton)));
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = Message });
            panel.Children.Add(bar);
            panel.Children.Add(cancel);
            lock (m_lock)
            {
                if (m_closed) return null;
                m_window = new Window
                {
                    Title = Title, Width = 360, SizeToContent = SizeToContent.Height, ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false, Topmost = m_topmost, WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    DataContext = this, Content = panel
                };
            }
            var window = m_window;
            cancel.Click += (sender, e) => window.Close();
            return window;
        }
    }
}
