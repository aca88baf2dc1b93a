using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Windows;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// This class provides method to handle the tooltip for Factory help system.
    /// </summary>
    public static class HelpSourceHelper
    {
        public static void UpdateHelpUrls()
        {
            // The ribbon may not exist yet, for example early during startup; commands are still
            // bound and only the button tooltips are skipped.
            RibbonPaletteSet pw = RibbonServices.RibbonPaletteSet;
            RibbonControl rc = pw?.RibbonControl;

            var commandDataCollection = FactoryCommandDataCollection.Instance.MapCommands;
            // The URI is read once so every command and button in this pass is bound to the same
            // language.
            Uri factoryHelpUrl = FactoryHelp.HelpFileUri;

            foreach (var kvp in commandDataCollection)
            {
                // Bind the help source for a FACTCOMMAND command
                NativeMethods.acedSetFunHelp(kvp.Key, factoryHelpUrl.ToString(), kvp.Value.HelpTopic, 0);

                if (rc != null)
                {
                    // Bind the help source for some Factory Ribbon buttons
                    foreach (string ribbonButtonID in kvp.Value.RibbonButtonIds.Where(p => !String.IsNullOrEmpty(p)))
                    {
                        // Buttons whose tooltip is not a RibbonToolTip, or that are not found,
                        // keep their current help binding without any error.
                        RibbonItem item = rc.FindItem(ribbonButtonID, false, true);
                        if (item != null)
                        {
                            RibbonToolTip tooltip = item.ToolTip as RibbonToolTip;
                            if (tooltip != null)
                            {
                                tooltip.HelpSource = factoryHelpUrl;
                                tooltip.HelpTopic = kvp.Value.HelpTopic;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the current AutoCAD product has enabled to access online help.
        /// </summary>
        /// <returns></returns>
        public static bool IsUseOnlineHelp()
        {
            // The CAD manager policy key under the machine product root must allow online help
            // before the user setting is consulted.
            var productKey = Path.Combine(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.MachineRegistryProductRootKey, @"CadManagerControl\Help");
            using (RegistryKey cadManagerControl = Registry.LocalMachine.OpenSubKey(productKey))
            {
                // A missing policy key counts as online help disabled.
                if (cadManagerControl == null)
                {
                    return false;
                }
                
                if ((int)cadManagerControl.GetValue("EnableOnlineHelp", 0) == 0)
                {
                    return false;
                }
            }

            // The system variable is read as a short; if it is missing or has another type the
            // exception is swallowed and the result is false.
            try
            {
                return (short)AcApplication.GetSystemVariable("WBHELPONLINE") != 0;
            }
            catch (System.Exception)
            {
            }

            return false;
        }
    }

    public static class NativeMethods
    {
        private const string acedSetFunHelp_Name = "acedSetFunHelp";
        /// <summary>
        /// 32-bit builds export the function with a leading underscore, so two imports with
        /// different entry points are declared.
        /// </summary>
        private const string x86_Prefix = "_";

        [DllImport("accore.dll", EntryPoint = acedSetFunHelp_Name, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern int acedSetFunHelp_x64(string functionName, string helpFile, string helpTopic, int cmd);

        [DllImport("accore.dll", EntryPoint = x86_Prefix + acedSetFunHelp_Name, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern int acedSetFunHelp_x86(string functionName, string helpFile, string helpTopic, int cmd);
        
        /// <summary>
        /// Associate a function with a help file topic.
        /// </summary>
        /// <param name="functionName">The name of a function in the current symbol table.</param>
        /// <param name="helpFile">Any valid Help file name.</param>
        /// <param name="helpTopic">The name of a Help topic in the Help file.</param>
        /// <param name="cmd">HELP_CONTENTS, HELP_COMMAND, HELP_CONTEXT, HH_DISPLAY_TOPIC</param>
        /// <returns>0 for unsucceed, 1 for succeed.</returns>
        public static int acedSetFunHelp(string functionName, string helpFile, string helpTopic, int cmd)
        {
            // A 4-byte pointer means a 32-bit process, so the underscored entry point is used.
            if (IntPtr.Size == 4)
            {
                return acedSetFunHelp_x86(functionName, helpFile, helpTopic, cmd);
            }
              
            return acedSetFunHelp_x64(functionName, helpFile, helpTopic, cmd); 
        }
    }
}
