namespace Autodesk.Factory.Core.Settings
{
    /// <summary>The layer settings: whether placed assets are put on the layer their family names.</summary>
    public sealed class LayerSettings
    {
        public static LayerSettings CurrentSettings { get; } = new LayerSettings();

        public bool EnableAutomaticLayering { get; set; }
    }
}
