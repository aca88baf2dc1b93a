/*
 * Fills the ribbon description of the layout browser command from the add-in's resources: its
 * texts and key tip from the current culture, its size and orientation parsed from strings read in
 * English, and its light and dark icons.
 */
using System;
using System.Windows.Controls;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Ribbon description for the layout browser command (its quick access toolbar button), from the resources like
    /// the other command view models.
    /// </summary>
    internal class LayoutBrowserCommandViewModel : CommandViewModel<LayoutBrowserCommand>
    {
        public LayoutBrowserCommandViewModel()
        {
            Name = Resources.CommandProperty_LayoutBrowserCommand_Name;
            Title = Resources.CommandProperty_LayoutBrowserCommand_Title;
            Content = Resources.CommandProperty_LayoutBrowserCommand_Content;
            ExpandedContent = Resources.CommandProperty_LayoutBrowserCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_LayoutBrowserCommand_KeyTip;

            Autodesk.Windows.RibbonItemSize ribbonItemSize;
            // Size and orientation are read with the English culture so that a translated resource
            // cannot change the enum names; when a string does not parse, TryParse leaves the
            // enum's default value, and that value is assigned.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_LayoutBrowserCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out ribbonItemSize);
            Size = ribbonItemSize;

            Orientation orientation;
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_LayoutBrowserCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out orientation);
            Orientation = orientation;

            Icon = Resources.LayoutBrowserCommand_Icon;
            DarkIcon = Resources.LayoutBrowserCommand_Icon_Dark;
        }
    }
}
