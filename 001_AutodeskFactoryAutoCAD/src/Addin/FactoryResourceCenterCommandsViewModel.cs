/*
 * Supplies ribbon display data for seven commands, and the generic CommandViewModel base ties each
 * view model to its command type. Every constructor runs the same sequence. It copies five
 * localizable strings from the generated Resources class, then parses a size and an orientation
 * from keys ending in DO_NOT_LOCALIZE, read in the fixed English culture. Last, it assigns a
 * normal icon and a dark icon. The classes share no state except the static resource lookup.
 */
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using System;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core;
using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.DatabaseServices;
namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Resource names follow CommandProperty_&lt;command&gt;_&lt;field&gt; for text and
    /// &lt;command&gt;_Icon for images. Adding a command here therefore needs matching resource
    /// entries, because the generated properties used below must exist for the code to compile.
    /// </summary>
    internal class IdeaStationUriCommandViewModel : CommandViewModel<IdeaStationUriCommand>
    {
        public IdeaStationUriCommandViewModel()
        {
            Name = Resources.CommandProperty_IdeaStationUriCommand_Name;
            Title = Resources.CommandProperty_IdeaStationUriCommand_Title;
            Content = Resources.CommandProperty_IdeaStationUriCommand_Content;
            ExpandedContent = Resources.CommandProperty_IdeaStationUriCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_IdeaStationUriCommand_KeyTip;
            {
                // The key is a plain string, so the compiler does not check it. If it does not
                // match an entry, GetString returns null, TryParse fails, and Size gets the enum's
                // zero value.
                var key = "CommandProperty_IdeaStationUriCommand_Size_DO_NOT_LOCALIZE";
                Autodesk.Windows.RibbonItemSize ribbonItemSize;
                // This TryParse overload is case-sensitive and also accepts numeric text. A digit
                // string succeeds even when no member has that value.
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_IdeaStationUriCommand_Orientation_DO_NOT_LOCALIZE";
                // Fully qualified because System.Windows.Controls is not imported in this file.
                System.Windows.Controls.Orientation orientation;
                // Worked cases: "Vertical" gives Orientation.Vertical. "vertical" fails and leaves
                // Horizontal, the zero value. "7" succeeds with the undefined value 7.
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            // Icon and DarkIcon read separate resource images, so each command needs both entries.
            Icon = Resources.IdeaStationUriCommand_Icon;
            DarkIcon = Resources.IdeaStationUriCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Same construction sequence as the view model above, keyed on TwitterUriCommand. Only the
    /// resource prefixes differ, so a copied block must have every resource name renamed together.
    /// </summary>
    internal class TwitterUriCommandViewModel : CommandViewModel<TwitterUriCommand>
    {
        public TwitterUriCommandViewModel()
        {
            Name = Resources.CommandProperty_TwitterUriCommand_Name;
            Title = Resources.CommandProperty_TwitterUriCommand_Title;
            Content = Resources.CommandProperty_TwitterUriCommand_Content;
            ExpandedContent = Resources.CommandProperty_TwitterUriCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_TwitterUriCommand_KeyTip;
            {
                // Reading with EnglishCulture.culture means a satellite assembly for another
                // language is not consulted for this value, even if it holds the same key.
                var key = "CommandProperty_TwitterUriCommand_Size_DO_NOT_LOCALIZE";
                Autodesk.Windows.RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_TwitterUriCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            Icon = Resources.TwitterUriCommand_Icon;
            DarkIcon = Resources.TwitterUriCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for FacebookUriCommand.
    /// </summary>
    internal class FacebookUriCommandViewModel : CommandViewModel<FacebookUriCommand>
    {
        public FacebookUriCommandViewModel()
        {
            Name = Resources.CommandProperty_FacebookUriCommand_Name;
            Title = Resources.CommandProperty_FacebookUriCommand_Title;
            Content = Resources.CommandProperty_FacebookUriCommand_Content;
            ExpandedContent = Resources.CommandProperty_FacebookUriCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_FacebookUriCommand_KeyTip;
            {
                var key = "CommandProperty_FacebookUriCommand_Size_DO_NOT_LOCALIZE";
                Autodesk.Windows.RibbonItemSize ribbonItemSize;
                // The out variable is written even when parsing fails, so Size is always assigned
                // here and never keeps a value set earlier by the base class.
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_FacebookUriCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            Icon = Resources.FacebookUriCommand_Icon;
            DarkIcon = Resources.FacebookUriCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for YoutubeUriCommand.
    /// </summary>
    internal class YoutubeUriCommandViewModel : CommandViewModel<YoutubeUriCommand>
    {
        public YoutubeUriCommandViewModel()
        {
            Name = Resources.CommandProperty_YoutubeUriCommand_Name;
            Title = Resources.CommandProperty_YoutubeUriCommand_Title;
            Content = Resources.CommandProperty_YoutubeUriCommand_Content;
            ExpandedContent = Resources.CommandProperty_YoutubeUriCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_YoutubeUriCommand_KeyTip;
            {
                var key = "CommandProperty_YoutubeUriCommand_Size_DO_NOT_LOCALIZE";
                Autodesk.Windows.RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_YoutubeUriCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                // The left side is the inherited Orientation property. The lower-case local holds
                // the parsed value.
                Orientation = orientation;
            }
            Icon = Resources.YoutubeUriCommand_Icon;
            DarkIcon = Resources.YoutubeUriCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for OpenDiscussionForumCommand. Its resource keys embed the full
    /// command name.
    /// </summary>
    internal class OpenDiscussionForumCommandViewModel : CommandViewModel<OpenDiscussionForumCommand>
    {
        public OpenDiscussionForumCommandViewModel()
        {
            Name = Resources.CommandProperty_OpenDiscussionForumCommand_Name;
            Title = Resources.CommandProperty_OpenDiscussionForumCommand_Title;
            Content = Resources.CommandProperty_OpenDiscussionForumCommand_Content;
            ExpandedContent = Resources.CommandProperty_OpenDiscussionForumCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_OpenDiscussionForumCommand_KeyTip;
            {
                var key = "CommandProperty_OpenDiscussionForumCommand_Size_DO_NOT_LOCALIZE";
                Autodesk.Windows.RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_OpenDiscussionForumCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                // A null string from a missing key makes TryParse return false rather than throw,
                // so construction continues.
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            Icon = Resources.OpenDiscussionForumCommand_Icon;
            DarkIcon = Resources.OpenDiscussionForumCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for FactoryHelpCommand.
    /// </summary>
    internal class FactoryHelpCommandViewModel : CommandViewModel<FactoryHelpCommand>
    {
        public FactoryHelpCommandViewModel()
        {
            Name = Resources.CommandProperty_FactoryHelpCommand_Name;
            Title = Resources.CommandProperty_FactoryHelpCommand_Title;
            Content = Resources.CommandProperty_FactoryHelpCommand_Content;
            ExpandedContent = Resources.CommandProperty_FactoryHelpCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_FactoryHelpCommand_KeyTip;
            {
                var key = "CommandProperty_FactoryHelpCommand_Size_DO_NOT_LOCALIZE";
                Autodesk.Windows.RibbonItemSize ribbonItemSize;
                // The parse result is not checked, so an unrecognized size string gives no error
                // and shows up only as the zero-value size.
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_FactoryHelpCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            Icon = Resources.FactoryHelpCommand_Icon;
            DarkIcon = Resources.FactoryHelpCommand_Icon_Dark;
        }
    }
    /// <summary>
    /// Follows the shared sequence for FactoryWhatsnewCommand, the last of the seven.
    /// </summary>
    internal class FactoryWhatsnewCommandViewModel : CommandViewModel<FactoryWhatsnewCommand>
    {
        public FactoryWhatsnewCommandViewModel()
        {
            Name = Resources.CommandProperty_FactoryWhatsnewCommand_Name;
            Title = Resources.CommandProperty_FactoryWhatsnewCommand_Title;
            Content = Resources.CommandProperty_FactoryWhatsnewCommand_Content;
            ExpandedContent = Resources.CommandProperty_FactoryWhatsnewCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_FactoryWhatsnewCommand_KeyTip;
            {
                var key = "CommandProperty_FactoryWhatsnewCommand_Size_DO_NOT_LOCALIZE";
                Autodesk.Windows.RibbonItemSize ribbonItemSize;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_FactoryWhatsnewCommand_Orientation_DO_NOT_LOCALIZE";
                System.Windows.Controls.Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            // Icon resource names lack the CommandProperty_ prefix used by the text and enum keys.
            Icon = Resources.FactoryWhatsnewCommand_Icon;
            DarkIcon = Resources.FactoryWhatsnewCommand_Icon_Dark;
        }
    }
}
