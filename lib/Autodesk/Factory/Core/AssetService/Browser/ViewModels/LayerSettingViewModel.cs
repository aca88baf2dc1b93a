using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetService.Browser.ViewModels
{
    /// <summary>The layer options: automatic layering of placed assets; the edit holds until submitted.</summary>
    public class LayerSettingViewModel : ObservableObject
    {
        bool m_enableAutomaticLayering = LayerSettings.CurrentSettings.EnableAutomaticLayering;

        public bool EnableAutomaticLayering
        {
            get { return m_enableAutomaticLayering; }
            set { m_enableAutomaticLayering = value; OnPropertyChanged(nameof(EnableAutomaticLayering)); }
        }

        /// <summary>Takes the edit into the current layer settings.</summary>
        public void SubmitChanges()
        {
            LayerSettings.CurrentSettings.EnableAutomaticLayering = m_enableAutomaticLayering;
        }
    }
}
