// Stand-in for the host's point: the constructor a wrapper of a native point (part 004's base point) calls.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBPoint
    {
        protected DBPoint(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }
    }
}
