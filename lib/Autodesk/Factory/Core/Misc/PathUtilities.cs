using System;
using System.IO;

namespace Autodesk.Factory.Core.Misc
{
    public static class PathUtilities
    {
        /// <summary>Whether two paths name the same file (full paths, case ignored); two empty paths are equal.</summary>
        public static bool PathsAreEqual(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
                return string.IsNullOrEmpty(path1) && string.IsNullOrEmpty(path2);
            return string.Equals(Path.GetFullPath(path1).TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(path2).TrimEnd(Path.DirectorySeparatorChar),
                StringComparison.OrdinalIgnoreCase);
        }
    }
}
