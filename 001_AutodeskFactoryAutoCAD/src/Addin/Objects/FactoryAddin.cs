/*
 * Holds process-wide add-in state: a static constructor builds the ribbon view model and a plugin
 * manager that skips one named test assembly. LoadPlugins writes any plugin-loading error to the
 * given editor and then rethrows it. Two properties report the host's startup folder and this
 * assembly's folder.
 */
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.Utils.Plugin;
using AcEditor = Autodesk.AutoCAD.EditorInput.Editor;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// 核心类
    /// 包含ribbon menu数据对象
    /// </summary>
    internal static class FactoryAddin
    {
        /// <summary>
        /// Runs once, on first use of any member, so both objects exist before LoadPlugins or the
        /// properties are read.
        /// </summary>
        static FactoryAddin()
        {
            RibbonViewModel = new RibbonViewModel();

            // Scan for plugins
            string[] excludeAssemblies = new string[] { "AcadNUnitTest.dll" };
            PlugInManager = new FactoryPluginManager(excludeAssemblies);
        }

        public static RibbonViewModel RibbonViewModel { get; private set; }

        public static FactoryPluginManager PlugInManager { get; private set; }

        public static void LoadPlugins(AcEditor activeEditor)
        {
            try
            {
                // Load plugins
                PlugInManager.LoadPlugIns();
            }
            catch (Exception exception)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.AddinInitializationErrorMsg, exception.ToString());
                activeEditor.WriteMessage(message);
                // The bare rethrow keeps the original exception and stack trace after the message
                // has been shown.
                throw;
            }
        }

        /// <summary>
        /// 当前程序启动目录
        /// </summary>
        internal static string ExeDir
        {
            get
            {
                // Application here is the Windows Forms class, so this is the host executable's
                // startup folder, not this assembly's.
                return Application.StartupPath;
            }
        }

        /// <summary>
        /// 当前程序集所在目录
        /// </summary>
        internal static string CurrentAssemblyDir
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
    }
}
