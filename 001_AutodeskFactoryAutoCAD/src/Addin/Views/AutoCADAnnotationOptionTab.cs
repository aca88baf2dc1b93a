using System.Globalization;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.Settings;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// The add-in's annotation tab of the host's Options dialog: the text style asset annotations are made with (font
    /// and height) and where the annotation stands (on top of the asset or on the floor). OK and Apply put the values
    /// into the current annotation settings; Cancel leaves them.
    /// </summary>
    internal class AutoCADAnnotationOptionTab : UserControl
    {
        private readonly TextBox m_fontName;
        private readonly TextBox m_fontHeight;
        private readonly RadioButton m_onTop;
        private readonly RadioButton m_onFloor;

        public AutoCADAnnotationOptionTab()
        {
            AnnotationSettings settings = AnnotationSettings.CurrentSettings;

            m_fontName = new TextBox { Text = settings.AnnotationFontName, Width = 200 };
            m_fontHeight = new TextBox { Text = settings.AnnotationFontHeightValue.ToString(CultureInfo.CurrentCulture), Width = 200 };
            m_onTop = new RadioButton { Text = Resources.AnnotationOnTop, AutoSize = true, Checked = settings.VerticalAlignment == AnnotationVerticalAlignment.Top };
            m_onFloor = new RadioButton { Text = Resources.AnnotationOnFloor, AutoSize = true, Checked = settings.VerticalAlignment != AnnotationVerticalAlignment.Top };
            m_fontName.TextChanged += (sender, e) => this.SetDirty(true);
            m_fontHeight.TextChanged += (sender, e) => this.SetDirty(true);
            m_onTop.CheckedChanged += (sender, e) => this.SetDirty(true);

            var style = new TableLayoutPanel { ColumnCount = 2, AutoSize = true };
            style.Controls.Add(new Label { Text = Resources.AnnotationFontNameLabelText, AutoSize = true });
            style.Controls.Add(m_fontName);
            style.Controls.Add(new Label { Text = Resources.AnnotationFontHeightLabelText, AutoSize = true });
            style.Controls.Add(m_fontHeight);

            var position = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            position.Controls.Add(m_onTop);
            position.Controls.Add(m_onFloor);

            var page = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill };
            page.Controls.Add(new GroupBox { Text = Resources.AnnotationTextStyle, AutoSize = true, Controls = { style } });
            page.Controls.Add(new GroupBox { Text = Resources.AnnotationTextPositionAndAlignment, AutoSize = true, Controls = { position } });
            Controls.Add(page);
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
        /// An empty font name, or a height that is not a positive number, keeps the setting it would change.
        /// </summary>
        private void ApplyChanges()
        {
            AnnotationSettings settings = AnnotationSettings.CurrentSettings;
            if (!string.IsNullOrWhiteSpace(m_fontName.Text))
                settings.AnnotationFontName = m_fontName.Text.Trim();
            if (double.TryParse(m_fontHeight.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double height) && height > 0)
                settings.AnnotationFontHeightValue = height;
            settings.VerticalAlignment = m_onTop.Checked ? AnnotationVerticalAlignment.Top : AnnotationVerticalAlignment.Bottom;
        }

        public void OnCancel()
        {
        }

        public void OnHelp()
        {
            FactoryHelp.ShowHelp("FACTORYANNOTATIONOPTIONS");
        }
    }
}
