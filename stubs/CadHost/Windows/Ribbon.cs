// Stand-in for the host's ribbon, quick access toolbar, help menu and palette theme (part 001's needs): plain records of
// what the code adds, found again by id; nothing is drawn. Images and brushes are the real WPF types.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
        /// <summary>The help button's menu.</summary>
        public static RibbonMenuButton HelpButton { get; } = new RibbonMenuButton { Id = "ID_HelpButton" };
        public static QuickAccessToolBarSource QuickAccessToolBar { get; } = new QuickAccessToolBarSource();
    }

    public enum RibbonItemSize { Standard = 0, Large = 1 }

    public class RibbonToolTip
    {
        public string Title { get; set; }
        public object Content { get; set; }
        public object ExpandedContent { get; set; }
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
    }

    public class RibbonItem
    {
        object m_image, m_largeImage, m_orientation;

        public string Id { get; set; }
        public string UID { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string KeyTip { get; set; }
        public bool ShowText { get; set; } = true;
        public bool ShowImage { get; set; } = true;
        public RibbonItemSize Size { get; set; }
        public object ToolTip { get; set; }
        public bool IsToolTipEnabled { get; set; } = true;
        /// <summary>Handed to the command handler when the item is used.</summary>
        public object CommandParameter { get; set; }
        public ImageSource Image { get => (ImageSource)m_image; set => m_image = value; }
        public ImageSource LargeImage { get => (ImageSource)m_largeImage; set => m_largeImage = value; }
        /// <summary>How the text stands beside the image (horizontal unless set).</summary>
        public Orientation Orientation { get => m_orientation is Orientation o ? o : Orientation.Horizontal; set => m_orientation = value; }
    }

    public class RibbonButton : RibbonItem
    {
        /// <summary>What runs when the button is pressed (given the button).</summary>
        public ICommand CommandHandler { get; set; }
    }

    public class RibbonToggleButton : RibbonButton
    {
        public bool IsChecked { get; set; }
    }

    public class RibbonMenuItem : RibbonButton { }

    /// <summary>A button that opens a menu of items.</summary>
    public class RibbonMenuButton : RibbonButton
    {
        public event EventHandler DropDownOpened;

        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();

        /// <summary>The user opens the menu: DropDownOpened is told before its items are shown.</summary>
        public void OpenDropDown() => DropDownOpened?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The content of a panel: its title and items.</summary>
    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsActive { get; set; }
        /// <summary>A tab shown only in a context (e.g. while a block is edited).</summary>
        public bool IsContextualTab { get; set; }
        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();
    }

    /// <summary>The ribbon: its tabs, and items found by id.</summary>
    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();

        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);

        public RibbonItem FindItem(string id, bool activeTabOnly, bool searchMenus) => FindItem(id, activeTabOnly, out _, out _, searchMenus);

        /// <summary>The first item with the id in the tabs' panels (only the active tab's if asked; the items of
        /// menu buttons too if asked), with the panel and tab holding it; null when there is none.</summary>
        public RibbonItem FindItem(string id, bool activeTabOnly, out RibbonPanel parentPanel, out RibbonTab parentTab, bool searchMenus)
        {
            foreach (var tab in Tabs.Where(t => !activeTabOnly || t.IsActive))
                foreach (var panel in tab.Panels.Where(p => p.Source != null))
                {
                    var item = Find(panel.Source.Items, id, searchMenus);
                    if (item == null) continue;
                    parentPanel = panel;
                    parentTab = tab;
                    return item;
                }
            parentPanel = null;
            parentTab = null;
            return null;
        }

        static RibbonItem Find(IEnumerable<RibbonItem> items, string id, bool searchMenus)
        {
            foreach (var item in items)
            {
                if (item.Id == id) return item;
                var inMenu = searchMenus && item is RibbonMenuButton menu ? Find(menu.Items, id, true) : null;
                if (inMenu != null) return inMenu;
            }
            return null;
        }
    }
}

namespace Autodesk.Windows.ToolBars
{
    /// <summary>The quick access toolbar's items.</summary>
    public class QuickAccessToolBarSource
    {
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();

        /// <summary>Adds the item among the toolbar's standard items.</summary>
        public void AddStandardItem(RibbonItem item) => Items.Add(item);
    }
}

namespace Autodesk.Windows.Themes
{
    public static class ThemeManager
    {
        public static PaletteSettings PaletteSettings { get; } = new PaletteSettings();
    }

    /// <summary>The palettes' settings: the current colour theme (light at start).</summary>
    public class PaletteSettings : INotifyPropertyChanged
    {
        ColorTheme m_currentTheme = ColorTheme.Light;

        public event PropertyChangedEventHandler PropertyChanged;

        public ColorTheme CurrentTheme
        {
            get => m_currentTheme;
            set
            {
                if (m_currentTheme == value) return;
                m_currentTheme = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentTheme)));
            }
        }
    }

    /// <summary>A colour theme of the palettes; each brush is made from the theme's colours (ARGB) when asked for.</summary>
    public class ColorTheme
    {
        public static ColorTheme Light { get; } = new ColorTheme(false, 0xFF000000, 0xFF808080, 0xFFF5F5F5, 0xFFA0A0A0, 0xFFCCE8FF);
        public static ColorTheme Dark { get; } = new ColorTheme(true, 0xFFF5F5F5, 0xFF9A9A9A, 0xFF3B4453, 0xFF5A6270, 0xFF4A5E7A);

        readonly uint m_text, m_inactiveText, m_background, m_border, m_highlight;

        ColorTheme(bool isDark, uint text, uint inactiveText, uint background, uint border, uint highlight)
        {
            IsDark = isDark; m_text = text; m_inactiveText = inactiveText; m_background = background; m_border = border; m_highlight = highlight;
        }

        public bool IsDark { get; }
        public Brush ActiveTextBrush => Make(m_text);
        public Brush InactiveTextBrush => Make(m_inactiveText);
        public Brush ComboBoxBackgroundBrush => Make(m_background);
        public Brush TabBackgroundBrush => Make(m_background);
        public Brush CategoryBackgroundBrush => Make(m_background);
        public Brush ListBoxSelectBackgroundBrush => Make(m_highlight);
        public Brush SquareButtonHoverBackgroundBrush => Make(m_highlight);
        public Brush ComboBoxHoverBackgroundBrush => Make(m_highlight);
        public Brush ControlBorderBrush => Make(m_border);
        public Brush SquareButtonHoverBorderBrush => Make(m_border);
        public Brush ComboBoxArrowBrush => Make(m_inactiveText);
        public Brush ScrollBarThumbBrush => Make(m_inactiveText);

        static Brush Make(uint argb) => new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>The host's ribbon window, holding the ribbon.</summary>
    public class RibbonPaletteSet
    {
        internal RibbonPaletteSet() { }
        public Autodesk.Windows.RibbonControl RibbonControl => Autodesk.Windows.ComponentManager.Ribbon;
    }

    public static class RibbonServices
    {
        public static RibbonPaletteSet RibbonPaletteSet { get; } = new RibbonPaletteSet();
    }
}
