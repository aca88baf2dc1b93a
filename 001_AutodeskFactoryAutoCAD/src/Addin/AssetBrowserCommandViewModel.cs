/*
 * Sets the ribbon presentation for AssetBrowserCommand. The display texts and both icons come from
 * localized resources, while size and orientation are enum names stored in the same resource file
 * and parsed into their enum types.
 */
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    using Autodesk.Factory.AutoCAD.Addin.Commands;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Windows;
    using System.Windows.Controls;

    internal class AssetBrowserCommandViewModel : CommandViewModel<AssetBrowserCommand>
    {
        #region Constructors

        public AssetBrowserCommandViewModel()
        {
            Name = Resources.CommandProperty_AssetBrowserCommand_Name;
            Title = Resources.CommandProperty_AssetBrowserCommand_Title;
            Content = Resources.CommandProperty_AssetBrowserCommand_Content;
            ExpandedContent = Resources.CommandProperty_AssetBrowserCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_AssetBrowserCommand_KeyTip;
            RibbonItemSize parsedSize;
            // Reading with en-US keeps this enum name the same under any UI language. If the
            // string is null or not a member name, TryParse returns false, which is ignored, and
            // parsedSize keeps the enum's zero value.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_AssetBrowserCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedSize);
            Size = parsedSize;
            Orientation parsedOrientation;
            // The same fallback applies here: a string that cannot be parsed yields
            // Orientation.Horizontal, the zero member.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_AssetBrowserCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedOrientation);
            Orientation = parsedOrientation;
            Icon = Resources.AssetBrowserCommand_Icon;
            DarkIcon = Resources.AssetBrowserCommand_Icon_Dark;
        }

        #endregion
    }
}
