using System;
using System.IO;

namespace Autodesk.Factory.Core.Main
{
    /// <summary>Where the product's shared files are installed: the common folder and the asset chaining styles in it.</summary>
    public static class FactoryCoreSettings
    {
        public static string FactorySuiteCommonPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Factory");

        /// <summary>Chaining styles for drawings in imperial measurement.</summary>
        public static string AssetChainingStyleFilePathANSI => Path.Combine(FactorySuiteCommonPath, "AssetChaining", "ChainingStyles_ANSI.xml");

        /// <summary>Chaining styles for drawings in metric measurement.</summary>
        public static string AssetChainingStyleFilePathISO => Path.Combine(FactorySuiteCommonPath, "AssetChaining", "ChainingStyles_ISO.xml");
    }
}
