/*
 * Wraps a new add-in command so ribbon controls can bind to it as an ICommand and read its text
 * and icons. Execute either sends the underscore-prefixed command string to the active document's
 * command line or runs the command object directly, depending on RequiresActiveDocument. Icons
 * come from the light or dark icon according to the current palette theme, decoded to a 16 or 32
 * pixel frame. A theme change raises notifications for both icon properties so bound controls
 * reload them.
 */
using Autodesk.Factory.Core.Wpf.Themes;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.Windows;
using System.Windows.Media.Imaging;
using Autodesk.Factory.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Addin.Ribbon
{
    /// <summary>
    /// ViewModel for a command.
    /// </summary>
    /// <typeparam name="TCommand"> The type of command. </typeparam>
    internal class CommandViewModel<TCommand> : INotifyPropertyChanged, ICommand
        where TCommand : AddinCommand, new()
    {
        // ====================================================
        #region Member Variables

        private AddinCommand cmd;
        /// <summary>
        /// Pixel widths looked up among the icon's frames for the large and small ribbon images.
        /// </summary>
        private const int LARGESIZE = 32;
        private const int SMALLSIZE = 16;

        #endregion Member Variables
        // ====================================================
        #region Constructors

        internal CommandViewModel()
        {
            // The command instance is created once here and reused for every CanExecute and
            // Execute call through this view model.
            this.cmd = new TCommand();
            // Subscribing to palette changes lets the icon properties refresh when the theme
            // switches between light and dark.
            Autodesk.Windows.Themes.ThemeManager.PaletteSettings.PropertyChanged += PaletteSettings_PropertyChanged;
        }

        #endregion Constructors
        // ====================================================
        #region ICommand Implementation

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            return (this.cmd.CanExecute());
        }

        public void Execute(object parameter)
        {
            // Execute re-checks CanExecute itself, so a call that bypasses the binding's enable
            // check still does nothing when the command cannot run.
            if (this.CanExecute(parameter))
            {
                if (this.cmd.RequiresActiveDocument)
                {
                    Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    // With no active document there is nowhere to send the command, so the call
                    // returns silently.
                    if (doc == null) return;
                    // The command is queued on the document's command line rather than run here;
                    // CommandParameter supplies the underscore prefix, so LINE is sent as _LINE.
                    doc.SendCommandToExecute(this.CommandParameter, SendCommandOptions.DoNotHandleErrors |
                    SendCommandOptions.FlushCharStream | SendCommandOptions.ActivateViewport);
                }
                else
                {
                    this.cmd.Execute();
                }
            }
        }


        #endregion ICommand Implementation
        // ====================================================
        #region Public properties


        public bool ShowText { get; } = true;

        public string CommandString
        {
            get { return cmd.CommandString; }
        }

        public string CommandParameter
        {
            get 
            {
                // An existing leading underscore is kept, so _LINE stays _LINE rather than
                // becoming __LINE.
                if (cmd.CommandString.StartsWith("_"))
                    return cmd.CommandString;

                return "_" + cmd.CommandString; 
            }
        }

        public string Command
        {
            // Returns the raw command string upper-cased, without the underscore prefix that
            // CommandParameter adds.
            get { return cmd.CommandString.ToUpper(); }
        }
        #endregion Public properties

        // ====================================================
        #region INotifyPropertyChanged Implementation and Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the name used for the menu item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the content object.
        /// This can be a string or any other object.
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// Gets or sets the expanded content object.
        /// </summary>
        public object ExpandedContent { get; set; }

        /// <summary>
        /// Gets or sets the key tip.
        /// </summary>
        public string KeyTip { get; set; }

        /// <summary>
        /// Gets or sets the orientation (text orientation).
        /// </summary>
        public System.Windows.Controls.Orientation Orientation { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        public RibbonItemSize Size { get; set; }

        public System.Drawing.Icon Icon { get; set; }

        public System.Drawing.Icon DarkIcon { get; set; }

        public BitmapFrame SmallIcon
        {
            get
            {
                return GetBitmapFrame(SMALLSIZE);
            }
        }

        public BitmapFrame LargeIcon
        {
            get
            {
                return GetBitmapFrame(LARGESIZE);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Implementation and Properties
        // ====================================================
        #region Private Helpers Method

        private void PaletteSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both icon properties are announced because the light or dark icon choice affects the
            // small and the large image alike.
            OnPropertyChanged("SmallIcon");
            OnPropertyChanged("LargeIcon");
        }

        /// <summary>
        /// The current icon is saved to a memory stream and decoded so each frame can be read by
        /// width; for size 32 on an icon holding only 16 and 48 pixel frames, no width matches and
        /// the 16 pixel frame is returned.
        /// </summary>
        private BitmapFrame GetBitmapFrame(int size)
        {
            Icon icon = CurrentIcon;

            MemoryStream stream = new MemoryStream();
            icon.Save(stream);
            stream.Seek(0, SeekOrigin.Begin);

            BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);

            // Try to find an icon of the requested size
            BitmapFrame ret = decoder.Frames.FirstOrDefault(f => f.Width == size);

            // If not found, take the smallest one
            if (ret == null)
                ret = decoder.Frames.OrderBy(f => f.Width).First();

            return ret;
        }

        private Icon CurrentIcon
        {
            get
            {
                Icon ret = Icon;

                // The dark icon is used only under a dark theme and only when one is set;
                // otherwise Icon is returned, even under a dark theme.
                if (PaletteThemes.CurrentTheme.IsDark && DarkIcon != null)
                {
                    ret = DarkIcon;
                }
                return ret;
            }
        }

        #endregion Private Helpers Method
    }
}
