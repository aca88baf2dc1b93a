using System;
using System.Diagnostics;
using System.IO;

namespace Autodesk.Factory.Utils.Exceptions
{
    /// <summary>Writes every exception nobody caught to the product's log file (in the temp folder) and to the trace.</summary>
    public static class GlobalExceptionLogger
    {
        static bool s_initialized;

        static string LogFilePath => Path.Combine(Path.GetTempPath(), "Factory", "Exceptions.log");

        /// <summary>Hooks the application domain once; later calls do nothing.</summary>
        public static void Initialize()
        {
            if (s_initialized) return;
            s_initialized = true;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Log(e.ExceptionObject as Exception);
        }

        static void Log(Exception exception)
        {
            var entry = string.Format("{0:u} {1}{2}", DateTime.Now, exception, Environment.NewLine);
            Trace.TraceError(entry);
            Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
            File.AppendAllText(LogFilePath, entry);
        }
    }
}
