using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.Factory.Core.Misc
{
    public interface IErrorReporter
    {
        void ReportError(string title, string message, string detail);

        /// <summary>Asks the user to choose one of the buttons; returns the index of the one chosen.</summary>
        int ReportError(string title, string message, string detail, string[] buttonOptions, int defaultButton);
    }

    /// <summary>Tells the user of an error through the reporter the add-in sets; until then on the active drawing's command line.</summary>
    public static class ErrorReporter
    {
        public static IErrorReporter Reporter { get; set; } = new CommandLineErrorReporter();

        public static void ReportError(string title, string message) => Reporter.ReportError(title, message, string.Empty);

        /// <summary>Reports the error with its detail (such as the message of the exception behind it).</summary>
        public static void ReportError(string title, string message, string detail) => Reporter.ReportError(title, message, detail);

        public static int ReportError(string title, string message, string detail, string[] buttonOptions, int defaultButton) =>
            Reporter.ReportError(title, message, detail, buttonOptions, defaultButton);

        sealed class CommandLineErrorReporter : IErrorReporter
        {
            public void ReportError(string title, string message, string detail) =>
                Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n{0}: {1}{2}", title, message,
                    string.IsNullOrEmpty(detail) ? string.Empty : " (" + detail + ")");

            /// <summary>The command line offers no buttons: the error is written and the default button answers.</summary>
            public int ReportError(string title, string message, string detail, string[] buttonOptions, int defaultButton)
            {
                ReportError(title, message, detail);
                return defaultButton;
            }
        }
    }
}
