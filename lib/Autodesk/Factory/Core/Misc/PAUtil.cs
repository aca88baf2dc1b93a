using System.Diagnostics;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.FileManagementSystem.Common;
using Microsoft.Win32;

namespace Autodesk.Factory.Core.Misc
{
    /// <summary>
    /// Starts the process analysis program on the process model of the active drawing. The program is installed when the
    /// user's registry names its program file (Software\Factory\ProcessAnalysis, value Program) and that file exists.
    /// </summary>
    public static class PAUtil
    {
        static string ProgramPath => Registry.CurrentUser.OpenSubKey(@"Software\Factory\ProcessAnalysis")?.GetValue("Program") as string;

        /// <summary>
        /// Writes the active drawing's factory model (a layout data file named after the drawing, in the temporary folder) and
        /// starts the program with that file; nothing starts when the program is not installed.
        /// </summary>
        public static void LaunchPA()
        {
            var programPath = ProgramPath;
            if (!File.Exists(programPath)) return;
            var database = Application.DocumentManager.MdiActiveDocument.Database;
            var name = string.IsNullOrEmpty(database.Filename) ? "Drawing" : Path.GetFileNameWithoutExtension(database.Filename);
            var layoutPath = Path.Combine(Path.GetTempPath(), name + ".dwg");
            DataManagementSystem.SaveFactoryModelForLayout(layoutPath, Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(database), database.GetUnitType());
            var arguments = string.Format("--model \"{0}\"", FactoryFileManagementSystem.GetDataFilePath(layoutPath));
            Process.Start(new ProcessStartInfo(programPath, arguments) { UseShellExecute = false });
        }
    }
}
