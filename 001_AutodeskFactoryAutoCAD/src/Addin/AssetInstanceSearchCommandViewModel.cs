/*
 * Configures how AssetInstanceSearchCommand appears on the ribbon. Its name, title, tooltip texts,
 * key tip and two icons come from resources, and stored size and orientation strings are converted
 * to enum values.
 */
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    using Autodesk.Factory.AutoCAD.Addin.Commands;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Windows;
    using System.Windows.Controls;

    internal class AssetInstanceSearchCommandViewModel : CommandViewModel<AssetInstanceSearchCommand>
    {
        #region Constructors

        public AssetInstanceSearchCommandViewModel()
        {
            Name = Resources.CommandProperty_AssetInstanceSearchCommand_Name;
            Title = Resources.CommandProperty_AssetInstanceSearchCommand_Title;
            Content = Resources.CommandProperty_AssetInstanceSearchCommand_Content;
            ExpandedContent = Resources.CommandProperty_AssetInstanceSearchCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_AssetInstanceSearchCommand_KeyTip;
            RibbonItemSize parsedSize;
            // The _DO_NOT_LOCALIZE key is fetched with the en-US culture so the text is the
            // English RibbonItemSize member name whatever the UI language. TryParse's result is
            // discarded, so a missing or misspelled value silently becomes the enum's default.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_AssetInstanceSearchCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedSize);
            Size = parsedSize;
            Orientation parsedOrientation;
            // As with size, a bad orientation value falls back to Orientation.Horizontal without
            // any error.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_AssetInstanceSearchCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedOrientation);
            Orientation = parsedOrientation;
            Icon = Resources.AssetInstanceSearchCommand_Icon;
            DarkIcon = Resources.AssetInstanceSearchCommand_Icon_Dark;
            }

        #endregion
    }
}
