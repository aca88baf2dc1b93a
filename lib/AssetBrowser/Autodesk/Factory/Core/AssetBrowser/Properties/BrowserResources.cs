using System.Globalization;
using System.Resources;

namespace Autodesk.Factory.Core.AssetBrowser.Properties
{
    /// <summary>The strings of the asset browser (BrowserResources.resx beside this file).</summary>
    public static class BrowserResources
    {
        static readonly ResourceManager s_manager = new ResourceManager("Autodesk.Factory.Core.AssetBrowser.Properties.BrowserResources", typeof(BrowserResources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string AssetMissingMessage_Caption => s_manager.GetString(nameof(AssetMissingMessage_Caption), Culture);
        public static string AssetMissingMessage_Message => s_manager.GetString(nameof(AssetMissingMessage_Message), Culture);
        public static string IDS_CLOUD_ASSETCHAIN_REFERENCED_FAMILY_DOWNLOADING_DETAIL => s_manager.GetString(nameof(IDS_CLOUD_ASSETCHAIN_REFERENCED_FAMILY_DOWNLOADING_DETAIL), Culture);
        public static string IDS_CLOUD_ASSETCHAIN_REFERENCED_FAMILY_NOT_READY_DETAIL => s_manager.GetString(nameof(IDS_CLOUD_ASSETCHAIN_REFERENCED_FAMILY_NOT_READY_DETAIL), Culture);
    }
}
