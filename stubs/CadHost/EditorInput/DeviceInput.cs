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
        /// <summary>The point as given (the stand-in snaps nothing: the same as the computed point).</summary>
        public Geometry.Point3d RawPoint => ComputedPoint;
    }

    public partial class PointMonitorEventArgs : EventArgs
    {
        public PointMonitorEventArgs(InputPointContext context) { Context = context; }
        public InputPointContext Context { get; }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    /// <summary>The cursor rests on an entity (the stand-in has no cursor: never raised).</summary>
    public partial class RolloverEventArgs : EventArgs
    {
        public RolloverEventArgs(DatabaseServices.FullSubentityPath highlighted) { Highlighted = highlighted; }
        public DatabaseServices.FullSubentityPath Highlighted { get; }
    }

    public partial class DraggingEndedEventArgs : EventArgs
    {
        public DraggingEndedEventArgs(PromptStatus status) { Status = status; }
        public PromptStatus Status { get; }
    }

    public partial class PromptForSelectionEndingEventArgs : EventArgs
    {
        public PromptForSelectionEndingEventArgs(SelectionSet selection) { Selection = selection; }
        public SelectionSet Selection { get; }
    }

    public sealed partial class Editor
    {
        public event PointMonitorEventHandler PointMonitor;
        public event EventHandler<RolloverEventArgs> Rollover;
        public event EventHandler<DraggingEndedEventArgs> DraggingEnded;
        public event EventHandler<PromptForSelectionEndingEventArgs> PromptForSelectionEnding;

        /// <summary>
        /// AutoCAD raises PointMonitor as the cursor moves; this stub raises it only when
        /// RaisePointMonitor is called, and the context's raw point always equals its computed
        /// point.
        /// </summary>
        internal void RaisePointMonitor(Geometry.Point3d point) => PointMonitor?.Invoke(this, new PointMonitorEventArgs(new InputPointContext(point)));
        internal void RaiseDraggingEnded(PromptStatus status) => DraggingEnded?.Invoke(this, new DraggingEndedEventArgs(status));
        internal void RaisePromptForSelectionEnding(SelectionSet selection) => PromptForSelectionEnding?.Invoke(this, new PromptForSelectionEndingEventArgs(selection));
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
