// Stand-in for the host's transient graphics and device input (part 002's needs), and the dialog results of its window API.
using System;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class DeviceInputEventArgs : EventArgs
    {
        public DeviceInputEventArgs(uint message, IntPtr graphicsSystemMarker) { Message = message; GraphicsSystemMarker = graphicsSystemMarker; }
        public uint Message { get; }
        public IntPtr GraphicsSystemMarker { get; }
        public bool Handled { get; set; }
    }

    public partial class PointInputEventArgs : EventArgs
    {
        public PointInputEventArgs(InputPointContext context, IntPtr graphicsSystemMarker) { Context = context; GraphicsSystemMarker = graphicsSystemMarker; }
        public InputPointContext Context { get; }
        public IntPtr GraphicsSystemMarker { get; }
    }

    public partial class InputPointContext
    {
        public InputPointContext(Geometry.Point3d computedPoint) { ComputedPoint = computedPoint; }
        public Geometry.Point3d ComputedPoint { get; }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Graphics shown over the drawing, not in it; the transient manager hands it the input over it.</summary>
    public abstract partial class Transient : Drawable
    {
        protected virtual void OnDeviceInput(EditorInput.DeviceInputEventArgs e) { }
        protected virtual void OnPointInput(EditorInput.PointInputEventArgs e) { }

        internal void DeviceInput(EditorInput.DeviceInputEventArgs e) => OnDeviceInput(e);
        internal void PointInput(EditorInput.PointInputEventArgs e) => OnPointInput(e);
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public enum DialogResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }
}
