// Stand-in for the 3D asset viewer (a renderer): the control keeps the drawing file it is given and draws nothing; the preview view model keeps the asset it shows.
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace AdskAssetViewer
{
    /// <summary>The viewer control: shows the 3D view of a design web format file.</summary>
    public class AssetViewerUserControl : UserControl, IDisposable
    {
        /// <summary>The file shown; empty shows nothing.</summary>
        public string DwfFilePath { get; set; }

        /// <summary>Lets go of the file shown.</summary>
        public void Dispose()
        {
            DwfFilePath = null;
        }
    }
}

namespace AdskAssetViewerClr
{
    /// <summary>What the preview palette shows of an asset besides its 3D view.</summary>
    public class AssetPreviewViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The asset shown; null shows none.</summary>
        public object Asset { get; private set; }

        public void UpdateProperties(object asset)
        {
            Asset = asset;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Asset)));
        }
    }

    /// <summary>The preview palette's view: the viewer control over the preview view model.</summary>
    public class AssetPreviewView : UserControl
    {
        public AssetPreviewView(AssetPreviewViewModel viewModel)
        {
            DataContext = viewModel;
            Content = DwfPreviewControl = new AdskAssetViewer.AssetViewerUserControl();
        }

        public AdskAssetViewer.AssetViewerUserControl DwfPreviewControl { get; }
    }
}
