using System.Windows;
using System.Windows.Controls;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// The window of a document's machine utilization analysis: an indicator for each station analysed, over the
    /// analysis result it shares with the document's other indicator windows.
    /// </summary>
    internal sealed class MachineUtilizationWindow : Window
    {
        private readonly StackPanel m_stationIndicators = new StackPanel();

        public MachineUtilizationWindow(FactoryDocument factoryDocument)
        {
            FactoryDocument = factoryDocument;
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = m_stationIndicators;
        }

        public FactoryDocument FactoryDocument { get; }

        internal OptimizationResultViewModel ViewModel
        {
            get { return DataContext as OptimizationResultViewModel; }
            set { DataContext = value; }
        }

        /// <summary>Takes every station's indicator out of the window.</summary>
        public void RemoveStationIndicators()
        {
            m_stationIndicators.Children.Clear();
        }
    }
}
