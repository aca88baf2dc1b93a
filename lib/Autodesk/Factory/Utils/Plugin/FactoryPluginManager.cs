/*
 * Loads plug-in assemblies from a Plugins folder beside the assembly that holds this class.
 * LoadPlugIns walks that folder's .dll files in case-insensitive name order and skips names on the
 * exclusion list. It also skips any file whose path matches an assembly already in PlugIns, so a
 * second call loads only files added since.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Autodesk.Factory.Utils.Plugin
{
    /// <summary>Loads the product's plug-ins: the assemblies in the Plugins folder beside the product's libraries, but those excluded by name.</summary>
    public class FactoryPluginManager
    {
        readonly string[] m_excludeAssemblies;
        readonly List<Assembly> m_plugIns = new List<Assembly>();

        public FactoryPluginManager(string[] excludeAssemblies)
        {
            // A null list excludes nothing.
            m_excludeAssemblies = excludeAssemblies ?? new string[0];
        }

        public string PlugInFolder => Path.Combine(Path.GetDirectoryName(typeof(FactoryPluginManager).Assembly.Location), "Plugins");

        public IReadOnlyList<Assembly> PlugIns => m_plugIns;

        public void LoadPlugIns()
        {
            if (!Directory.Exists(PlugInFolder)) return;
            // Sorting gives a fixed load order, for example a.dll before B.dll.
            foreach (var file in Directory.GetFiles(PlugInFolder, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                if (m_excludeAssemblies.Contains(Path.GetFileName(file), StringComparer.OrdinalIgnoreCase)) continue;
                if (m_plugIns.Any(a => string.Equals(a.Location, file, StringComparison.OrdinalIgnoreCase))) continue;
                // LoadFrom throws on a file that is not an assembly, which ends the loop;
                // assemblies loaded before it stay in the list.
                m_plugIns.Add(Assembly.LoadFrom(file));
            }
        }
    }
}
