/*
 * Keeps one default AutoCAD context menu extension, shown when nothing is selected, that holds a
 * single add-to-dashboard item tied to the view model passed to Attach most recently. Attach
 * creates and registers the extension once. Later calls only add the item back if Detach has
 * emptied the list. When the menu pops up while the station-hover flag is false, Detach clears the
 * items, so the item survives only for a popup raised over a station. A click sends the stored
 * view model through the messenger; after Detach the view model is null and nothing is sent.
 */
using System;
using System.Drawing;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    public sealed class AddIndicatorContextMenu
    {
        /// <summary>
        /// Icons passed to CreateMenuItem are rescaled to this 16x16 size.
        /// </summary>
        private static Size menuItemSize = new Size(16, 16);
        /// <summary>
        /// Shared by all callers and registered with AutoCAD only on the first Attach; Detach
        /// empties its items but never unregisters it.
        /// </summary>
        private static ContextMenuExtension contextMenuEx;
        /// <summary>
        /// Set by the Popup handler and reset by Detach. Together with the hover flag, it turns
        /// Detach into a no-op while a popup raised over a station is open.
        /// </summary>
        private static bool isMenuPopup;

        /// <summary>
        /// Read by the Popup handler and Detach; code outside this class changes it only through
        /// the property setter.
        /// </summary>
        private static bool isMouseOverOnStationFlag;

        public static bool IsMouseOverOnStationFlag
        {
            get => isMouseOverOnStationFlag;
            set => isMouseOverOnStationFlag = value;
        }

        /// <summary>
        /// Payload sent with the click message. Each Attach replaces it and Detach clears it.
        /// </summary>
        private static object viewModel;

        private AddIndicatorContextMenu()
        {
        }

        /// <summary>
        /// Stores vm even when the extension already exists, so a later click sends the newest view
        /// model. The else branch adds the item back only when the list is empty, so repeated calls
        /// do not duplicate it.
        /// </summary>
        public static void Attach(object vm)
        {
            viewModel = vm;

            if (contextMenuEx == null)
            {
                contextMenuEx = new ContextMenuExtension();
                contextMenuEx.Popup += contextMenuEx_Popup;
                contextMenuEx.Title = Resources.ContextMenu_Optimization;

                MenuItem item = CreateMenuItem(Resources.ContextMenu_AddToDashboard);

                item.Click += item_Click;
                contextMenuEx.MenuItems.Add(item);
                Application.AddDefaultContextMenuExtension(contextMenuEx);
            }
            else if (!contextMenuEx.MenuItems.Any())
            {
                MenuItem item = CreateMenuItem(Resources.ContextMenu_AddToDashboard);

                item.Click += item_Click;
                contextMenuEx.MenuItems.Add(item);
            }
        }

        /// <summary>
        /// When the hover flag is false, Detach runs before isMenuPopup is set, so its early return
        /// cannot apply and the item list is cleared for this popup.
        /// </summary>
        private static void contextMenuEx_Popup(object sender, EventArgs e)
        {
            if (!IsMouseOverOnStationFlag)
            {
                Detach();
            }

            isMenuPopup = true;
        }

        /// <summary>
        /// Skips clean-up while a popup shown over a station is open, so the item stays usable
        /// there. Otherwise it empties the item list but keeps the extension registered, which lets
        /// Attach refill it.
        /// </summary>
        public static void Detach()
        {
            if (isMenuPopup && IsMouseOverOnStationFlag)
            {
                return;
            }

            if (contextMenuEx != null)
            {
                contextMenuEx.MenuItems.Clear();
            }

            isMenuPopup = false;
            viewModel = null;
        }

        /// <summary>
        /// Does nothing once Detach has cleared the view model.
        /// </summary>
        private static void item_Click(object sender, EventArgs e)
        {
            if (viewModel != null)
            {
                FactoryCore.Messenger.NotifyColleagues(MessageTokens.AddIndicatorContextMenuClicked, null, viewModel);
            }
        }

        /// <summary>
        /// Wraps a given icon in a new 16x16 Icon; without one, the item is text only.
        /// FactoryBlockReferenceContextMenu builds all of its items through this method too.
        /// </summary>
        public static MenuItem CreateMenuItem(string context, Icon icon = null)
        {
            return icon != null ? new MenuItem(context, new Icon(icon, menuItemSize)) : new MenuItem(context);
        }
    }
}
