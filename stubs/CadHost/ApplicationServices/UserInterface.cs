// Stand-in for the host application's user-interface side (part 001's needs): idle and system-variable events, the user
// profile (kept for the session), the options dialog, context menus, partial menus, help, drag and drop; what the
// plug-ins add is recorded in CadHost.UserInterface, nothing is shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using CadHost;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        /// <summary>Fires each time the host waits for the user with no command queued.</summary>
        public static event EventHandler Idle;
        public static event SystemVariableChangingEventHandler SystemVariableChanging;
        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        public static event EventHandler QuitWillStart
        {
            add => ApplicationServices.Application.QuitWillStart += value;
            remove => ApplicationServices.Application.QuitWillStart -= value;
        }

        public static Window MainWindow { get; } = new Window();
        public static UserConfigurationManager UserConfigurationManager { get; } = new UserConfigurationManager();
        public static LongTransactionManager LongTransactionManager { get; } = new LongTransactionManager();

        /// <summary>The variable's value; null for a name the host doesn't know.</summary>
        public static object TryGetSystemVariable(string name)
        {
            try { return GetSystemVariable(name); }
            catch (Runtime.Exception) { return null; }
        }

        /// <summary>Shows the window as a dialog owned by the host.</summary>
        public static bool? ShowModalWindow(System.Windows.Window window) => window.ShowDialog();

        internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
        internal static void RaiseSystemVariableChanging(string name) => SystemVariableChanging?.Invoke(null, new SystemVariableChangingEventArgs(name));
        internal static void RaiseSystemVariableChanged(string name, bool changed) => SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, changed));
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static event EventHandler Idle
        {
            add => Core.Application.Idle += value;
            remove => Core.Application.Idle -= value;
        }

        /// <summary>Fires when the options dialog opens (the OPTIONS command): each handler adds its tabs.</summary>
        public static event TabbedDialogEventHandler DisplayingOptionDialog;

        public static Window MainWindow => Core.Application.MainWindow;
        public static UserConfigurationManager UserConfigurationManager => Core.Application.UserConfigurationManager;
        public static DocumentWindowCollection DocumentWindowCollection { get; } = new DocumentWindowCollection();
        public static Windows.Data.DataBindings UIBindings { get; } = new Windows.Data.DataBindings();

        /// <summary>The host's automation objects.</summary>
        public static object AcadApplication { get; } = new Interop.AcadApplication();
        public static object Preferences => ((Interop.AcadApplication)AcadApplication).Preferences;

        public static void AddDefaultContextMenuExtension(ContextMenuExtension extension) => UserInterface.DefaultContextMenus.Add(extension);
        public static void AddObjectContextMenuExtension(RXClass rxClass, ContextMenuExtension extension) => UserInterface.ObjectContextMenus.Add((rxClass, extension));
        public static void RemoveObjectContextMenuExtension(RXClass rxClass, ContextMenuExtension extension) => UserInterface.ObjectContextMenus.Remove((rxClass, extension));

        /// <summary>Loads a menu file beside the main menu; a missing file is reported on the command line.</summary>
        public static void LoadPartialMenu(string fileName)
        {
            if (!File.Exists(fileName)) Console.WriteLine($"; error: menu file \"{fileName}\" not found");
            else if (!UserInterface.PartialMenus.Contains(fileName, StringComparer.OrdinalIgnoreCase)) UserInterface.PartialMenus.Add(fileName);
        }

        /// <summary>Unloads the partial menu of that name (its file name without extension).</summary>
        public static void UnloadPartialMenu(string menuName) =>
            UserInterface.PartialMenus.RemoveAll(f => Path.GetFileNameWithoutExtension(f).Equals(menuName, StringComparison.OrdinalIgnoreCase));

        /// <summary>The stand-in has no help viewer: the topic asked for is written to the command line.</summary>
        public static void InvokeHelp(string helpFile, string helpTopic) => Console.WriteLine($"Help: {helpFile} {helpTopic}");

        /// <summary>No mouse here: the drag ends at once over the drawing, which drops the data on the target.</summary>
        public static DragDropEffects DoDragDrop(Control source, object data, DragDropEffects allowedEffects, DropTarget target)
        {
            target.OnDrop(new DragEventArgs(new DataObject(data), 0, 0, 0, allowedEffects, allowedEffects));
            return allowedEffects;
        }

        /// <summary>The OPTIONS command: the handlers add their tabs, which are recorded; the dialog has no window and
        /// closes at once with its default button, OK.</summary>
        internal static void DisplayOptionDialog()
        {
            var e = new TabbedDialogEventArgs();
            DisplayingOptionDialog?.Invoke(null, e);
            UserInterface.OptionTabs.Clear();
            UserInterface.OptionTabs.AddRange(e.Tabs);
            foreach (var (name, tab) in e.Tabs)
            {
                Console.WriteLine("Options tab: " + name);
                tab.OnOk?.Invoke();
            }
        }
    }

    public delegate void TabbedDialogAction();

    /// <summary>A tab of a tabbed dialog: its control and what it does on each button.</summary>
    public sealed class TabbedDialogExtension
    {
        public TabbedDialogExtension(Control control, TabbedDialogAction onOk, TabbedDialogAction onCancel, TabbedDialogAction onHelp, TabbedDialogAction onApply)
        {
            Control = control; OnOk = onOk; OnCancel = onCancel; OnHelp = onHelp; OnApply = onApply;
        }

        public Control Control { get; }
        public TabbedDialogAction OnOk { get; }
        public TabbedDialogAction OnCancel { get; }
        public TabbedDialogAction OnHelp { get; }
        public TabbedDialogAction OnApply { get; }
        /// <summary>Whether the tab has changes to apply.</summary>
        public bool IsDirty { get; internal set; }
    }

    public static class TabbedDialogControlExtensions
    {
        /// <summary>Marks the options tab holding the control as changed (or not).</summary>
        public static void SetDirty(this Control control, bool isDirty)
        {
            foreach (var (_, tab) in UserInterface.OptionTabs.Where(t => t.Tab.Control == control)) tab.IsDirty = isDirty;
        }
    }

    public class TabbedDialogEventArgs : EventArgs
    {
        internal readonly List<(string Name, TabbedDialogExtension Tab)> Tabs = new List<(string, TabbedDialogExtension)>();

        public void AddTab(string name, TabbedDialogExtension tabbedDialogExtension) => Tabs.Add((name, tabbedDialogExtension));
    }

    public delegate void TabbedDialogEventHandler(object sender, TabbedDialogEventArgs e);

    /// <summary>The user's profile settings: nested sections of named values, kept for the session.</summary>
    public sealed class UserConfigurationManager
    {
        readonly UserConfigurationSection m_profile = new UserConfigurationSection();

        public UserConfigurationSection OpenCurrentProfile() => m_profile;
    }

    public sealed class UserConfigurationSection : IDisposable
    {
        readonly Dictionary<string, UserConfigurationSection> m_subsections = new Dictionary<string, UserConfigurationSection>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, object> m_properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public bool ContainsSubsection(string name) => m_subsections.ContainsKey(name);
        /// <summary>An unknown name fails as the host fails it.</summary>
        public UserConfigurationSection OpenSubsection(string name) =>
            m_subsections.TryGetValue(name, out var section) ? section : throw new Runtime.Exception(ErrorStatus.KeyNotFound);
        public UserConfigurationSection CreateSubsection(string name) =>
            m_subsections.TryGetValue(name, out var section) ? section : m_subsections[name] = new UserConfigurationSection();

        public bool Contains(string name) => m_properties.ContainsKey(name);
        public object ReadProperty(string name, object defaultValue) => m_properties.TryGetValue(name, out var value) ? value : defaultValue;
        public void WriteProperty(string name, object value) => m_properties[name] = value;

        /// <summary>Closing a section keeps what was written to it.</summary>
        public void Dispose() { }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class SystemVariableChangingEventArgs : EventArgs
    {
        public SystemVariableChangingEventArgs(string name) { Name = name; }
        public string Name { get; }
    }

    public delegate void SystemVariableChangingEventHandler(object sender, SystemVariableChangingEventArgs e);

    public enum LongTransactionType { BlockInPlaceEdit = 1 }

    /// <summary>An edit of a block or reference in place.</summary>
    public partial class LongTransaction
    {
        public LongTransaction(LongTransactionType type) { Type = type; }
        public LongTransactionType Type { get; }
    }

    public partial class LongTransactionEventArgs : EventArgs
    {
        public LongTransactionEventArgs(LongTransaction transaction) { Transaction = transaction; }
        public LongTransaction Transaction { get; }
    }

    public delegate void LongTransactionEventHandler(object sender, LongTransactionEventArgs e);

    /// <summary>The stand-in has no edit in place: no long transaction starts, so these never fire.</summary>
    public partial class LongTransactionManager
    {
        public event LongTransactionEventHandler CheckedIn;
        public event LongTransactionEventHandler Aborted;
    }
}

namespace CadHost
{
    /// <summary>What the plug-ins added to the host's user interface (the stand-in shows none of it); the ribbon is
    /// ComponentManager's.</summary>
    public static class UserInterface
    {
        public static List<PaletteSet> PaletteSets { get; } = new List<PaletteSet>();
        public static List<ContextMenuExtension> DefaultContextMenus { get; } = new List<ContextMenuExtension>();
        public static List<(RXClass Class, ContextMenuExtension Menu)> ObjectContextMenus { get; } = new List<(RXClass, ContextMenuExtension)>();
        /// <summary>The tabs of the options dialog last shown.</summary>
        public static List<(string Name, TabbedDialogExtension Tab)> OptionTabs { get; } = new List<(string, TabbedDialogExtension)>();
        /// <summary>The partial menu files loaded.</summary>
        public static List<string> PartialMenus { get; } = new List<string>();
    }
}
