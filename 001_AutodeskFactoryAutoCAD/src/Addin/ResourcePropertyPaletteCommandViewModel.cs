/*
 * Sets up the ribbon view model for ResourcePropertyPaletteCommand. Localized resources supply the
 * display strings and icons, while the button size and orientation are stored as non-localized
 * enum names and parsed here.
 */
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    using Autodesk.Factory.AutoCAD.Addin.Commands;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Windows;
    using System.Windows.Controls;

    internal class ResourcePropertyPaletteCommandViewModel : CommandViewModel<ResourcePropertyPaletteCommand>
    {
        #region Constructors

        public ResourcePropertyPaletteCommandViewModel()
        {
            Name = Resources.CommandProperty_ResourcePropertyPaletteCommand_Name;
            Title = Resources.CommandProperty_ResourcePropertyPaletteCommand_Title;
            Content = Resources.CommandProperty_ResourcePropertyPaletteCommand_Content;
            ExpandedContent = Resources.CommandProperty_ResourcePropertyPaletteCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_ResourcePropertyPaletteCommand_KeyTip;
            RibbonItemSize parsedSize;
            // The resource key is passed as a literal with the en-US culture, so a renamed key or
            // a misspelled value is caught neither at build time nor at run time. TryParse then
            // leaves parsedSize at the enum's zero value.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_ResourcePropertyPaletteCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedSize);
            Size = parsedSize;
            Orientation parsedOrientation;
            // An invalid or absent orientation string becomes Orientation.Horizontal, with no
            // error raised.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_ResourcePropertyPaletteCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedOrientation);
            Orientation = parsedOrientation;
            Icon = Resources.ResourcePropertyPaletteCommand_Icon;
            DarkIcon = Resources.ResourcePropertyPaletteCommand_Icon_Dark;
            }

        #endregion
    }
}
