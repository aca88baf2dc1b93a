/*
 * Supplies the ribbon display data for the block browser command. Its five localizable strings
 * come from the generated resource properties. Its button size and layout orientation are parsed
 * from fixed English resource strings into enums, and each falls back to its enum's zero value
 * when parsing fails.
 */
using System;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Autodesk.Factory.Core;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Addin.Properties;

namespace Autodesk.Factory.AutoCAD.Addin
{
    internal class BlockBrowserCommandViewModel : CommandViewModel<BlockBrowserCommand>
    {
        public BlockBrowserCommandViewModel()
        {
            Name = Resources.CommandProperty_BlockBrowserCommand_Name;
            Title = Resources.CommandProperty_BlockBrowserCommand_Title;
            Content = Resources.CommandProperty_BlockBrowserCommand_Content;
            ExpandedContent = Resources.CommandProperty_BlockBrowserCommand_ExpandedContent;
            KeyTip = Resources.CommandProperty_BlockBrowserCommand_KeyTip;
            {
                var key = "CommandProperty_BlockBrowserCommand_Size_DO_NOT_LOCALIZE";
                Autodesk.Windows.RibbonItemSize ribbonItemSize;
                // GetString with a fixed culture keeps translations from changing the enum text. A
                // missing key, or a name with the wrong case, makes TryParse return false; that
                // result is not checked, so the zero value is kept.
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out ribbonItemSize);
                this.Size = ribbonItemSize;
            }
            {
                var key = "CommandProperty_BlockBrowserCommand_Orientation_DO_NOT_LOCALIZE";
                Orientation orientation;
                Enum.TryParse(Resources.ResourceManager.GetString(key, EnglishCulture.culture), out orientation);
                Orientation = orientation;
            }
            Icon = Resources.BlockBrowserCommand_Icon;
            DarkIcon = Resources.BlockBrowserCommand_Icon_Dark;
        }
    }
}
