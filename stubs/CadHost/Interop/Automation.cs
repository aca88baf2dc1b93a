// Stand-in for the host's automation objects (no COM here): the application, its preferences and each document's
// automation object, over the stand-in's documents; and the host's usage-data program (not joined).
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace Autodesk.AutoCAD.Interop
{
    public class AcadApplication
    {
        internal AcadApplication() { }

        public AcadPreferences Preferences { get; } = new AcadPreferences();

        /// <summary>The stand-in has no view to fit to the drawing's extents.</summary>
        public void ZoomExtents() { }
    }

    public class AcadPreferences
    {
        internal AcadPreferences() { }
        public AcadPreferencesFiles Files { get; } = new AcadPreferencesFiles();
    }

    /// <summary>The host's file settings: no quick-new template set; templates in the host's roaming folder.</summary>
    public class AcadPreferencesFiles
    {
        string m_templateDwgPath;

        internal AcadPreferencesFiles() { }
        public string QNewTemplateFile { get; set; } = "";
        public string TemplateDwgPath
        {
            get => m_templateDwgPath ?? Path.Combine(HostApplicationServices.Current.RoamableRootFolder, "Template");
            set => m_templateDwgPath = value;
        }
    }

    /// <summary>A drawing's automation object: its system variables by name, activation and saving.</summary>
    public class AcadDocument
    {
        readonly Document m_document;

        internal AcadDocument(Document document) { m_document = document; }

        public object GetVariable(string name) => ApplicationServices.Core.Application.GetSystemVariable(name);
        public void SetVariable(string name, object value) => ApplicationServices.Core.Application.SetSystemVariable(name, value);

        public void Activate() => ApplicationServices.Application.DocumentManager.Activate(m_document);

        /// <summary>Saves to the drawing's file (a new drawing: its name in the current folder).</summary>
        public void Save()
        {
            var db = m_document.Database;
            db.SaveAs(db.Filename.Length > 0 ? db.Filename : Path.GetFullPath(m_document.Name), DwgVersion.Current);
        }

        public void SaveAs(string fullFileName) => m_document.Database.SaveAs(fullFileName, DwgVersion.Current);
    }
}

namespace Autodesk.AutoCAD.Editor
{
    /// <summary>The host's usage-data program: the stand-in's user hasn't joined it.</summary>
    public static class Cip
    {
        public static bool IsOperational => false;
    }
}
