/*
 * Code-behind for a WPF user control that holds no logic beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using winForms = System.Windows.Forms;
using BaseControl = Autodesk.Factory.AutoCAD.Addin.Views.ConnectorSettingView;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// Interaction logic for ConnectorSettingView.xaml
    /// </summary>
    public partial class ConnectorSettingView : UserControl
    {
        #region Constuctor

        public ConnectorSettingView()
        {
            // Builds the element tree declared in the paired XAML; without this call the control
            // would show none of that content.
            InitializeComponent();
        }

       
        #endregion
    }
}
