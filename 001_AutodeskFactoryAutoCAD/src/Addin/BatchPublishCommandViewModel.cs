/*
 * Builds the ribbon view model for BatchPublishCommand. It copies the text properties and two
 * icons from resources and turns resource strings into the button's size and orientation.
 */
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    using Autodesk.Factory.AutoCAD.Addin.Commands;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Windows;
    using System.Windows.Controls;

    internal class BatchPublishCommandViewModel : CommandViewModel<BatchPublishCommand>
    {
        #region Constructors

        public BatchPublishCommandViewModel()
        {
            Name = Resources.CommandProperty_BatchPublishCommand_Name;
            Title = Resources.CommandProperty_BatchPublishCommand_Title;
            Content = Resources.CommandProperty_BatchPublishCommand_Content;
            ExpandedContent = Resources.CommandProperty_BatchPublishCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_BatchPublishCommand_KeyTip;
            RibbonItemSize parsedSize;
            // Enum.TryParse is case-sensitive here and its bool result is unused. For a null or
            // unknown string, parsedSize ends as default(RibbonItemSize), so no exception reaches
            // the constructor.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_BatchPublishCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedSize);
            Size = parsedSize;
            Orientation parsedOrientation;
            // The lookup uses en-US so translated resources cannot change the parsed Orientation.
            // A parse failure gives Horizontal.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_BatchPublishCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedOrientation);
            Orientation = parsedOrientation;
            Icon = Resources.BatchPublishCommand_Icon;
            DarkIcon = Resources.BatchPublishCommand_Icon_Dark;
            }

        #endregion
    }
}
