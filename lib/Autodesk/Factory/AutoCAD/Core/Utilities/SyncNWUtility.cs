using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Properties;
using Autodesk.Factory.Interop.ApplicationRemoting;
using UtilsResources = Autodesk.Factory.Utils.Properties.Resources;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    /// <summary>Sends a layout to the design review program.</summary>
    public static class SyncNWUtility
    {
        /// <summary>Whether the layout can be sent: the program is installed; otherwise the user is told, and false.</summary>
        public static bool PreCheckBeforeSync(NavisworksAutomation automation)
        {
            if (automation.IsInstalled) return true;
            ErrorReporter.ReportError(Resource.SyncNavisworks, UtilsResources.Navisworks_Not_Found_Message);
            return false;
        }

        /// <summary>Opens the saved layout's file in the program (see <see cref="NavisworksAutomation.OpenFile"/>).</summary>
        public static void DoSyncToNavisworks(NavisworksAutomation automation, string layoutPath) => automation.OpenFile(layoutPath);
    }
}
