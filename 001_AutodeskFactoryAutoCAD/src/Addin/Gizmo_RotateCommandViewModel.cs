/*
 * Fills ribbon presentation settings for Gizmo_RotateCommand. Localized resources give the
 * captions, tooltip texts, key tip and both icons, while size and orientation are parsed from
 * English enum names kept in resources.
 */
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    using Autodesk.Factory.AutoCAD.Addin.Commands;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Windows;
    using System.Windows.Controls;

    internal class Gizmo_RotateCommandViewModel : CommandViewModel<Gizmo_RotateCommand>
    {
        #region Constructors

        public Gizmo_RotateCommandViewModel()
        {
            Name = Resources.CommandProperty_Gizmo_RotateCommand_Name;
            Title = Resources.CommandProperty_Gizmo_RotateCommand_Title;
            Content = Resources.CommandProperty_Gizmo_RotateCommand_Content;
            ExpandedContent = Resources.CommandProperty_Gizmo_RotateCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_Gizmo_RotateCommand_KeyTip;
            RibbonItemSize parsedSize;
            // The string is looked up under en-US so translation cannot alter the member name. If
            // GetString returns null or an unknown name, the ignored TryParse leaves parsedSize at
            // the enum's zero value.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_Gizmo_RotateCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedSize);
            Size = parsedSize;
            Orientation parsedOrientation;
            // An unparsable value falls back to Orientation.Horizontal in the same way.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_Gizmo_RotateCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedOrientation);
            Orientation = parsedOrientation;
            Icon = Resources.Gizmo_RotateCommand_Icon;
            DarkIcon = Resources.Gizmo_RotateCommand_Icon_Dark;
            }

        #endregion
    }
}
