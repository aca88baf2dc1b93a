/*
 * Code-behind for a dialog that associates a 3D file. It binds an Associate3dViewModel, fills the
 * unit list from FactoryUnits.LengthUnitStrings, and sizes the window by whether the keep-original
 * option is shown. It loads a DWF preview only for an existing file. The button handlers pass
 * break-link and file selection to the view model, finalize the result on OK, and clear the
 * associated path on Cancel.
 */
using System.Windows;
using System.Windows.Input;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using System.IO;
using System.Linq;
using Autodesk.Factory.Core.Utilities;
using System.Windows.Controls;
namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// Interaction logic for Associate3dDialog.xaml
    /// </summary>
    public partial class Associate3dDialog : Window
    {
        #region Constructors

        internal Associate3dDialog(Associate3dViewModel vm)
        {
            InitializeComponent();

            ViewModel = vm;

            unitComboBox.ItemsSource = FactoryUnits.LengthUnitStrings.ToList();

            if (vm.ShowKeepOriginal3D)
            {
                // The window is 118 units taller (430 versus 312) when ShowKeepOriginal3D is set.
                this.Associate3DWindow.Height = 430d;
            }
            else
            {
                this.Associate3DWindow.Height = 312d;
            }

            //this is very slow function, don't download the file if the file does not exist
            if (File.Exists(vm.DWFFilePath))
            {
                // When the file is missing, the viewer keeps whatever DwfFilePath it already had,
                // and no load is attempted.
                assetViewer.DwfFilePath = vm.DWFFilePath;
            }

        }

        #endregion

        #region Properties

        internal Associate3dViewModel ViewModel
        {
            get
            {
                // This is a hard cast, unlike the "as" used in other dialogs, so a DataContext of
                // another type throws InvalidCastException instead of yielding null.
                return (Associate3dViewModel)DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        #endregion

        #region Event Handlers

        private void OnBreakLink(object sender, RoutedEventArgs e)
        {
            ViewModel.BreakLink();
        }

        private void OnSelect(object sender, RoutedEventArgs e)
        {
            ViewModel.PromptToSelectFile();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // PolishResult runs before DialogResult is set, so the view model is final by the time
            // the caller sees the dialog closed with true.
            ViewModel.PolishResult();
            this.DialogResult = true;
            this.Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            // Clearing the path means a caller reading the view model after a cancel finds no
            // association, even if a file had been selected.
            ViewModel.Associated3dPath = null;
            this.Close();
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FactoryHelp.ShowHelp("FACT_ASSOCIATE3D");
        }

        #endregion
    }
}
