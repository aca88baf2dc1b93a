// Stand-in for the host's transient graphics manager (part 002's needs): transients added, redrawn (through the display) and erased, recorded per drawable.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadHost;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum TransientDrawingMode { DirectShortTerm = 0, DirectTopmost = 1, Highlight = 2, Main = 3, Contrast = 4 }

    public abstract partial class Drawable
    {
        /// <summary>The id of a drawable kept in a drawing; null for anything else (a transient).</summary>
        public ObjectId Id => (this as DBObject)?.ObjectId ?? ObjectId.Null;
    }

    public partial class TransientManager
    {
        readonly Dictionary<Drawable, (RecordingWorldDraw World, RecordingViewportDraw Viewport)> m_shown =
            new Dictionary<Drawable, (RecordingWorldDraw, RecordingViewportDraw)>();

        public static TransientManager CurrentTransientManager { get; } = new TransientManager();

        /// <summary>What each transient shown drew the last time it was drawn.</summary>
        public IReadOnlyDictionary<Drawable, (RecordingWorldDraw World, RecordingViewportDraw Viewport)> Shown => m_shown;

        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            if (m_shown.ContainsKey(drawable)) return false;
            m_shown[drawable] = Display.Draw(drawable);
            return true;
        }

        public void UpdateTransient(Drawable drawable, IntegerCollection viewportNumbers)
        {
            if (m_shown.ContainsKey(drawable)) m_shown[drawable] = Display.Draw(drawable);
        }

        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers) => m_shown.Remove(drawable);
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public partial class IntegerCollection : List<int>
    {
        public IntegerCollection() { }
        public IntegerCollection(int[] values) : base(values) { }
    }
}
