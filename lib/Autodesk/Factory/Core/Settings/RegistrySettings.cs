using Microsoft.Win32;

namespace Autodesk.Factory.Core.Settings
{
    /// <summary>The product's settings kept in the registry (HKEY_CURRENT_USER\Software\Autodesk\Factory).</summary>
    public static class RegistrySettings
    {
        const string KeyName = @"HKEY_CURRENT_USER\Software\Autodesk\Factory";

        /// <summary>The release the product is named by (its assembly version when the registry names none).</summary>
        public static string ReleaseName =>
            Registry.GetValue(KeyName, nameof(ReleaseName), null) as string ?? typeof(RegistrySettings).Assembly.GetName().Version.ToString(2);

        /// <summary>Whether the 2D view of a published asset is taken from its block's geometry rather than from its 3D model.</summary>
        public static bool UseBlockGeometryFor2dPublish() => Registry.GetValue(KeyName, nameof(UseBlockGeometryFor2dPublish), 0) is int value && value != 0;
    }
}
