using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    internal partial class OptimizationIndicatorsWindow
    {
        /// <summary>The analysis result the window shows; it is the window's data context.</summary>
        internal OptimizationResultViewModel ViewModel
        {
            get { return DataContext as OptimizationResultViewModel; }
            set { DataContext = value; }
        }
    }
}
