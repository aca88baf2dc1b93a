/*
 * Handles assembly resolution failures by loading a DLL with the requested simple name from this
 * add-in's directory. When that directory's name ends with the suffix checked below, it falls back
 * to a sibling Release directory. Handler is the delegate to attach to an AppDomain's
 * AssemblyResolve event. Both directories are computed once, by static field initializers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Autodesk.Factory.AutoCAD.Addin
{
    internal static class AssemblyResolver
    {
        public static readonly ResolveEventHandler Handler = new ResolveEventHandler(AssemblyResolve);
        private static readonly string AssemblyDirectory = GetExecutingAssemblyDirectoryName();
        /// <summary>
        /// Must stay below AssemblyDirectory, because static initializers run in textual order and
        /// GetReleaseAssemblyDirectoryName reads that field.
        /// </summary>
        private static readonly string AssemblyDirectoryRelease = GetReleaseAssemblyDirectoryName();

        private static string GetExecutingAssemblyDirectoryName()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private static string GetReleaseAssemblyDirectoryName()
        {
            // Obfuscated builds deploy to a folder next to Release
            if (AssemblyDirectory.EndsWith("Release_Obfuscated", StringComparison.OrdinalIgnoreCase))
                return Path.Combine(Path.GetDirectoryName(AssemblyDirectory), "Release");

            // Null turns off the fallback in GetAssemblyPath.
            return null;
        }

        private static string GetAssemblyPath(string assemblyFileName)
        {
            // Default to looking in the AddIn's folder
            string assemblyPath = Path.Combine(AssemblyDirectory, assemblyFileName);

            if (!File.Exists(assemblyPath) && AssemblyDirectoryRelease != null)
            {
                // If ACMgd and ACCoreMgd doesn't exist in the AddIn folder (Release_Obfuscated for ACAD 2016+), check Release folder for it 
                assemblyPath = Path.Combine(AssemblyDirectoryRelease, assemblyFileName);
            }
            return assemblyPath;
        }

        private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName assemblyName = new AssemblyName(args.Name);

            string assemblyPath = GetAssemblyPath((assemblyName.Name + ".dll"));

            if (!File.Exists(assemblyPath))
            {
                // Returning null tells the runtime this handler could not resolve the assembly.
                return null;
            }

            Trace.WriteLine("AssemblyResolve - Loading assembly: " + assemblyPath);
            return Assembly.LoadFrom(assemblyPath);
        }
    }
}
