using System;
using System.IO;
using System.Linq;
using Autodesk.Factory.DataManagement;
using Vault;

namespace Autodesk.Factory.FileManagementSystem.Common
{
    public static partial class FactoryFileManagementSystem
    {
        public const string DataFileExtension = ".LayoutData";

        /// <summary>The data file of a layout: beside the drawing, under its name (Line1.dwg has Line1.LayoutData).</summary>
        public static string GetDataFilePath(string layoutPath) => Path.ChangeExtension(layoutPath, DataFileExtension);

        /// <summary>
        /// Brings a managed layout's file and/or its data file to the vault's latest revision: a file the vault holds a newer
        /// revision of (or that is missing here) is replaced by it. Files outside the workspace are left alone.
        /// </summary>
        public static void UpdateFileToLatest(this string filePath, bool includeFile, bool includeDataFile)
        {
            if (!filePath.CanManageData()) return;
            var workspace = Path.GetFullPath(DataManagementSystem.WorkspaceFolder).TrimEnd(Path.DirectorySeparatorChar);
            var files = new[] { includeFile ? filePath : null, includeDataFile ? GetDataFilePath(filePath) : null };
            foreach (var file in files.Where(f => f != null).Select(Path.GetFullPath).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var latest = VaultServer.GetLatestRevision(file.Substring(workspace.Length + 1));
                if (latest != null && (!File.Exists(file) || File.GetLastWriteTimeUtc(latest) > File.GetLastWriteTimeUtc(file)))
                    File.Copy(latest, file, true);
            }
        }
    }
}
