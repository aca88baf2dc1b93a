/*
 * Sets ribbon display data for Validate3dCommand. Captions, tooltip texts, key tip and icons come
 * from resources, and size and orientation are parsed from enum names that are read under a fixed
 * English culture.
 */
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    using Autodesk.Factory.AutoCAD.Addin.Commands;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Windows;
    using System.Windows.Controls;

    internal class Validate3dCommandViewModel : CommandViewModel<Validate3dCommand>
    {
        #region Constructors

        public Validate3dCommandViewModel()
        {
            Name = Resources.CommandProperty_Validate3dCommand_Name;
            Title = Resources.CommandProperty_Validate3dCommand_Title;
            Content = Resources.CommandProperty_Validate3dCommand_Content;
            ExpandedContent = Resources.CommandProperty_Validate3dCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_Validate3dCommand_KeyTip;
            RibbonItemSize parsedSize;
            // The en-US lookup keeps the enum name stable across languages. TryParse's bool is
            // ignored, so a null or unknown string leaves parsedSize at its zero value instead of
            // throwing.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_Validate3dCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedSize);
            Size = parsedSize;
            Orientation parsedOrientation;
            // A bad orientation string yields Orientation.Horizontal in the same way.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_Validate3dCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedOrientation);
            Orientation = parsedOrientation;
            Icon = Resources.Validate3dCommand_Icon;
            DarkIcon = Resources.Validate3dCommand_Icon_Dark;
            }

        #endregion
    }
}
