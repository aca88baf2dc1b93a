/*
 * Fills the ribbon button view model for ExportDataCommand from resources, including a size and an
 * orientation stored as resource text.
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
    internal class ExportDataCommandViewModel : CommandViewModel<ExportDataCommand>
    {
        public ExportDataCommandViewModel()
        {
            //
            // Configure ribbon button size and orientation
            //
            Name = Resources.CommandProperty_ExportDataCommand_Name;
            Title = Resources.CommandProperty_ExportDataCommand_Title;
            Content = Resources.CommandProperty_ExportDataCommand_Content;
            ExpandedContent = Resources.CommandProperty_ExportDataCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_ExportDataCommand_KeyTip;
            string keyString = "CommandProperty_ExportDataCommand_Size_DO_NOT_LOCALIZE";
            // The DO_NOT_LOCALIZE key is read through EnglishCulture.culture, not the UI culture.
            // When TryParse fails, because the key is absent or the text matches no RibbonItemSize
            // name or number with the same case, buttonSize is the enum default and no error is
            // reported.
            Enum.TryParse(Resources.ResourceManager.GetString(keyString, EnglishCulture.culture), out RibbonItemSize buttonSize);
            Size = buttonSize;
            keyString = "CommandProperty_ExportDataCommand_Orientation_DO_NOT_LOCALIZE";
            Enum.TryParse(Resources.ResourceManager.GetString(keyString, EnglishCulture.culture), out Orientation buttonOrientation);
            Orientation = buttonOrientation;
            Icon = Resources.ExportDataCommand_Icon;
            DarkIcon = Resources.ExportDataCommand_Icon_Dark;
        }
    }
}
