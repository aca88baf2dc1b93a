/*
 * Loads the FactApplication partial menu at most once per AutoCAD profile. LoadFactoryCuix reads a
 * flag stored in the current profile under a FactApplication subsection. Only when that flag is
 * missing or not 1 does it unload any menu of that name, load the file from CuixFilePath and then
 * write the flag. Later calls with the same profile, including calls in later sessions, skip the
 * load.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// This class handle all logic related to the management of the Factory cuix menu file.
    /// </summary>
    class FactoryCuix
    {
        private const string FactoryCuixName = @"FactApplication";
        private const string FactoryCuixFileName = @"FactApplication.cuix";
        
        private const string FactoryCuixLoaded = "FactoryCuixLoaded";

        internal static void LoadFactoryCuix()
        {
            if (!FactoryCuixHasBeenLoaded())
            {
                // Unloading by group name first means a menu already registered under this name is
                // replaced instead of being loaded twice.
                Application.UnloadPartialMenu(FactoryCuixName);
                Application.LoadPartialMenu(CuixFilePath.FullName);
                SetCuixLoadedFlag();
            }
        }

        private static bool FactoryCuixHasBeenLoaded()
        {
            var ret = false;
            // Get the current profile
            using (var profileSect = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenCurrentProfile())
            {
                // next levels of subsections   
                if (profileSect.ContainsSubsection(FactoryCuixName))
                {
                    using (var factCuixSect = profileSect.OpenSubsection(FactoryCuixName))
                    {
                        if (factCuixSect.Contains(FactoryCuixLoaded))
                        {
                            // A stored value other than 1 counts as not loaded, just like an
                            // absent property.
                            ret = (int)factCuixSect.ReadProperty(FactoryCuixLoaded, 0) == 1;
                        }
                    }
                }
            }

            return ret;
        }

        private static void SetCuixLoadedFlag()
        {
            // Get the current profile
            using (var profileSect = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenCurrentProfile())
            {
                    // next levels of subsections                    
                using (var factCuixSect = profileSect.ContainsSubsection(FactoryCuixName) ? profileSect.OpenSubsection(FactoryCuixName) : profileSect.CreateSubsection(FactoryCuixName))
                {
                    factCuixSect.WriteProperty(FactoryCuixLoaded, 1);
                }
            }
        }

        internal static FileInfo CuixFilePath
        {
            get
            {
                FileInfo cuixFilePath = null;
                if (cuixFilePath == null || !cuixFilePath.Exists)
                {
                    // Resolves relative to the add-in assembly folder, for example
                    // <assemblyDir>\..\Support\FactApplication.cuix. The path is returned whether
                    // or not the file exists.
                    cuixFilePath = new FileInfo(Path.Combine(Path.Combine(FactoryAddin.CurrentAssemblyDir, @"..\Support"), FactoryCuixFileName));
                }

                return cuixFilePath;
            }
        }
    }
}
