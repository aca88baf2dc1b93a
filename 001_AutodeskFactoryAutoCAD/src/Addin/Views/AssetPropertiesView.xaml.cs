/*
 * Code-behind for an asset properties dialog. It uses an AssetBlockViewModel as its DataContext,
 * sets DialogResult from the OK and Cancel buttons, and opens the asset properties help topic.
 * While it is being built, it strips leading asterisks from the Summary and BOM tab headers when
 * the matching property view models are read-only.
 */
using System.Windows;
using System.Windows.Input;
using Autodesk.Factory.Core.AssetPublish.ViewModels;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using System;
using System.Windows.Controls;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// Interaction logic for AssetPropertiesView.xaml
    /// </summary>
    public partial class AssetPropertiesView : Window
    {
        #region Constructors

        internal AssetPropertiesView(AssetBlockViewModel vm)
        {
            InitializeComponent();
            // The view model has to be assigned before the header reset, because that method reads
            // it back through DataContext.
            this.ViewModel = vm;

            this.ResetDefinitionPropertyTabHeader();
        }

        #endregion

        #region Properties

        internal AssetBlockViewModel ViewModel
        {
            get
            {
                // The "as" cast yields null when DataContext holds another type, and
                // ResetDefinitionPropertyTabHeader returns early in that case.
                return DataContext as AssetBlockViewModel;
            }
            private set
            {
                DataContext = value;
            }
        }

        #endregion

        #region Event Handlers

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, so no explicit Close
            // call is needed.
            this.DialogResult = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FactoryHelp.ShowHelp("FACT_ASSETPROPERTIES");
        }

        #endregion

        /// <summary>
        /// When a definition property tab is read only, remove the leading * from its Tab Header.
        /// </summary>
        private void ResetDefinitionPropertyTabHeader()
        {
            if (ViewModel == null)
            {
                return;
            }

            //Asset summary property tab
            if (this.ViewModel.SummaryPropertiesViewModel.IsReadOnly)
            {
                string header = this.SummaryTab.Header.ToString();
                // TrimStart removes every leading asterisk, so "**Summary" becomes "Summary". A
                // header with no asterisk is left unchanged.
                this.SummaryTab.Header = header.TrimStart('*');
            }

            //BOM summary property tab
            if (this.ViewModel.BOMPropertiesViewModel.IsReadOnly)
            {
                string header = this.BOMTab.Header.ToString();
                this.BOMTab.Header = header.TrimStart('*');
            }
        }
    }
}
