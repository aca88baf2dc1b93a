/*
 * Hosts three WPF settings views (cloud content, layer and connector) inside a WinForms user
 * control that serves as an options tab, stacked vertically in an element host. Each view's
 * DataContext is taken as its view model, and a property change on any of them calls
 * SetDirty(true) on the tab. Apply and OK both submit the changes of all three view models, Cancel
 * does nothing, and Help opens a fixed help topic.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using Autodesk.Factory.Core.AssetService.Browser.Views;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using System.Windows.Controls;
using Autodesk.Factory.Core.Wpf.Utils;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    internal partial class AutoCADContentOptionTab : System.Windows.Forms.UserControl
    {
        private CloudContentSettingViewModel CloudSettingVM { get; set; }
        private ConnectorSettingViewModel ConnectorSettingVM { get; set; }
        private LayerSettingViewModel LayerSettingVM { get; set; }

        public AutoCADContentOptionTab()
        {
            InitializeComponent();

            // When NativeMethods.IsAppThemed returns true, the designer's system control
            // background is replaced with white.
            if (NativeMethods.IsAppThemed())
            {
                this.BackColor = Color.White;
            }

            AddWPFComponent();
        }

        private void AddWPFComponent()
        {
            CloudContentSettingView cloudView = new CloudContentSettingView();
            // The cast expects the view to have set its DataContext to this view model type;
            // another type throws InvalidCastException, and null makes the next line throw
            // NullReferenceException.
            CloudSettingVM = (CloudContentSettingViewModel)cloudView.DataContext;
            CloudSettingVM.PropertyChanged += CloudSettingVM_PropertyChanged;

            LayerSettingView layerView = new LayerSettingView();
            LayerSettingVM = (LayerSettingViewModel)layerView.DataContext;
            LayerSettingVM.PropertyChanged += LayerSettingVM_PropertyChanged;

            ConnectorSettingView ConnectorView = new ConnectorSettingView();
            ConnectorSettingVM = (ConnectorSettingViewModel)ConnectorView.DataContext;
            ConnectorSettingVM.PropertyChanged += ConnectorSettingVM_PropertyChanged;

            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = System.Windows.Controls.Orientation.Vertical;
            // The order of addition sets the top-to-bottom order: cloud, then layer, then
            // connector.
            stackPanel.Children.Add(cloudView);
            stackPanel.Children.Add(layerView);
            stackPanel.Children.Add(ConnectorView);
            this.Controls.Add(WinFormsUtils.CreateElementHost(stackPanel));
        }

        /// <summary>
        /// Any property change marks the tab dirty, whatever the property name; all three handlers
        /// behave the same.
        /// </summary>
        void ConnectorSettingVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetDirty(true);
        }

        void CloudSettingVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetDirty(true);
        }

        void LayerSettingVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetDirty(true);
        }

        public void OnApply()
        {
            ApplyChanges();
        }

        public void OnOk()
        {
            ApplyChanges();
        }

        private void ApplyChanges()
        {
            // Submission runs cloud, connector, layer, which differs from the display order; if
            // one call throws, the later ones do not run.
            CloudSettingVM.SubmitChanges();
            ConnectorSettingVM.SubmitChanges();
            LayerSettingVM.SubmitChanges();
        }

        /// <summary>
        /// Nothing is reverted here, so unsubmitted edits simply stay in the view models.
        /// </summary>
        public void OnCancel()
        {
        }

        public void OnHelp()
        {
            FactoryHelp.ShowHelp("FACTORYASSETOPTIONS");
        }
    }
}
