/*
 * Left-docked palette set that hosts the WPF layout browser. Its control is built on demand as a
 * LayoutBrowserView bound to a fresh LayoutBrowserViewModel, wrapped in an element host for the
 * Windows Forms palette. Restore brings back the saved visibility of this palette only.
 */
using Autodesk.Factory.AutoCAD.Addin.Properties;
using System;
using System.Windows.Controls;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.Core.AssetService.Browser.Views;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using static Autodesk.Factory.Core.AssetService.Objects.ActiveVariants;
using Autodesk.Factory.Core.Wpf.Utils;
using AcControl = System.Windows.Forms.Control;
namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// Wrapper class for the Layout palette.
    /// </summary>
    internal class LayoutBrowserPalette : FactoryPaletteSet
    {
        LayoutBrowserViewModel browserViewModel;
        protected override string DisplayName => Resources.LayoutBrowser_Name;
        protected override DockSides InitialDockState => DockSides.Left;

        public LayoutBrowserPalette()
            : base(PaletteContainer.WhichPalette.LayoutBrowser, "LayoutBrowser")
        {
            // A fixed GUID gives the palette set a stable identity, which AutoCAD uses to persist
            // its docking and size across sessions.
            PaletteSetId = new Guid("DE797A3B-823A-4332-AAA8-B1C9DFCE1C58");
        }

        protected override AcControl CreateDefaultPaletteControl()
        {
            CurrentAppType = "AutoCAD";
            browserViewModel = new LayoutBrowserViewModel();
            return new LayoutBrowserView() { DataContext = browserViewModel }.CreateElementHost();
        }
        public static void Restore()
        {
            PaletteContainer.RestoreVisibility(new[] { PaletteContainer.WhichPalette.LayoutBrowser}, null);
        }
    }
}
