using System;

namespace Autodesk.Factory.Core.Main
{
    public static partial class FactoryCore
    {
        /// <summary>The version of the product's files as this release writes them (the product's version, 24.1).</summary>
        public static Version CurrentFileFormatVersion { get; } = new Version(24, 1);
    }

    public static class VersionExtensions
    {
        /// <summary>The version as a property value holds it: major and minor ("24.1").</summary>
        public static string ToPropertyString(this Version version) => version.ToString(2);
    }
}
