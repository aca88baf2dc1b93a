/*
 * Supplies ribbon display data for CreateProcessAnalysisModelCommand. Localized strings fill Name
 * through KeyTip, and size and orientation come from culture-fixed resource strings that are
 * parsed into enums before the icons are set.
 */
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    using Autodesk.Factory.AutoCAD.Addin.Commands;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Windows;
    using System.Windows.Controls;

    internal class CreateProcessAnalysisModelCommandViewModel : CommandViewModel<CreateProcessAnalysisModelCommand>
    {
        #region Constructors

        public CreateProcessAnalysisModelCommandViewModel()
        {
            Name = Resources.CommandProperty_CreateProcessAnalysisModelCommand_Name;
            Title = Resources.CommandProperty_CreateProcessAnalysisModelCommand_Title;
            Content = Resources.CommandProperty_CreateProcessAnalysisModelCommand_Content;
            ExpandedContent = Resources.CommandProperty_CreateProcessAnalysisModelCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_CreateProcessAnalysisModelCommand_KeyTip;
            RibbonItemSize parsedSize;
            // Only the DO_NOT_LOCALIZE keys are read by string name with EnglishCulture.culture,
            // so the parser sees the en-US member name. A failed parse is not checked and leaves
            // parsedSize at its zero value.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_CreateProcessAnalysisModelCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedSize);
            Size = parsedSize;
            Orientation parsedOrientation;
            // Same pattern as size: an invalid string gives Orientation.Horizontal.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_CreateProcessAnalysisModelCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedOrientation);
            Orientation = parsedOrientation;
            Icon = Resources.CreateProcessAnalysisModelCommand_Icon;
            DarkIcon = Resources.CreateProcessAnalysisModelCommand_Icon_Dark;
            }

        #endregion
    }
}
