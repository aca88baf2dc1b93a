/*
 * Adds a command that shows or hides the LayoutBrowser palette set for the current document and
 * keeps a matching button on the Quick Access Toolbar. The constructor subscribes to
 * ThemeManager.PaletteSettings.PropertyChanged, so every palette-setting change calls AddToQAT.
 * AddToQAT adds the button once, and on later calls only refreshes the existing button's icon for
 * the current light or dark theme. InQAT and AddToQAT find the button by its UID.
 */
namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.Windows;
    using Autodesk.Windows.ToolBars;
    using Autodesk.Windows.Themes;
    using System.ComponentModel;
    using Autodesk.Factory.Core.Images;
    using Autodesk.Factory.Core.Wpf.Themes;

    /// <summary>
    /// Toggles the "LayoutBrowser" palette.
    /// </summary>
    internal sealed class LayoutBrowserCommand : ToggleCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_LayoutBrowser";
        /// <summary>
        /// Given to the button as its Id; the toolbar search in this class never uses it.
        /// </summary>
        private static readonly string qatID = "FactQATLayoutBrowser";
        /// <summary>
        /// The key InQAT and AddToQAT use to recognise the button, so it must stay the same for the
        /// duplicate check to work.
        /// </summary>
        private static readonly string qatUID = "FACT_QAT_LayoutBrowser";

        /// <summary>
        /// Constructor
        /// </summary>
        public LayoutBrowserCommand() :
            base("LayoutBrowserCommand", false)
        {
            // The command can run with no drawing open.
            this.RequiresActiveDocument = false;
            this.CommandString = COMMAND_STRING;
            // Add listener for  value change and update the QAT.
            ThemeManager.PaletteSettings.PropertyChanged += new PropertyChangedEventHandler(PaletteSettings_PropertyChanged);
        }

        /// <summary>
        /// Event handler for the PaletteSettings PropertyChanged event
        /// </summary>
        private void PaletteSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any palette-setting change triggers a QAT refresh, whichever property changed;
            // e.PropertyName is not checked.
            AddToQAT();
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod(GROUP_NAME, COMMAND_STRING, Autodesk.AutoCAD.Runtime.CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            base.Execute();
        }

        /// <summary>
        /// OnExecute override.
        /// </summary>
        protected override void OnExecute(Document doc)
        {
            // The toggle is delegated to the LayoutBrowser palette set, which receives the current
            // document.
            PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.LayoutBrowser).ToggleVisibility(doc);
        }

        /// <summary>
        /// Adds the button command to the QAT
        /// </summary>
        public static void AddToQAT()
        {
            QuickAccessToolBarSource quickAccessToolBarSource = ComponentManager.QuickAccessToolBar;
            // With no Quick Access Toolbar available, the method does nothing.
            if (quickAccessToolBarSource != null)
            {
                // The UID check stops a second copy of the button being added on repeated calls.
                if (!InQAT())
                {
                    RibbonButton button = new RibbonButton();
                    // The view model supplies the button's title, description, icon and click
                    // handling, so clicking the QAT button runs the same command logic.
                    LayoutBrowserCommandViewModel cmd = new LayoutBrowserCommandViewModel();
                    button.Text = cmd.Title;
                    button.Description = cmd.Content.ToString();
                    button.Image = cmd.SmallIcon;
                    button.CommandHandler = cmd;
                    button.Id = qatID;
                    button.UID = qatUID;
                    quickAccessToolBarSource.AddStandardItem(button);
                }
                else
                {
                    // A button that is already present keeps everything but its image, which is
                    // swapped for the 16-pixel LayoutBrowser icon matching the current theme's
                    // darkness.
                    foreach (RibbonItem item in quickAccessToolBarSource.Items)
                    {
                        if (item.UID == qatUID)
                        {
                            item.Image = ImageUtil.GetIconImageSource(IconResource.LayoutBrowser, IconSize.Size16, PaletteThemes.CurrentTheme.IsDark);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the button is in the QAT.
        /// </summary>
        private static bool InQAT()
        {
            QuickAccessToolBarSource quickAccessToolBarSource = ComponentManager.QuickAccessToolBar;
            if (quickAccessToolBarSource != null)
            {
                // Items are matched by UID, so a toolbar item with the same Id but another UID
                // does not count.
                foreach (RibbonItem item in quickAccessToolBarSource.Items)
                {
                    if (item.UID == qatUID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
