/*
 * Sets up the ribbon button view model for BatchExplodeCommand entirely from the add-in's
 * resources. These supply the texts, key tip and light and dark icons, plus a button size and
 * orientation parsed from resource strings.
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
    internal class BatchExplodeCommandViewModel : CommandViewModel<BatchExplodeCommand>
    {
        public BatchExplodeCommandViewModel()
        {
            //
            // Configure ribbon button size and orientation
            //
            Name = Resources.CommandProperty_BatchExplodeCommand_Name;
            Title = Resources.CommandProperty_BatchExplodeCommand_Title;
            Content = Resources.CommandProperty_BatchExplodeCommand_Content;
            ExpandedContent = Resources.CommandProperty_BatchExplodeCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_BatchExplodeCommand_KeyTip;
            string keyString = "CommandProperty_BatchExplodeCommand_Size_DO_NOT_LOCALIZE";
            // The size text is read with EnglishCulture.culture instead of the UI culture. If the
            // key is absent, or the text is not an exact, case-sensitive RibbonItemSize name or
            // number, TryParse fails silently and the default enum value is used.
            Enum.TryParse(Resources.ResourceManager.GetString(keyString, EnglishCulture.culture), out RibbonItemSize buttonSize);
            Size = buttonSize;
            keyString = "CommandProperty_BatchExplodeCommand_Orientation_DO_NOT_LOCALIZE";
            Enum.TryParse(Resources.ResourceManager.GetString(keyString, EnglishCulture.culture), out Orientation buttonOrientation);
            Orientation = buttonOrientation;
            Icon = Resources.BatchExplodeCommand_Icon;
            DarkIcon = Resources.BatchExplodeCommand_Icon_Dark;
        }
    }
}
