// Stand-in for the host's input-point types: history bits, object snap masks, custom snap modes.
using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    [Flags]
    public enum PointHistoryBits { Default = 0, Gravity = 1, Dragged = 2, DidOsnap = 4, FromKeyboard = 8 }

    [Flags]
    public enum ObjectSnapMasks { None = 0, End = 1, Middle = 2, Center = 4, Node = 8, Quadrant = 16, Intersection = 32, Near = 512 }

    [Wrapper("AcDbCustomOsnapMode")]
    public partial class CustomObjectSnapMode : RXObject
    {
        protected CustomObjectSnapMode(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }
    }
}
