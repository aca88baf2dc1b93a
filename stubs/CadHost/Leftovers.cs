// Stand-in for the host API's remaining pieces that part 001 calls: vector tests and values, result buffers disposed,
// the layout manager (the current layout and its switch), block thumbnails (no renderer: none), runtime classes as object
// classes, and the window system's foreground window.
using System;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Vector3d
    {
        /// <summary>Whether the vectors point along one line (the same or opposite way).</summary>
        public bool IsParallelTo(Vector3d vector) => GetNormal().CrossProduct(vector.GetNormal()).Length <= 1e-10;

        public double[] ToArray() => new[] { X, Y, Z };
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A result buffer holds nothing native here: disposing it frees nothing.</summary>
    public sealed partial class ResultBuffer : IDisposable
    {
        public void Dispose() { }
    }

    public class LayoutEventArgs : EventArgs
    {
        public LayoutEventArgs(string name) { Name = name; }
        public string Name { get; }
    }

    public delegate void LayoutEventHandler(object sender, LayoutEventArgs e);

    /// <summary>The layouts of the session: the current one ("Model" at start); switching to another tells LayoutSwitched.</summary>
    public sealed class LayoutManager
    {
        string m_current = "Model";

        LayoutManager() { }

        public static LayoutManager Current { get; } = new LayoutManager();

        public event LayoutEventHandler LayoutSwitched;

        public string CurrentLayout
        {
            get => m_current;
            set
            {
                if (string.Equals(m_current, value, StringComparison.OrdinalIgnoreCase)) return;
                m_current = value;
                LayoutSwitched?.Invoke(this, new LayoutEventArgs(value));
            }
        }
    }
}

namespace Autodesk.AutoCAD.Windows.Data
{
    /// <summary>Previews of content; the stand-in draws nothing, so a block has no thumbnail.</summary>
    public static class CMLContentSearchPreviews
    {
        public static ImageSource GetBlockTRThumbnail(BlockTableRecord blockTableRecord) => null;
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The class of an object (an object id's ObjectClass): a runtime class.</summary>
    public abstract class ObjectClass
    {
    }

    public sealed partial class RXClass : ObjectClass
    {
    }
}

namespace CadHost
{
    /// <summary>Stand-in for the window system's foreground window: the handle of the window made the one the user works in.</summary>
    public static class WindowSystem
    {
        public static IntPtr ForegroundWindow { get; private set; }

        public static bool SetForegroundWindow(IntPtr handle)
        {
            ForegroundWindow = handle;
            return true;
        }
    }
}
