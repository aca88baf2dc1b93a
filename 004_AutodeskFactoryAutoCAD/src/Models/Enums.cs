// The value kinds of the process objects, and the handler that hears of an object tree's filing.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Models
{
    /// <summary>Same numbers as the native Fact.ConnectionPathMode.</summary>
    public enum ConnectionMode { Direct, Path, Network, Polyline, ExplicitPath, ExplictIDCollection }

    public enum OperationCategory { Process, Assembly, Disassembly, Inspection, Storage, Source, Sink }

    public enum ActionType { None, Create, Consume, Combine, Split, Transform }

    public enum ShapeType { Box, Cylinder, Sphere }

    public enum StationSchedule { None, Daily, Weekly }

    public enum StationArrivalStyle { Interval, Schedule, Sequence }

    /// <summary>Told when an object tree is read back (undo, redo, reopen) and of each change undone.</summary>
    public interface IDwgFilerHandler
    {
        void DwgIn(DwgFiler filer);

        void ApplyChange(int change, ObjectId id, string value);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The unit of a process object's time values.</summary>
    public enum TimeUnitMgd { Seconds, Minutes, Hours, Days }
}
