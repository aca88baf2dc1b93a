// Stand-in for the reality-capture program driven by automation: installed or not, launched once, a project opened and a scan shown in its real view (recorded, no window).
using System;
using System.IO;

namespace RealityCapture
{
    public sealed class RealityCaptureProgram
    {
        RealityCaptureProgram() { }

        /// <summary>Whether the program is installed on this machine (the stand-in is, unless told otherwise).</summary>
        public static bool Installed { get; set; } = true;

        /// <summary>The running instance, or null before the first launch.</summary>
        public static RealityCaptureProgram Running { get; private set; }

        public string ProjectPath { get; private set; }
        public string FilePath { get; private set; }
        public string RealViewScanId { get; private set; }

        /// <summary>Starts the program, or reuses the running one, and opens the project and the file given (null: none).</summary>
        public static RealityCaptureProgram Launch(string projectPath, string filePath)
        {
            if (!Installed) throw new InvalidOperationException("The reality-capture program is not installed.");
            var program = Running ?? (Running = new RealityCaptureProgram());
            if (projectPath != null) program.OpenProject(projectPath);
            if (filePath != null) program.FilePath = Existing(filePath);
            return program;
        }

        public void OpenProject(string projectPath)
        {
            ProjectPath = Existing(projectPath);
            RealViewScanId = null;
        }

        /// <summary>Shows one scan of the open project from where it was taken.</summary>
        public void ShowRealView(string scanId)
        {
            if (ProjectPath == null) throw new InvalidOperationException("No project is open.");
            if (string.IsNullOrEmpty(scanId)) throw new ArgumentException("No scan given.", nameof(scanId));
            RealViewScanId = scanId;
        }

        static string Existing(string path) =>
            File.Exists(path) ? Path.GetFullPath(path) : throw new FileNotFoundException("The file was not found: " + path, path);
    }
}
