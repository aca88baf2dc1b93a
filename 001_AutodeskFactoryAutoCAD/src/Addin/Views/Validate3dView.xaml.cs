using System.Windows.Controls;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// Interaction logic for Validate3dView.xaml: the validation's progress, with its cancel button.
    /// </summary>
    public partial class Validate3dView : UserControl
    {
        internal Validate3dView(Validate3dViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
