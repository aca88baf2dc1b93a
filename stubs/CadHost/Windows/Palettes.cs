// Stand-in for the host's windows (part 001's needs): palette sets recorded with their palettes and states (no window
// is shown), the main and document windows (no screen: no handle, location or size), drop targets, context menus, and
// the data bindings of system variables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles { ShowPropertiesMenu = 2, ShowAutoHideButton = 4, ShowCloseButton = 8, UsePaletteNameAsTitleForSingle = 32 }

    [Flags]
    public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000 }

    public enum StateEventIndex { Show = 1, Hide = 2, ThemeChange = 3 }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState) { NewState = newState; }
        public StateEventIndex NewState { get; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public class PaletteActivatedEventArgs : EventArgs
    {
        public PaletteActivatedEventArgs(Palette activated, Palette deactivated) { Activated = activated; Deactivated = deactivated; }
        public Palette Activated { get; }
        public Palette Deactivated { get; }
    }

    public delegate void PaletteActivatedEventHandler(object sender, PaletteActivatedEventArgs e);

    /// <summary>A tab of a palette set: its name and the control it shows.</summary>
    public class Palette
    {
        internal Palette(string name, Control control) { Name = name; Control = control; }
        public string Name { get; set; }
        public Control Control { get; }
    }

    /// <summary>A dockable set of palettes; each one made is recorded in CadHost.UserInterface.PaletteSets.</summary>
    public class PaletteSet
    {
        readonly List<Palette> m_palettes = new List<Palette>();
        bool m_visible;
        Palette m_active;

        public PaletteSet(string name) : this(name, null, Guid.Empty) { }

        /// <summary>The command restores the set at start; the id keys its stored size and place.</summary>
        public PaletteSet(string name, string command, Guid toolId)
        {
            Name = name;
            Command = command;
            Id = toolId;
            CadHost.UserInterface.PaletteSets.Add(this);
        }

        public event PaletteSetStateEventHandler StateChanged;
        public event PaletteActivatedEventHandler PaletteActivated;

        public string Name { get; set; }
        public string Command { get; }
        public Guid Id { get; }
        public PaletteSetStyles Style { get; set; }
        public DockSides Dock { get; set; }
        public bool KeepFocus { get; set; }
        public IReadOnlyList<Palette> Palettes => m_palettes;

        /// <summary>Showing or hiding the set tells StateChanged.</summary>
        public bool Visible
        {
            get => m_visible;
            set
            {
                if (m_visible == value) return;
                m_visible = value;
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }

        /// <summary>Adds a palette; the first one added is the active one.</summary>
        public Palette Add(string name, Control control)
        {
            var palette = new Palette(name, control);
            m_palettes.Add(palette);
            if (m_active == null) m_active = palette;
            return palette;
        }

        /// <summary>Makes the palette at the index the active one, telling PaletteActivated.</summary>
        public void Activate(int index)
        {
            var previous = m_active;
            m_active = m_palettes[index];
            if (previous != m_active) PaletteActivated?.Invoke(this, new PaletteActivatedEventArgs(m_active, previous));
        }
    }

    /// <summary>A window of the host. The stand-in has no screen: no handle, and no place or size on it.</summary>
    public class Window
    {
        internal Window() { }
        public IntPtr Handle => IntPtr.Zero;
        public Point GetLocation() => Point.Empty;
        public Size GetSize() => Size.Empty;
    }

    /// <summary>The window of a document, one for each.</summary>
    public class DocumentWindow : Window
    {
        static readonly ConditionalWeakTable<Document, DocumentWindow> s_windows = new ConditionalWeakTable<Document, DocumentWindow>();

        DocumentWindow(Document document) { Document = document; }

        /// <summary>The document's window (made when first asked for).</summary>
        internal static DocumentWindow Of(Document document) => s_windows.GetValue(document, d => new DocumentWindow(d));

        public object Document { get; }

        /// <summary>Makes the window's document the active one.</summary>
        public void Activate() => Application.DocumentManager.Activate((Document)Document);
    }

    /// <summary>The windows of the open documents.</summary>
    public sealed class DocumentWindowCollection : IEnumerable<DocumentWindow>
    {
        internal DocumentWindowCollection() { }
        public int Count => Application.DocumentManager.Count;
        public IEnumerator<DocumentWindow> GetEnumerator() => Application.DocumentManager.Select(DocumentWindow.Of).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>What takes the data dropped by Application.DoDragDrop.</summary>
    public abstract class DropTarget
    {
        public virtual void OnDrop(DragEventArgs e) { }
    }

    public class MenuItemCollection : Collection<MenuItem> { }

    public class MenuItem
    {
        public MenuItem(string text) : this(text, null) { }
        public MenuItem(string text, Icon icon) { Text = text; Icon = icon; }

        public event EventHandler Click;

        public string Text { get; set; }
        public Icon Icon { get; set; }
        public bool Checked { get; set; }
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();

        /// <summary>The user chooses the item.</summary>
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Items added to the host's right-click menu (by default, or for one class of object).</summary>
    public class ContextMenuExtension
    {
        public event EventHandler Popup;

        public string Title { get; set; }
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();

        /// <summary>The user opens the menu: Popup is told before its items are read.</summary>
        public void OpenMenu() => Popup?.Invoke(this, EventArgs.Empty);
    }
}

namespace Autodesk.AutoCAD.Windows.Data
{
    /// <summary>The host's bindable data: its system variables by name.</summary>
    public class DataBindings
    {
        internal DataBindings() { }
        public SystemVariableCollection SystemVariables { get; } = new SystemVariableCollection();
    }

    public class SystemVariableCollection
    {
        internal SystemVariableCollection() { }
        public SystemVariable this[string name] => new SystemVariable(name);
    }

    public class SystemVariable
    {
        internal SystemVariable(string name) { Name = name; }
        public string Name { get; }
        public object Value
        {
            get => ApplicationServices.Core.Application.GetSystemVariable(Name);
            set => ApplicationServices.Core.Application.SetSystemVariable(Name, value);
        }
    }
}
