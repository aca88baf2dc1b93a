using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetService.Browser.ViewModels
{
    /// <summary>The content options: the asset library's folder and the Inventor project its libraries are resolved with; edits hold until submitted.</summary>
    public class CloudContentSettingViewModel : ObservableObject
    {
        readonly ContentSettings m_settings = new ContentSettings(ContentSettings.CurrentSettings);
        string m_libraryFolder = FactoryCore.AssetDataService.LibraryFolder;

        public string LibraryFolder
        {
            get { return m_libraryFolder; }
            set { m_libraryFolder = value; OnPropertyChanged(nameof(LibraryFolder)); }
        }

        public string InventorDocumentProjectForLibraries
        {
            get { return m_settings.InventorDocumentProjectForLibraries; }
            set { m_settings.InventorDocumentProjectForLibraries = value; OnPropertyChanged(nameof(InventorDocumentProjectForLibraries)); }
        }

        /// <summary>Takes the edits into the library and the current content settings.</summary>
        public void SubmitChanges()
        {
            FactoryCore.AssetDataService.LibraryFolder = m_libraryFolder;
            ContentSettings.UpdateContentSettings(m_settings);
        }
    }
}
