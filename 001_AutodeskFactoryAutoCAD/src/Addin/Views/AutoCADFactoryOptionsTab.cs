using System;
using System.Windows.Forms;
using System.Windows.Interop;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime.Preferences;
using Autodesk.Factory.AutoCAD.ViewModels;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// The add-in's tab of the host's Options dialog: the selection mode, and a button for each set of default values
    /// (stations, shifts, jobs, operations, transportation, indicators) that opens its dialog over the tab's view model.
    /// The edits are kept by the view model until OK or Apply saves them, to the drawing and the application.
    /// </summary>
    internal class AutoCADFactoryOptionsTab : UserControl
    {
        private readonly FactoryOptionTabViewModel m_viewModel;
        private readonly RadioButton m_topDown;
        private readonly RadioButton m_bottomUp;
        private bool m_defaultsChanged;

        public AutoCADFactoryOptionsTab(Document doc)
        {
            m_viewModel = new FactoryOptionTabViewModel(doc);

            m_topDown = new RadioButton { Text = Resources.Options_TopDown, AutoSize = true };
            m_bottomUp = new RadioButton { Text = Resources.Options_BottomUp, AutoSize = true };
            if (FactoryApplication.AppPreferences.SelectionMode == FactorySelectionMode.BottomUp)
                m_bottomUp.Checked = true;
            else
                m_topDown.Checked = true;
            m_topDown.CheckedChanged += (sender, e) => this.SetDirty(true);

            var selection = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            selection.Controls.Add(m_topDown);
            selection.Controls.Add(m_bottomUp);

            var defaults = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            AddDefaultsButton(defaults, Resources.OptionTab_StationDefault, () => new AutoCADFactoryOptionsStation(m_viewModel));
            AddDefaultsButton(defaults, Resources.OptionTab_ShiftDefault, () => new AutoCADFactoryOptionsShift(m_viewModel));
            AddDefaultsButton(defaults, Resources.OptionTab_JobDefault, () => new AutoCADFactoryOptionsJob(m_viewModel));
            AddDefaultsButton(defaults, Resources.OptionTab_OperationDefault, () => new AutoCADFactoryOptionsOperation(m_viewModel), EditingDataType.OperationType);
            AddDefaultsButton(defaults, Resources.OptionTab_TransportationDefault, () => new AutoCADFactoryOptionsTransportation(m_viewModel), EditingDataType.TransportationType);
            AddDefaultsButton(defaults, Resources.OptionTab_IndicatorDefault, () => new AutoCADFactoryOptionsIndicator(m_viewModel));

            var page = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill };
            page.Controls.Add(new GroupBox { Text = Resources.Options_SelectionLabel, AutoSize = true, Controls = { selection } });
            page.Controls.Add(new GroupBox { Text = Resources.OptionsTab_DefaultValues, AutoSize = true, Controls = { defaults } });
            Controls.Add(page);
        }

        /// <summary>
        /// The dialog edits the view model's values; its OK keeps them for the tab's OK or Apply, its Cancel drops every
        /// edit not applied yet.
        /// </summary>
        private void AddDefaultsButton(Control parent, string text, Func<System.Windows.Window> createDialog, EditingDataType? editingDataType = null)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) =>
            {
                if (editingDataType.HasValue)
                    m_viewModel.CurrentEditingDataType = editingDataType.Value;
                System.Windows.Window dialog = createDialog();
                new WindowInteropHelper(dialog).Owner = Handle;
                if (dialog.ShowDialog() == true)
                {
                    m_defaultsChanged = true;
                    this.SetDirty(true);
                }
                else
                {
                    m_viewModel.RollbackChangeToFactoryPreferences();
                }
            };
            parent.Controls.Add(button);
        }

        public void OnOk()
        {
            ApplyChanges();
        }

        public void OnApply()
        {
            ApplyChanges();
        }

        /// <summary>
        /// Changed defaults go into the drawing, which becomes a factory drawing for them if it was not one; the
        /// selection mode and the application's preferences are saved in any case.
        /// </summary>
        private void ApplyChanges()
        {
            FactoryApplication.AppPreferences.SelectionMode = m_bottomUp.Checked ? FactorySelectionMode.BottomUp : FactorySelectionMode.TopDown;
            m_viewModel.UpdateAutoCADFactoryPreferences(m_defaultsChanged);
            m_viewModel.RefreshOptimizationResult();
            m_defaultsChanged = false;
        }

        /// <summary>
        /// Edits not applied are dropped.
        /// </summary>
        public void OnCancel()
        {
            m_viewModel.RollbackChangeToFactoryPreferences();
        }

        public void OnHelp()
        {
            FactoryHelp.ShowHelp("FACTORYOPTIONS");
        }
    }
}
