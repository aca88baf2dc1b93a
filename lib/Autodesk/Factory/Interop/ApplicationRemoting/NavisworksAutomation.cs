using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Autodesk.Factory.Utils.Properties;

namespace Autodesk.Factory.Interop.ApplicationRemoting
{
    /// <summary>
    /// Reaches the design review program, which runs as a process of its own: it is installed when the user's registry
    /// names its program file (Software\Factory\DesignReview, value Program) and that file exists. A file is handed to it on
    /// its command line; it answers by ending, with an error code and message when it could not open the file.
    /// </summary>
    public sealed class NavisworksAutomation
    {
        /// <summary>How long the program is given to open a file.</summary>
        const int OpenTimeoutMilliseconds = 120000;

        internal static string ProgramPath => Registry.CurrentUser.OpenSubKey(@"Software\Factory\DesignReview")?.GetValue("Program") as string;

        public bool IsInstalled => File.Exists(ProgramPath);

        /// <summary>
        /// Opens the file in the program, which keeps its own model of it beside it. InvalidOperationException when the program
        /// is not installed or could not open the file; TimeoutException when it does not answer in time.
        /// </summary>
        public void OpenFile(string fileName)
        {
            if (!IsInstalled) throw new InvalidOperationException(Resources.Navisworks_Not_Found_Message);
            var startInfo = new ProcessStartInfo(ProgramPath, "\"" + fileName + "\"") { UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(OpenTimeoutMilliseconds)) throw new TimeoutException();
                if (process.ExitCode != 0) throw new InvalidOperationException(error.Result);
            }
        }
    }
}
