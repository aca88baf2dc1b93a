using System.Threading;
using System.Windows.Input;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    /// <summary>
    /// The progress window of the 3D model's validation: the name of the model file being validated, and the cancel that
    /// stops the validation at its next step.
    /// </summary>
    internal class Validate3dViewModel
    {
        public Validate3dViewModel()
        {
            CancelCommand = new RelayCommand(Cancel);
        }

        public string Associated3dFileName { get; set; }

        /// <summary>The source the validation's token comes from.</summary>
        public CancellationTokenSource CancelTokenSource { get; set; }

        public ICommand CancelCommand { get; }

        public void Cancel()
        {
            CancelTokenSource?.Cancel();
        }
    }
}
