using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.Factory.DwgUtils
{
    public static class LayoutUtils
    {
        /// <summary>The open document of the drawing file (paths compared in full, ignoring case); null when it is not open.</summary>
        public static Document GetOpenedDocument(string fileName)
        {
            string fullPath = Path.GetFullPath(fileName);
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Cast<Document>().FirstOrDefault(document =>
                !string.IsNullOrEmpty(document.Name) && string.Equals(Path.GetFullPath(document.Name), fullPath, StringComparison.OrdinalIgnoreCase));
        }
    }
}
