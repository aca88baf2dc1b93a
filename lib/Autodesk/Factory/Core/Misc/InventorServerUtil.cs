using System;
using System.Diagnostics;
using System.IO;

namespace Autodesk.Factory.Core.Misc
{
    /// <summary>
    /// The product's tools that run on the mechanical design program's server (they sit beside the product's assemblies),
    /// and the shared utilities folder that holds that server.
    /// </summary>
    public static class InventorServerUtil
    {
        static string ProductFolder => Path.GetDirectoryName(typeof(InventorServerUtil).Assembly.Location);

        public static string SharedUtilitiesLocation => ProductFolder;

        /// <summary>The tool that makes an asset's files from its drawing.</summary>
        public static string Asset2DCreatorExecutable => Path.Combine(ProductFolder, "Asset2DCreator.exe");

        /// <summary>The tool that updates an asset's links and reads its connector class.</summary>
        public static string InvAssetUpdateExecutable => Path.Combine(ProductFolder, "InvAssetUpdate.exe");

        static string ServerBinFolder => Path.Combine(SharedUtilitiesLocation, "Inventor Server", "bin");

        /// <summary>Puts the server's folder first in the PATH the process starts with (once: not again when it is first already).</summary>
        public static void MakeInventorServerBinFirstInPATH(ProcessStartInfo startInfo)
        {
            string path = startInfo.EnvironmentVariables["PATH"] ?? string.Empty;
            if (!path.StartsWith(ServerBinFolder, StringComparison.OrdinalIgnoreCase))
                startInfo.EnvironmentVariables["PATH"] = ServerBinFolder + Path.PathSeparator + path;
        }
    }
}
