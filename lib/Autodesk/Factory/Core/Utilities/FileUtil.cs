using System;
using System.IO;

namespace Autodesk.Factory.Core.Utilities
{
    public static class FileUtil
    {
        /// <summary>A path for a new file with the extension in the user's temporary folder; the file is not made.</summary>
        public static string GetTemporaryFilePath(string extension) =>
            Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + "." + extension.TrimStart('.'));
    }
}
