using System.IO;

namespace Autodesk.Factory.FileManagementSystem.Common
{
    public static class FactoryFileManagementSystem
    {
        public const string DataFileExtension = ".fopt";

        /// <summary>The data file of a layout: beside the drawing, under its name.</summary>
        public static string GetDataFilePath(string layoutPath) => Path.ChangeExtension(layoutPath, DataFileExtension);
    }
}
