using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Autodesk.Factory.Interop.ReCapAutomation
{
    /// <summary>
    /// Drives the reality capture program that shows the real view of a scan: it is installed when the user's registry
    /// names its program file (Software\Factory\RealityCapture, value Program) and that file exists.
    /// </summary>
    public static class ReCapAutomation
    {
        static string ProgramPath => Registry.CurrentUser.OpenSubKey(@"Software\Factory\RealityCapture")?.GetValue("Program") as string;

        public static bool IsReCapInstalled() => File.Exists(ProgramPath);

        /// <summary>
        /// Opens the real view of a scan of a point cloud project in the program (optionally for a given view id); with no
        /// project, the program just starts.
        /// </summary>
        public static void loadRealView(string viewId, string projectFilePath, string scanId)
        {
            var arguments = projectFilePath == null ? "" : string.Format("--project \"{0}\" --scan \"{1}\"", projectFilePath, scanId);
            if (!string.IsNullOrEmpty(viewId)) arguments += string.Format(" --view \"{0}\"", viewId);
            Process.Start(new ProcessStartInfo(ProgramPath, arguments) { UseShellExecute = false });
        }

        /// <summary>Starts the program with a project and a scan of it to open; with no project, the program just starts.</summary>
        public static void LanunchReCapApplication(string projectFilePath, string scanId) => loadRealView(null, projectFilePath, scanId);
    }
}
