/*
 * Prepares the ribbon button data for DefineLandingPlaneCommand. Its texts and icons are read from
 * resources, and strings held in the resource file are parsed into RibbonItemSize and Orientation,
 * which the strongly typed accessors cannot supply directly.
 */
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    using Autodesk.Factory.AutoCAD.Addin.Commands;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Windows;
    using System.Windows.Controls;

    internal class DefineLandingPlaneCommandViewModel : CommandViewModel<DefineLandingPlaneCommand>
    {
        #region Constructors

        public DefineLandingPlaneCommandViewModel()
        {
            Name = Resources.CommandProperty_DefineLandingPlaneCommand_Name;
            Title = Resources.CommandProperty_DefineLandingPlaneCommand_Title;
            Content = Resources.CommandProperty_DefineLandingPlaneCommand_Content;
            ExpandedContent = Resources.CommandProperty_DefineLandingPlaneCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_DefineLandingPlaneCommand_KeyTip;
            RibbonItemSize parsedSize;
            // Passing en-US keeps these enum names independent of the user's language. Because
            // TryParse's return value is ignored, a missing entry returns null here and quietly
            // yields the zero RibbonItemSize.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_DefineLandingPlaneCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedSize);
            Size = parsedSize;
            Orientation parsedOrientation;
            // An unreadable orientation string likewise ends as Horizontal.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_DefineLandingPlaneCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedOrientation);
            Orientation = parsedOrientation;
            Icon = Resources.DefineLandingPlaneCommand_Icon;
            DarkIcon = Resources.DefineLandingPlaneCommand_Icon_Dark;
            }

        #endregion
    }
}
