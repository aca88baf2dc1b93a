using System;
using System.IO;
using System.Reflection;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Autodesk.Factory.Utils.Properties;

namespace Autodesk.Factory.Interop
{
    /// <summary>
    /// Reaches the mechanical design program and, in it, the automation object of this product's add-in. The program is
    /// installed when the user's registry names its program file (Software\Factory\MechanicalDesign, value Program) and
    /// that file exists; its application class (ProgId ApplicationProgId) is made with CreateObject.
    /// </summary>
    public sealed class InventorAutomation
    {
        const string ApplicationProgId = "Inventor.Application";

        /// <summary>The name the program knows this product's add-in by.</summary>
        const string FactoryAddInName = "Factory";

        object m_application;

        internal static string ProgramPath => Registry.CurrentUser.OpenSubKey(@"Software\Factory\MechanicalDesign")?.GetValue("Program") as string;

        /// <summary>The handle of the program's main window; zero until the program has been reached.</summary>
        public IntPtr MainWindowHWND { get; private set; }

        /// <summary>
        /// Gets the automation object of this product's add-in in the program, starting the program on first use. False,
        /// with a message for the user, when the program is not installed or has no such add-in.
        /// </summary>
        public bool TryGetFactoryAutomation(out object automation, out string message)
        {
            automation = null;
            message = string.Empty;
            if (m_application == null)
            {
                var programPath = ProgramPath;
                if (!File.Exists(programPath))
                {
                    message = Resources.Inventor_Not_Found_Message;
                    return false;
                }
                try
                {
                    Assembly.LoadFrom(programPath);
                    m_application = Interaction.CreateObject(ApplicationProgId);
                }
                catch (Exception)
                {
                    message = Resources.Inventor_Not_Found_Message;
                    return false;
                }
            }

            MainWindowHWND = new IntPtr(Convert.ToInt64(Interaction.CallByName(m_application, "MainWindowHandle", CallType.Get)));
            automation = Interaction.CallByName(m_application, "GetAddInAutomation", CallType.Method, FactoryAddInName);
            if (automation == null)
            {
                message = Resources.Inventor_AddIn_Not_Found_Message;
                return false;
            }
            return true;
        }
    }
}
