/*
 * Reports whether the Vault add-in module is loaded by scanning the module names of the current
 * process. The names are read once and cached in a static list. Refresh clears the cache so that
 * the next query rescans; without a refresh, a module loaded after the first scan goes unseen.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    /// <summary>
    /// Manage Cad environment.
    /// </summary>
    class AutoCADModuleMgr
    {
        private const string VAULT_ARX = "VaAc_addin.arx";

        private static List<string> _loadedProcessModules;

        /// <summary>
        /// is Vault Arx In AutoCAD
        /// </summary>
        public static bool IsVaultArxLoaded
        {
            get
            {
                // Exact file-name match that ignores case.
                foreach (var moduleName in LoadModuleNames)
                {
                    if (string.Compare(moduleName, VAULT_ARX, true) == 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static void Refresh()
        {
            _loadedProcessModules = null;
        }

        static List<string> LoadModuleNames
        {
            get
            {
                if (_loadedProcessModules != null)
                {
                    return _loadedProcessModules;
                }

                _loadedProcessModules = new List<string>();

                foreach (ProcessModule m in Process.GetCurrentProcess().Modules)
                {
                    _loadedProcessModules.Add(m.ModuleName);
                }

                return _loadedProcessModules;
            }
        }
    }
}
