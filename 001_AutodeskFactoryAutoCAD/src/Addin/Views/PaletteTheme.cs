/*
 * Supplies the brushes, colors, images and styles that palette views bind to. Most getters read
 * ThemeManager.PaletteSettings.CurrentTheme on each call, so they return the theme that is active
 * at that moment rather than a cached value. Two border brushes are built once from fixed colors
 * and stay the same across theme switches. The constructor subscribes to the shared palette
 * settings, and a theme switch is passed on to PropertyChanged listeners, the open
 * ResourcePropertyPalette and ThemeChanged subscribers, in that order.
 */
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.Core.Wpf.Themes;
using Autodesk.Windows;
using Autodesk.Windows.Themes;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    public class PaletteTheme : IPaletteTheme, INotifyPropertyChanged
    {
        /// <summary>
        /// Created once in the constructor from selectedBorderColor and returned unchanged by
        /// SelectedItemBorderBrush, so it does not follow theme changes.
        /// </summary>
        private Brush selectedItemBorderBrush;
        /// <summary>
        /// Created once in the constructor from killFocusBorderColor and returned by
        /// KillFocusBorderBrush; like the selected border brush, it is not re-read from the theme.
        /// </summary>
        private Brush killFocusBorderBrush;
        private readonly Color selectedBorderColor = new Color() { A = 255, R = 154, G = 223, B = 254 };
        private readonly Color killFocusBorderColor = new Color() { A = 255, R = 154, G = 223, B = 254 };

        /// <summary>
        /// Absolute pack URI to the XAML resource dictionary that ScrollViewerStyle loads.
        /// </summary>
        private readonly string resourcePath = "pack://application:,,,/Autodesk.Factory.AutoCAD.Addin;component/Views/AcadPropertiesPaletteRes.xaml";
        /// <summary>
        /// Key looked up in the dictionary at resourcePath; if it is absent, ScrollViewerStyle
        /// returns null.
        /// </summary>
        private readonly string scollBarStyleName = "PaletteScrollView";

        public PaletteTheme()
        {
            this.selectedItemBorderBrush = new SolidColorBrush(selectedBorderColor);
            this.killFocusBorderBrush = new SolidColorBrush(killFocusBorderColor);
            // Hooking the shared settings object lets every instance react to theme switches
            // without polling; the handler filters for the one property it cares about.
            ThemeManager.PaletteSettings.PropertyChanged += this.PaletteSettings_PropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void PaletteSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other settings changes are ignored, so listeners are notified only when the whole
            // theme is swapped.
            if (e.PropertyName != "CurrentTheme") { return; }
            // Both the palette image refresh and the PropertyChanged notification run only when
            // something is subscribed to PropertyChanged; ThemeChanged below is raised either way.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(""));
                // Looks up the open ResourcePropertyPalette so its button images can be reloaded
                // for the new theme; a null result means there is nothing to refresh.
                var palette = PaletteContainer.GetPaletteSet<ResourcePropertyPalette>();
                if (palette != null)
                {
                    palette.GetViewModelButtonImage();
                }
            }
            // Raised after the bindings and palette images have been updated, so ThemeChanged
            // handlers see the new theme's values.
            this.ThemeChanged?.Invoke(this, new EventArgs());
        }

        #region IPaletteTheme Members

        public Brush ActiveTextBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.ActiveTextBrush;
            }
        }

        public Brush ComboBoxBackgroundBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.ComboBoxBackgroundBrush;
            }
        }

        public Brush PaletteBackgroundBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.TabBackgroundBrush;
            }
        }

        public Brush TableHeaderBackgroundBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.CategoryBackgroundBrush;
            }
        }

        public Brush SelectedItemBackgroundBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.ListBoxSelectBackgroundBrush;
            }
        }

        public Brush SelectedItemBorderBrush
        {
            get
            {
                return selectedItemBorderBrush;
            }
        }

        public Brush KillFocusBackgroundBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.ListBoxSelectBackgroundBrush;
            }
        }

        public Brush KillFocusBorderBrush
        {
            get
            {
                return killFocusBorderBrush;
            }
        }

        public Brush ControlBorderBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.ControlBorderBrush;
            }
        }

        public Brush ExpandablePropertyCtrlBackgroundBrush
        {
            get
            {
                // Delegates to PaletteBackgroundBrush, so expandable controls always share the
                // palette background and follow theme changes with it.
                return this.PaletteBackgroundBrush;
            }
        }

        public Brush ExpandablePropertyCtrlToggleButtonStroke
        {
            get
            {
                // Reuses ActiveTextBrush so the toggle glyph matches the current text color in
                // both light and dark themes.
                return this.ActiveTextBrush;
            }
        }

        public Color ExpandablePropertyCtrlGridlineColor
        {
            get
            {
                // Fixed color that does not depend on the theme; a new Color value is built on
                // each read.
                return new Color() { A = 255, R = 80, G = 80, B = 80 };
            }
        }

        public Brush GreyForgroundBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.InactiveTextBrush;
            }
        }


        public Brush ButtonHoverBorderBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.SquareButtonHoverBorderBrush;
            }
        }

        public Brush ButtonBackgroundHoverBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.SquareButtonHoverBackgroundBrush;
            }
        }

        public Brush ComboBoxArrowBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.ComboBoxArrowBrush;
            }
        }

        public Brush ComboBoxHoverBackgroundBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.ComboBoxHoverBackgroundBrush;
            }
        }
        #endregion IPaletteTheme Members
        #region IPreferenceTheme

        public System.Drawing.Image AlphabeticalButtonPicture { get { return null; } }
        public System.Drawing.Image RevertButtonPicture { get { return null; } }
        public event EventHandler ThemeChanged;

        public bool IsDark
        {
            get { return ThemeManager.PaletteSettings.CurrentTheme.IsDark; }
        }

        public System.Drawing.Image RefreshButtonPicture
        {
            get
            {
                // Chooses the dark or light refresh icon from the current theme's IsDark flag on
                // each read, so the icon tracks theme switches.
                if (IsDark)
                {
                    return Autodesk.Factory.Core.Properties.Resource.refreshIcon_Dark;
                }
                else
                {
                    return Autodesk.Factory.Core.Properties.Resource.refreshIcon;
                }

            }
        }

        public System.Drawing.Image UpdateButtonPicture { get { return null; } }
        public System.Drawing.Image UpdateAllButtonPicture { get { return null; } }
        public System.Drawing.Image EnableVariantButtonPicture { get { return null; } }

        public System.Drawing.Image MeasureButtonPicture
        {
            get
            {
                // Unlike RefreshButtonPicture, this reads the dark flag from
                // PaletteThemes.CurrentTheme and not from ThemeManager.PaletteSettings.
                if (Autodesk.Factory.Core.Wpf.Themes.PaletteThemes.CurrentTheme.IsDark)
                {
                    return Autodesk.Factory.Core.Properties.Resource.measure_Dark;
                }
                else
                {
                    return Autodesk.Factory.Core.Properties.Resource.measure;
                }
            }
        }



        #endregion

        #region IPaletteThemes

        public Brush PaletteScrollBarThumBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.ScrollBarThumbBrush;
            }
        }
        public Style ScrollViewerStyle
        {
            get
            {
                // A new ResourceDictionary is built and loaded from resourcePath on every read, so
                // each call parses the XAML again and returns a Style from a fresh dictionary.
                var theRes = new ResourceDictionary();
                theRes.Source = new Uri(resourcePath, UriKind.Absolute);
                // The as cast yields null if the key is missing or the entry is not a Style.
                return theRes[this.scollBarStyleName] as Style;
            }
        }

        public Brush ExpanderHeaderBrush
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.ActiveTextBrush;
            }
        }
        public Brush DataGridCellBackground
        {
            get
            {
                return ThemeManager.PaletteSettings.CurrentTheme.TabBackgroundBrush;
            }
        }
        #endregion
    }
}
