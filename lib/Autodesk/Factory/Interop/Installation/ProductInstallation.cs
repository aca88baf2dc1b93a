using Microsoft.Win32;

namespace Autodesk.Factory.Interop.Installation
{
    /// <summary>Whether another program of the maker is installed here: its key under HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk is there.</summary>
    public class ProductInstallation
    {
        readonly string m_productName;

        public ProductInstallation(string productName)
        {
            m_productName = productName;
        }

        public bool IsInstalled
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\" + m_productName))
                    return key != null;
            }
        }

        public static bool IsInventorInstalled() => new ProductInstallation("Inventor").IsInstalled;

        public static bool IsNavisworksInstalled() => new ProductInstallation("Navisworks").IsInstalled;
    }
}
