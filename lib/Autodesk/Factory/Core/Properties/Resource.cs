/*
 * Serves the core's localized strings from one embedded string table, looked up again at each read
 * in the culture held in Culture, and gives small bitmaps for buttons. StringResources reads
 * through the same manager and culture as Resource, so one Culture setting governs both classes.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Autodesk.Factory.Core.Properties
{
    /// <summary>The strings of the product's core (Resource.resx beside this file).</summary>
    public static class Resource
    {
        /// <summary>
        /// The base name must match the embedded table's manifest name, or lookups throw
        /// MissingManifestResourceException. The manager is internal so that StringResources shares
        /// this one manager rather than loading a second.
        /// </summary>
        internal static readonly ResourceManager s_manager = new ResourceManager("Autodesk.Factory.Core.Properties.Resource", typeof(Resource).Assembly);

        /// <summary>
        /// Null means the thread's current UI culture. Each getter passes this value at every read,
        /// so setting it changes every string read afterwards, including the tooltips.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each key is the property's own name through nameof, so renaming a property changes the
        /// key it looks up. A key absent from the table yields null rather than an error.
        /// </summary>
        public static string Annotation_AssetTag => s_manager.GetString(nameof(Annotation_AssetTag), Culture);
        public static string Annotation_Descriptor_Tag => s_manager.GetString(nameof(Annotation_Descriptor_Tag), Culture);
        public static string Annotation_Extended_AssetTag => s_manager.GetString(nameof(Annotation_Extended_AssetTag), Culture);
        public static string Annotation_Extended_Descriptor => s_manager.GetString(nameof(Annotation_Extended_Descriptor), Culture);
        public static string ExportProperties_EmptyInstances_Warning => s_manager.GetString(nameof(ExportProperties_EmptyInstances_Warning), Culture);
        public static string ExportProperties_Title => s_manager.GetString(nameof(ExportProperties_Title), Culture);
        public static string IDS_FACTORY_CONTEXTMENU_ADD => s_manager.GetString(nameof(IDS_FACTORY_CONTEXTMENU_ADD), Culture);
        public static string IDS_FACTORY_CONTEXTMENU_COPY => s_manager.GetString(nameof(IDS_FACTORY_CONTEXTMENU_COPY), Culture);
        public static string IDS_FACTORY_CONTEXTMENU_CREATE => s_manager.GetString(nameof(IDS_FACTORY_CONTEXTMENU_CREATE), Culture);
        public static string IDS_FACTORY_CONTEXTMENU_DELETE => s_manager.GetString(nameof(IDS_FACTORY_CONTEXTMENU_DELETE), Culture);
        public static string IDS_FACTORY_CONTEXTMENU_EDIT => s_manager.GetString(nameof(IDS_FACTORY_CONTEXTMENU_EDIT), Culture);
        public static string IDS_FACTORY_CONTEXTMENU_RENAME => s_manager.GetString(nameof(IDS_FACTORY_CONTEXTMENU_RENAME), Culture);
        public static string ImportProperties_Info_Message => s_manager.GetString(nameof(ImportProperties_Info_Message), Culture);
        public static string ImportProperties_Title => s_manager.GetString(nameof(ImportProperties_Title), Culture);
        public static string InsertAssetGroup_InvalidFile => s_manager.GetString(nameof(InsertAssetGroup_InvalidFile), Culture);
        public static string InsertAssetGroup_Title => s_manager.GetString(nameof(InsertAssetGroup_Title), Culture);
        public static string Layer => s_manager.GetString(nameof(Layer), Culture);
        public static string PropertyReport_FileNamePostfix => s_manager.GetString(nameof(PropertyReport_FileNamePostfix), Culture);
        public static string RefreshAssets_AllUpToDate => s_manager.GetString(nameof(RefreshAssets_AllUpToDate), Culture);
        public static string RefreshAssets_Title => s_manager.GetString(nameof(RefreshAssets_Title), Culture);
        public static string SyncNavisworks => s_manager.GetString(nameof(SyncNavisworks), Culture);

        // The button images: one blank placeholder each (the product's images are not part of this repository).
        public static Bitmap measure => new Bitmap(16, 16);
        /// <summary>
        /// Each read makes a new 16 by 16 Bitmap, so two reads give two distinct objects, each
        /// holding its own GDI handle for the caller to dispose.
        /// </summary>
        public static Bitmap measure_Dark => new Bitmap(16, 16);
        public static Bitmap refreshIcon => new Bitmap(16, 16);
        public static Bitmap refreshIcon_Dark => new Bitmap(16, 16);
    }

    /// <summary>The tooltips of the browsers' context menus (in Resource.resx).</summary>
    public static class StringResources
    {
        /// <summary>
        /// These are read through Resource's manager and Culture, so they follow the same rules:
        /// the key is the property name, and a missing key gives null.
        /// </summary>
        public static string ResourceBrowser_CreateStationTooltip => Resource.s_manager.GetString(nameof(ResourceBrowser_CreateStationTooltip), Resource.Culture);
        public static string ResourceBrowser_PropertiesTooltip => Resource.s_manager.GetString(nameof(ResourceBrowser_PropertiesTooltip), Resource.Culture);
        public static string ResourceBrowser_ResourceRedefinedTooltip => Resource.s_manager.GetString(nameof(ResourceBrowser_ResourceRedefinedTooltip), Resource.Culture);
    }
}
