using Autodesk.AutoCAD.Windows;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>Shows the add-in's palette sets.</summary>
    internal static class PaletteSetUtility
    {
        /// <summary>
        /// Shows a palette set made just now, docked where the host keeps it or, when it is not docked, at the given
        /// side.
        /// </summary>
        public static void ShowPaletteSet(PaletteSet paletteSet, DockSides initialDockState)
        {
            if (paletteSet.Dock == DockSides.None)
                paletteSet.Dock = initialDockState;
            paletteSet.Visible = true;
        }
    }
}
