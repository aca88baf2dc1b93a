using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.DwgUtils
{
    /// <summary>
    /// The Inventor project file a drawing's asset libraries use, kept in the drawing (FACT_DRAWING) relative to the
    /// drawing's folder when the drawing has one, so it keeps naming the same file when the drawing is saved elsewhere.
    /// </summary>
    public static class DwgInvUtils
    {
        const string DictionaryName = "FACT_DRAWING", Key = "InventorProjectFile";

        public static string GetInventorProjectFile(Database database)
        {
            var stored = DrawingData.Read(database, DictionaryName, Key);
            var folder = Folder(database.Filename);
            return string.IsNullOrEmpty(stored) || folder == null || Path.IsPathRooted(stored) ? stored : Path.GetFullPath(Path.Combine(folder, stored));
        }

        public static void SetInventorProjectFile(Database database, string projectFile) =>
            DrawingData.Write(database, DictionaryName, Key, Relative(projectFile, Folder(database.Filename)));

        /// <summary>Before the drawing is saved to a file: the project file is stored relative to that file's folder.</summary>
        public static void ResetInventorProjectFile(Database database, string fileName)
        {
            var projectFile = GetInventorProjectFile(database);
            if (!string.IsNullOrEmpty(projectFile)) DrawingData.Write(database, DictionaryName, Key, Relative(projectFile, Folder(fileName)));
        }

        static string Folder(string fileName) => string.IsNullOrEmpty(fileName) ? null : Path.GetDirectoryName(Path.GetFullPath(fileName));

        static string Relative(string path, string folder)
        {
            if (string.IsNullOrEmpty(path) || folder == null || !Path.IsPathRooted(path)) return path;
            var relative = new Uri(folder + Path.DirectorySeparatorChar).MakeRelativeUri(new Uri(path));
            return Uri.UnescapeDataString(relative.ToString()).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
