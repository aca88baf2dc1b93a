using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    /// <summary>
    /// Static class to expose utilities that work with the AutoCAD Application.
    /// </summary>
    public static class AcadApplicationUtils
    {
        /// <summary>
        /// Indicates whether the RolloverTips are enabled or not.
        /// </summary>
        /// <returns> 
        /// True if enabled, False  otherwise.
        /// </returns>
        public static bool RolloverTipsEnabled()
        {
            // The variable comes back boxed as a short, and the unboxing cast needs exactly that
            // type. Only the value 1 counts as enabled.
            return ((short)AcApp.GetSystemVariable("ROLLOVERTIPS")) == 1;
        }

        /// <summary>
        /// Indicates whether the Orthomode Is On or not.
        /// </summary>
        /// <returns> 
        /// True if enabled, False  otherwise.
        /// </returns>
        public static bool IsOrthoModeOn()
        {
            // Any nonzero value counts as on.
            return ((short)AcApp.GetSystemVariable("ORTHOMODE")) > 0;
        }

        /// <summary>
        /// Indicates whether the Tool Tips are enabled or not.
        /// </summary>
        /// <returns> 
        /// True if enabled, False  otherwise.
        /// </returns>
        public static bool ShowToolTipsEnabled()
        {
            return ((short)AcApp.GetSystemVariable("TOOLTIPS")) == 1;
        }

        /// <summary>
        /// Indicates whether the Block Editor is active or not.
        /// </summary>
        /// <returns> 
        /// True if enabled, False  otherwise.
        /// </returns>
        public static bool InBlockEditor()
        {
            // Any nonzero value means the block editor is open.
            return ((short)AcApp.GetSystemVariable("BLOCKEDITOR")) > 0;
        }
    }
}
