using System.IO;

namespace Autodesk.Factory.FileManagementSystem.Common
{
    public static class FactoryFileManagementSystem
    {
        public const string DataFileExtension = ".LayoutData";

        /// <summary>The data file of a layout: beside the drawing, under its name (Line1.dwg has Line1.LayoutData).</summary>
        public static string GetDataFilePath(string layoutPath) => Path.ChangeExtension(layoutPath, DataFileExtension);
    }
}
