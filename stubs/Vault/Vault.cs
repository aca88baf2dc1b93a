// Stand-in for the document vault server: a folder holding the latest revision of each file under its path in the vault; none (nothing held) while nobody is signed in.
using System.IO;

namespace Vault
{
    public static class VaultServer
    {
        /// <summary>The folder standing for the vault's store; null while nobody is signed in.</summary>
        public static string StoreFolder { get; set; }

        /// <summary>The file of the latest revision of the path (relative to the vault's root); null when the vault holds none.</summary>
        public static string GetLatestRevision(string pathInVault)
        {
            if (string.IsNullOrEmpty(StoreFolder)) return null;
            var file = Path.Combine(StoreFolder, pathInVault);
            return File.Exists(file) ? file : null;
        }
    }
}
