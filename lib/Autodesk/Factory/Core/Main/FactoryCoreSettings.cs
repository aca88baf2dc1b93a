using System;
using System.IO;
using Microsoft.Win32;

namespace Autodesk.Factory.Core.Main
{
    /// <summary>Where the product's shared files are installed: the common folder and the asset chaining styles in it.</summary>
    public static class FactoryCoreSettings
    {
        public static string FactorySuiteCommonPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Factory");

        /// <summary>The product's own data files shipped with it (the factory data workbook template): the folder its assemblies are installed in.</summary>
        public static string FactorySuiteAppDataPath => Path.GetDirectoryName(new Uri(typeof(FactoryCoreSettings).Assembly.CodeBase).LocalPath);

        /// <summary>Whether the product offers to send its process to the simulation program (a setting in HKEY_CURRENT_USER\Software\Autodesk\Factory; off by default).</summary>
        public static bool EnableProcessSimulationIntegration =>
            Registry.GetValue(@"HKEY_CURRENT_USER\Software\Autodesk\Factory", nameof(EnableProcessSimulationIntegration), 0) is int value && value != 0;

        /// <summary>Chaining styles for drawings in imperial measurement.</summary>
        public static string AssetChainingStyleFilePathANSI => Path.Combine(FactorySuiteCommonPath, "AssetChaining", "ChainingStyles_ANSI.xml");

        /// <summary>Chaining styles for drawings in metric measurement.</summary>
        public static string AssetChainingStyleFilePathISO => Path.Combine(FactorySuiteCommonPath, "AssetChaining", "ChainingStyles_ISO.xml");
    }
}
