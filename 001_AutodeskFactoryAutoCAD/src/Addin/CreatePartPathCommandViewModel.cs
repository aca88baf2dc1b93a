/*
 * Configures the ribbon button for CreatePartPathCommand from resource entries only. These give
 * the displayed name, title, contents, key tip, icons for light and dark themes, and size and
 * orientation.
 */
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using System;
using System.Windows.Controls;
using Autodesk.Windows;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <seealso cref="CommandViewModel{T}" />
    internal class CreatePartPathCommandViewModel : CommandViewModel<CreatePartPathCommand>
    {
        public CreatePartPathCommandViewModel()
        {
            //
            // Configure ribbon button size and orientation
            //
            Name = Resources.CommandProperty_CreatePartPathCommand_Name;
            Title = Resources.CommandProperty_CreatePartPathCommand_Title;
            Content = Resources.CommandProperty_CreatePartPathCommand_Content;
            ExpandedContent = Resources.CommandProperty_CreatePartPathCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_CreatePartPathCommand_KeyTip;
            string keyString = "CommandProperty_CreatePartPathCommand_Size_DO_NOT_LOCALIZE";
            // The lookup uses EnglishCulture.culture rather than the current UI culture. An absent
            // entry yields null, which TryParse rejects, so buttonSize stays at the default
            // RibbonItemSize value instead of an exception being thrown.
            Enum.TryParse(Resources.ResourceManager.GetString(keyString, EnglishCulture.culture), out RibbonItemSize buttonSize);
            Size = buttonSize;
            keyString = "CommandProperty_CreatePartPathCommand_Orientation_DO_NOT_LOCALIZE";
            // The same rule applies here: absent or unparsable text gives Orientation.Horizontal,
            // the zero value of Orientation.
            Enum.TryParse(Resources.ResourceManager.GetString(keyString, EnglishCulture.culture), out Orientation buttonOrientation);
            Orientation = buttonOrientation;
            Icon = Resources.CreatePartPathCommand_Icon;
            DarkIcon = Resources.CreatePartPathCommand_Icon_Dark;
        }
    }
}
