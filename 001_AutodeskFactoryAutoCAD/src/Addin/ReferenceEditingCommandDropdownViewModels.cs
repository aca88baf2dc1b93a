/*
 * Supplies ribbon display data for seven more commands through the generic CommandViewModel base.
 * Each constructor copies five localizable strings from the generated Resources class and parses
 * size and orientation enums from DO_NOT_LOCALIZE keys read in the fixed English culture. Each
 * then sets a normal icon and a dark icon. Because Autodesk.Windows is imported, RibbonItemSize is
 * written unqualified here, while Orientation still needs its full namespace.
 */
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using System;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core;
using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Utils;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Windows;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Resource names are built from the command name, so renaming RealViewIndicatorGroupCommand
    /// means renaming every matching text, enum and icon entry too.
    /// </summary>
    internal class RealViewIndicatorGroupCommandViewModel : CommandViewModel<RealViewIndicatorGroupCommand>
    {
        public RealViewIndicatorGroupCommandViewModel()
        {
            Name = Resources.CommandProperty_RealViewIndicatorGroupCommand_Name;
            Title = Resources.CommandProperty_RealViewIndicatorGroupCommand_Title;
            Content = Resources.CommandProperty_RealViewIndicatorGroupCommand_Content;
            ExpandedContent = Resources.CommandProperty_RealViewIndicatorGroupCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_RealViewIndicatorGroupCommand_KeyTip;
            {
                var key = "CommandProperty_RealViewIndicatorGroupCommand_Size_DO_NOT_LOCALIZE";
                // Declared without initialization; TryParse always assigns it, so reading it
                // afterward compiles and is defined.
                RibbonItemSize ribbonItemSize;
                // On success the parsed member is stored. On failure the zero value is stored.
                // Numeric text such as "1" succeeds with the member whose value is 1, whether or
                // not that member exists.
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_RealViewIndicatorGroupCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                // Matching is case-sensitive. "Horizontal" and "Vertical" parse, any other
                // spelling falls back to Horizontal, and the returned flag is not examined.
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            // The dark icon is a separate resource entry, not derived from the normal one.
            Icon = Resources.RealViewIndicatorGroupCommand_Icon;
            DarkIcon = Resources.RealViewIndicatorGroupCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for PointCloudAttachCommand.
    /// </summary>
    internal class PointCloudAttachCommandViewModel : CommandViewModel<PointCloudAttachCommand>
    {
        public PointCloudAttachCommandViewModel()
        {
            Name = Resources.CommandProperty_PointCloudAttachCommand_Name;
            Title = Resources.CommandProperty_PointCloudAttachCommand_Title;
            Content = Resources.CommandProperty_PointCloudAttachCommand_Content;
            ExpandedContent = Resources.CommandProperty_PointCloudAttachCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_PointCloudAttachCommand_KeyTip;
            {
                // Read in the English culture so that no translation can change the enum name the
                // parser expects.
                var key = "CommandProperty_PointCloudAttachCommand_Size_DO_NOT_LOCALIZE";
                RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_PointCloudAttachCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            Icon = Resources.PointCloudAttachCommand_Icon;
            DarkIcon = Resources.PointCloudAttachCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// The underscore in the command name is kept in every resource key, as in
    /// CommandProperty_Gizmo_MoveCommand_Name.
    /// </summary>
    internal class Gizmo_MoveCommandViewModel : CommandViewModel<Gizmo_MoveCommand>
    {
        public Gizmo_MoveCommandViewModel()
        {
            Name = Resources.CommandProperty_Gizmo_MoveCommand_Name;
            Title = Resources.CommandProperty_Gizmo_MoveCommand_Title;
            Content = Resources.CommandProperty_Gizmo_MoveCommand_Content;
            ExpandedContent = Resources.CommandProperty_Gizmo_MoveCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_Gizmo_MoveCommand_KeyTip;
            {
                // Like every key here, this string is checked only when the constructor runs; a
                // mismatch gives the zero-value size rather than an error.
                var key = "CommandProperty_Gizmo_MoveCommand_Size_DO_NOT_LOCALIZE";
                RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_Gizmo_MoveCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            Icon = Resources.Gizmo_MoveCommand_Icon;
            DarkIcon = Resources.Gizmo_MoveCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for ConvertAssetChainCommand.
    /// </summary>
    internal class ConvertAssetChainCommandViewModel : CommandViewModel<ConvertAssetChainCommand>
    {
        public ConvertAssetChainCommandViewModel()
        {
            Name = Resources.CommandProperty_ConvertAssetChainCommand_Name;
            Title = Resources.CommandProperty_ConvertAssetChainCommand_Title;
            Content = Resources.CommandProperty_ConvertAssetChainCommand_Content;
            ExpandedContent = Resources.CommandProperty_ConvertAssetChainCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_ConvertAssetChainCommand_KeyTip;
            {
                var key = "CommandProperty_ConvertAssetChainCommand_Size_DO_NOT_LOCALIZE";
                RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                // Size is assigned through this and Orientation without it; both refer to
                // inherited members.
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_ConvertAssetChainCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            Icon = Resources.ConvertAssetChainCommand_Icon;
            DarkIcon = Resources.ConvertAssetChainCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for ConnectorConnectCommand.
    /// </summary>
    internal class ConnectorConnectCommandViewModel : CommandViewModel<ConnectorConnectCommand>
    {
        public ConnectorConnectCommandViewModel()
        {
            Name = Resources.CommandProperty_ConnectorConnectCommand_Name;
            Title = Resources.CommandProperty_ConnectorConnectCommand_Title;
            Content = Resources.CommandProperty_ConnectorConnectCommand_Content;
            ExpandedContent = Resources.CommandProperty_ConnectorConnectCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_ConnectorConnectCommand_KeyTip;
            {
                var key = "CommandProperty_ConnectorConnectCommand_Size_DO_NOT_LOCALIZE";
                RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_ConnectorConnectCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                // Assigned after Size; the two blocks are independent, so their order does not
                // affect either value.
                Orientation = orientation;
            }
            Icon = Resources.ConnectorConnectCommand_Icon;
            DarkIcon = Resources.ConnectorConnectCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for Associate3dCommand. The lower-case "d" in the name carries
    /// into its resource keys.
    /// </summary>
    internal class Associate3dCommandViewModel : CommandViewModel<Associate3dCommand>
    {
        public Associate3dCommandViewModel()
        {
            Name = Resources.CommandProperty_Associate3dCommand_Name;
            Title = Resources.CommandProperty_Associate3dCommand_Title;
            Content = Resources.CommandProperty_Associate3dCommand_Content;
            ExpandedContent = Resources.CommandProperty_Associate3dCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_Associate3dCommand_KeyTip;
            {
                var key = "CommandProperty_Associate3dCommand_Size_DO_NOT_LOCALIZE";
                RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_Associate3dCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            Icon = Resources.Associate3dCommand_Icon;
            // Both icon properties are set last, after all text and layout values.
            DarkIcon = Resources.Associate3dCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for RefreshAssetsCommand, the last of the seven in this file.
    /// </summary>
    internal class RefreshAssetsCommandViewModel : CommandViewModel<RefreshAssetsCommand>
    {
        public RefreshAssetsCommandViewModel()
        {
            Name = Resources.CommandProperty_RefreshAssetsCommand_Name;
            Title = Resources.CommandProperty_RefreshAssetsCommand_Title;
            Content = Resources.CommandProperty_RefreshAssetsCommand_Content;
            ExpandedContent = Resources.CommandProperty_RefreshAssetsCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_RefreshAssetsCommand_KeyTip;
            {
                var key = "CommandProperty_RefreshAssetsCommand_Size_DO_NOT_LOCALIZE";
                RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_RefreshAssetsCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                // A missing or misspelled orientation entry leaves this command at Horizontal.
                Orientation = orientation;
            }
            Icon = Resources.RefreshAssetsCommand_Icon;
            // Requires a RefreshAssetsCommand_Icon_Dark entry in the generated resources for this
            // line to compile.
            DarkIcon = Resources.RefreshAssetsCommand_Icon_Dark;
        }
    }
}
