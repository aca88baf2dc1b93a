using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Core.AssetService.Adapters;

namespace Autodesk.Factory.Core.AssetService.Objects
{
    /// <summary>Where a family of the online library stands: its files not here, being downloaded, or here.</summary>
    public enum LiveState { NotDownloaded, Downloading, LocalDownloaded, CloudFileDownloaded }

    /// <summary>
    /// A family of the online library. The library is a local folder here: the family is downloaded when its files are in
    /// it, and downloading finds them there or fails (leaving it not downloaded).
    /// </summary>
    [XmlRoot("Family")]
    public class ServerFamily : Family
    {
        Task m_download;

        /// <summary>How the family's library is reached.</summary>
        [XmlIgnore]
        public AssetDataAdapter DataAdapter { get; set; }

        /// <summary>The category of the library the family was published to.</summary>
        public string ServerCategoryPath { get; set; }

        /// <summary>The kind of target the family was published to.</summary>
        public PublishTargetType ServerTargetType { get; set; }

        [XmlIgnore]
        public LiveState LiveState
        {
            get
            {
                if (m_download != null && !m_download.IsCompleted) return LiveState.Downloading;
                return File.Exists(IsAssetChain ? ComponentFilePath : DwgFilePath) ? LiveState.LocalDownloaded : LiveState.NotDownloaded;
            }
        }

        /// <summary>Starts the download of the family's files (once at a time).</summary>
        public Task DownloadAsync()
        {
            if (m_download == null || m_download.IsCompleted)
                m_download = Task.Run(() => File.Exists(IsAssetChain ? ComponentFilePath : DwgFilePath));
            return m_download;
        }

        /// <summary>Waits until the download started last has ended.</summary>
        public void WaitDownloadAsyncComplete() => m_download?.Wait();
    }

    /// <summary>Sets the kinds of asset the browsers show for as long as it lives; disposing it puts back those shown before.</summary>
    public sealed class GlobalAssetFilterOverrider : System.IDisposable
    {
        readonly AssetDataFilter m_previous;

        public GlobalAssetFilterOverrider(AssetDataFilter filter)
        {
            m_previous = AssetDataService.AssetFilter;
            AssetDataService.AssetFilter = filter;
        }

        public void Dispose() => AssetDataService.AssetFilter = m_previous;
    }
}
