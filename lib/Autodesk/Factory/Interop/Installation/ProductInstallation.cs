using System.IO;
using Autodesk.Factory.Interop.ApplicationRemoting;

namespace Autodesk.Factory.Interop.Installation
{
    /// <summary>
    /// Whether another design program is installed here: where its automation finds it, the user's registry names its program
    /// file and that file exists (Inventor: the mechanical design program, Navisworks: the design review program).
    /// </summary>
    public class ProductInstallation
    {
        readonly string m_productName;

        public ProductInstallation(string productName)
        {
            m_productName = productName;
        }

        public bool IsInstalled =>
            File.Exists(m_productName == "Inventor" ? InventorAutomation.ProgramPath : m_productName == "Navisworks" ? NavisworksAutomation.ProgramPath : null);

        public static bool IsInventorInstalled() => new ProductInstallation("Inventor").IsInstalled;

        public static bool IsNavisworksInstalled() => new ProductInstallation("Navisworks").IsInstalled;
    }
}
