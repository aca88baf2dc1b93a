namespace Autodesk.Factory.Core.AssetService.Objects
{
    /// <summary>The host program the asset browser works for, set before the browser is built.</summary>
    public static class ActiveVariants
    {
        public static string CurrentAppType { get; set; }
    }

    /// <summary>An asset the browser hands on with the variant chosen in it.</summary>
    public class AssetVariantContext
    {
        public AssetVariantContext(Family family, string activeVariantName)
        {
            Family = family;
            ActiveVariantName = activeVariantName;
        }

        public Family Family { get; }

        public string ActiveVariantName { get; }
    }
}
