using System.IO;
using System.Linq;
using Autodesk.Factory.DataManagement;

namespace Autodesk.Factory.FileManagementSystem.Common
{
    /// <summary>Which of the files a layout refers to a file-management step takes in.</summary>
    public class FactoryFileFilterSetting
    {
        /// <summary>Whether the files of the asset instances placed in the layout are taken in.</summary>
        public bool IncludeAssetInstanceFile { get; set; } = true;
    }

    public static partial class FactoryFileManagementSystem
    {
        /// <summary>
        /// Makes the files editable: a file the vault manages is brought to its latest revision first (its data file too when
        /// asked); false when a file there may not be written (read-only). A file not saved yet is editable.
        /// </summary>
        public static bool MakeFilesEditable(string[] fileNames, bool includeDataFiles)
        {
            foreach (var fileName in fileNames.Where(f => !string.IsNullOrEmpty(f)))
            {
                if (fileName.CanManageData())
                    fileName.UpdateFileToLatest(true, includeDataFiles);
                if (File.Exists(fileName) && new FileInfo(fileName).IsReadOnly)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Makes the layout's file (when includeFile) and its data file (when includeDataFile) editable, as MakeFilesEditable.
        /// The files the layout refers to are found by the file sniffers, which find none here; the filter says which would
        /// be taken in.
        /// </summary>
        public static bool MakeFileWithRefsEditable(string fileName, FactoryFileFilterSetting filterSetting, bool includeFile, bool includeDataFile)
        {
            if (string.IsNullOrEmpty(fileName)) return true;
            if (fileName.CanManageData())
                fileName.UpdateFileToLatest(includeFile, includeDataFile);
            var files = new[] { includeFile ? fileName : null, includeDataFile ? GetDataFilePath(fileName) : null };
            return !files.Any(f => f != null && File.Exists(f) && new FileInfo(f).IsReadOnly);
        }
    }
}
