/*
 * Describes how PointCloudReCapCommand is shown on the ribbon. Text properties and the two icons
 * are read from resources, and the size and orientation strings are parsed into enum values in the
 * constructor.
 */
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    using Autodesk.Factory.AutoCAD.Addin.Commands;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Windows;
    using System.Windows.Controls;

    internal class PointCloudReCapCommandViewModel : CommandViewModel<PointCloudReCapCommand>
    {
        #region Constructors

        public PointCloudReCapCommandViewModel()
        {
            Name = Resources.CommandProperty_PointCloudReCapCommand_Name;
            Title = Resources.CommandProperty_PointCloudReCapCommand_Title;
            Content = Resources.CommandProperty_PointCloudReCapCommand_Content;
            ExpandedContent = Resources.CommandProperty_PointCloudReCapCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_PointCloudReCapCommand_KeyTip;
            RibbonItemSize parsedSize;
            // EnglishCulture.culture pins this lookup to the en-US entry so the enum parser gets a
            // member name in every UI language. Parse failure is not reported, and parsedSize
            // stays at its zero value.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_PointCloudReCapCommand_Size_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedSize);
            Size = parsedSize;
            Orientation parsedOrientation;
            // Here too, a missing or invalid string results in Orientation.Horizontal.
            Enum.TryParse(Resources.ResourceManager.GetString("CommandProperty_PointCloudReCapCommand_Orientation_DO_NOT_LOCALIZE", EnglishCulture.culture), out parsedOrientation);
            Orientation = parsedOrientation;
            Icon = Resources.PointCloudReCapCommand_Icon;
            DarkIcon = Resources.PointCloudReCapCommand_Icon_Dark;
            }

        #endregion
    }
}
