/*
 * Builds the ribbon button model for CreateResourceCommand, taking every displayed value and both
 * icons from Resources. Size and orientation are parsed from resource strings.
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
    internal class CreateResourceCommandViewModel : CommandViewModel<CreateResourceCommand>
    {
        public CreateResourceCommandViewModel()
        {
            //
            // Configure ribbon button size and orientation
            //
            Name = Resources.CommandProperty_CreateResourceCommand_Name;
            Title = Resources.CommandProperty_CreateResourceCommand_Title;
            Content = Resources.CommandProperty_CreateResourceCommand_Content;
            ExpandedContent = Resources.CommandProperty_CreateResourceCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_CreateResourceCommand_KeyTip;
            string keyString = "CommandProperty_CreateResourceCommand_Size_DO_NOT_LOCALIZE";
            // Parsing is case-sensitive and does not throw. For a key that is absent, or that
            // holds text matching no RibbonItemSize member name exactly, buttonSize keeps the
            // enum's default value.
            Enum.TryParse(Resources.ResourceManager.GetString(keyString, EnglishCulture.culture), out RibbonItemSize buttonSize);
            Size = buttonSize;
            keyString = "CommandProperty_CreateResourceCommand_Orientation_DO_NOT_LOCALIZE";
            // The text is read under EnglishCulture.culture, and a failed parse leaves
            // Orientation.Horizontal, the zero value.
            Enum.TryParse(Resources.ResourceManager.GetString(keyString, EnglishCulture.culture), out Orientation buttonOrientation);
            Orientation = buttonOrientation;
            Icon = Resources.CreateResourceCommand_Icon;
            DarkIcon = Resources.CreateResourceCommand_Icon_Dark;
        }
    }
}
