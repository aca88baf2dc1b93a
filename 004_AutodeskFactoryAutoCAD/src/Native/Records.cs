// The native side of part 004: a record per object kind, kept in the host stand-in's NativeObjects
// behind the wrapper's UnmanagedObject. A record files its public fields in declaration order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using CadHost;

namespace FactoryNative
{
    /// <summary>
    /// A record files its fields by reflection, and the host identifies its class by ClassName when
    /// a drawing is read back.
    /// </summary>
    internal abstract class Record : INativeObject
    {
        /// <summary>
        /// Maps each part to its handle; List uses reference equality here, so two lists with equal
        /// contents still get separate handles.
        /// </summary>
        static readonly Dictionary<object, IntPtr> s_handles = new Dictionary<object, IntPtr>();

        protected Record(string className) { ClassName = className; }

        public string ClassName { get; }

        /// <summary>The name the user sees (a station's, job's or product's).</summary>
        public string DisplayName = "";

        /// <summary>
        /// Virtual so a record can add steps before or after the reflective filing, as
        /// ObjectTreeRec does.
        /// </summary>
        public virtual void DwgOutFields(DwgFiler filer) => Out(filer, this);

        public virtual void DwgInFields(DwgFiler filer) => In(filer, this);

        /// <summary>The stable native handle of a part of a record (a list, an operation's product).</summary>
        internal static IntPtr Handle(object part)
        {
            // The first request adds the part to NativeObjects and caches the pointer; later
            // requests return that same pointer, so calling Ids twice on a station's Operations
            // gives equal handles.
            if (!s_handles.TryGetValue(part, out var p))
                s_handles[part] = p = NativeObjects.Add(part);
            return p;
        }

        /// <summary>
        /// Only public instance fields are filed, so internal ones such as Handler and Change are
        /// never written; ordering by metadata token makes Out and In visit fields in the same
        /// order, which matters because the filer stores values without names.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.MetadataToken);

        static void Out(DwgFiler filer, object data)
        {
            foreach (var field in Fields(data.GetType()))
                Write(filer, field.GetValue(data));
        }

        /// <summary>
        /// The value's runtime type picks the filer call; a null value matches no case and falls to
        /// Out, which needs a type, so string fields start as "" and setters replace null with "".
        /// </summary>
        static void Write(DwgFiler filer, object value)
        {
            switch (value)
            {
                case double d: filer.WriteDouble(d); break;
                // Floats are widened to double on write and narrowed back in Read; the widening is
                // exact, so a float such as 0.1f comes back unchanged.
                case float f: filer.WriteDouble(f); break;
                case int i: filer.WriteInt32(i); break;
                case bool b: filer.WriteBoolean(b); break;
                case string s: filer.WriteString(s); break;
                case ObjectId id: filer.WriteHardPointerId(id); break;
                // A list is filed as its count followed by each item; a list of three ObjectIds
                // writes 3 and then three pointer ids.
                case IList list:
                    filer.WriteInt32(list.Count);
                    foreach (var item in list) Write(filer, item);
                    break;
                // Any other object, such as OperationConnectionData or a TravelTimeCell, is filed
                // field by field in the same order.
                default: Out(filer, value); break;
            }
        }

        /// <summary>Reads into the same lists and parts, so their handles stay valid.</summary>
        static void In(DwgFiler filer, object data)
        {
            // Lists and nested objects are refilled where they are, which lets readonly fields be
            // read back and keeps handles given out by Handle valid.
            foreach (var field in Fields(data.GetType()))
            {
                var value = field.GetValue(data);
                if (value is IList list)
                {
                    // The element type comes from the first generic argument, so every filed list
                    // must be a generic List.
                    var type = field.FieldType.GetGenericArguments()[0];
                    list.Clear();
                    // The count read first sets how many items follow; zero leaves the list empty.
                    for (int n = filer.ReadInt32(); n > 0; n--) list.Add(Read(filer, type));
                }
                else if (field.FieldType.IsClass && field.FieldType != typeof(string))
                    In(filer, value);
                else
                    field.SetValue(data, Read(filer, field.FieldType));
            }
        }

        /// <summary>
        /// Handles the same set of types Write does; any other type is created through its
        /// parameterless constructor and filled, as with each TravelTimeCell read into a station's
        /// table.
        /// </summary>
        static object Read(DwgFiler filer, Type type)
        {
            if (type == typeof(double)) return filer.ReadDouble();
            if (type == typeof(float)) return (float)filer.ReadDouble();
            if (type == typeof(int)) return filer.ReadInt32();
            if (type == typeof(bool)) return filer.ReadBoolean();
            if (type == typeof(string)) return filer.ReadString();
            if (type == typeof(ObjectId)) return filer.ReadHardPointerId();
            var data = Activator.CreateInstance(type);
            In(filer, data);
            return data;
        }

        /// <summary>Removes the entry at a position of one or more parallel lists; false when out of range.</summary>
        internal static bool RemoveAt(int position, params IList[] lists)
        {
            // Only the first list's count is checked, so all lists passed must be the same length;
            // with counts of 3, position 2 removes from each list while position 3 returns false
            // and changes nothing.
            if (position < 0 || position >= lists[0].Count) return false;
            foreach (var list in lists) list.RemoveAt(position);
            return true;
        }
    }

    /// <summary>
    /// Files nothing but DisplayName.
    /// </summary>
    internal sealed class ObjectRec : Record { public ObjectRec() : base("FactObject") { } }

    /// <summary>The position of a base point is the host point's own.</summary>
    internal sealed class BasePointRec : Record { public BasePointRec() : base("FactBasePoint") { } }

    internal sealed class ObjectTreeRec : Record
    {
        public ObjectTreeRec() : base("FactObjectTree") { }
        /// <summary>
        /// The one public field it adds, and so the only field it adds to the filed data.
        /// </summary>
        public int Int32Value;
        /// <summary>
        /// An unmanaged cell holding a GCHandle to the filer handler; being internal it is not
        /// filed, and the finalizer frees it.
        /// </summary>
        internal unsafe FilerHandleCell* Handler;
        /// <summary>The change set since the object was last filed out (opened for write).</summary>
        internal (int Code, ObjectId Id, string Value)? Change;

        /// <summary>
        /// Once an undo filer has written the current state, the pending change is dropped, so
        /// Change covers only what happened after that snapshot.
        /// </summary>
        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            if (filer.FilerType == FilerType.UndoFiler) Change = null;
        }

        /// <summary>Restoring undoes the change through the handler, then tells it the tree was read.</summary>
        public override unsafe void DwgInFields(DwgFiler filer)
        {
            // Fields are read first so the handler sees the restored values; the change is applied
            // only on an undo read, but it is cleared on any read.
            base.DwgInFields(filer);
            var handler = Handler == null ? null : Module1.GetFilerHandler(Handler);
            if (Change is { } change && filer.FilerType == FilerType.UndoFiler)
                handler?.ApplyChange(change.Code, change.Id, change.Value);
            Change = null;
            // The handler is told of every read, undo or not, after any change has been applied.
            handler?.DwgIn(filer);
        }

        unsafe ~ObjectTreeRec()
        {
            // The GC handle in the cell is freed before the cell's memory, which must have come
            // from AllocHGlobal.
            if (Handler == null) return;
            Module1.FreeFilerHandle(Handler);
            System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)Handler);
        }
    }

    /// <summary>
    /// Holds the drawing's top-level ids of each kind in separate root lists.
    /// </summary>
    internal sealed class ContainerRec : Record
    {
        public ContainerRec() : base("FactContainer") { }
        public readonly List<ObjectId> ProductRoots = new List<ObjectId>(), ProcessProductRoots = new List<ObjectId>(),
            OperationRoots = new List<ObjectId>(), ProcessOperationRoots = new List<ObjectId>(), ProcessOperatorRoots = new List<ObjectId>(),
            ProcessStationRoots = new List<ObjectId>(), ProcessStationConnectionRoots = new List<ObjectId>(),
            ProcessOperationConnectionRoots = new List<ObjectId>();
        /// <summary>The resource whose children are the drawing's stations.</summary>
        public ObjectId ResourceRoot;

        /// <summary>
        /// Empties all eight root lists in place, keeping the same list objects so their handles
        /// stay valid; ResourceRoot is left as it is.
        /// </summary>
        internal void Initialize()
        {
            foreach (var roots in new[] { ProductRoots, ProcessProductRoots, OperationRoots, ProcessOperationRoots, ProcessOperatorRoots,
                ProcessStationRoots, ProcessStationConnectionRoots, ProcessOperationConnectionRoots })
                roots.Clear();
        }
    }

    internal sealed class ResourceRec : Record
    {
        public ResourceRec() : base("FactResource") { }
        public double SetupCostRate, ProcessingCostRate, IdleCostRate, EnergyConsumptionRate, PercentUptime;
        public readonly List<ObjectId> Children = new List<ObjectId>(), Entities = new List<ObjectId>();
        /// <summary>The identifier the station is exported under.</summary>
        public string Identifier = "";
        /// <summary>The resource this one was added to as a child; kept when it is taken out again.</summary>
        public ObjectId Parent;
    }

    /// <summary>
    /// removeChild and removeProductRoot take entries out of these lists and return whether the id
    /// was present.
    /// </summary>
    internal sealed class ProductRec : Record
    {
        public ProductRec() : base("FactProduct") { }
        public readonly List<ObjectId> Children = new List<ObjectId>();
        public string Identifier = "";
    }

    /// <summary>The product an operation takes in.</summary>
    internal sealed class OperationProductData { public double Quantity; public int BatchSize; }

    /// <summary>The link from an operation to the next one.</summary>
    internal sealed class OperationConnectionData
    {
        public double Speed, CostRate, LoadTime, UnloadTime;
        public bool IsBidirectional, IsContinuous;
        public int PathMode;
        /// <summary>The operation linked to, and the polyline the parts travel along in explicit path mode.</summary>
        public ObjectId NextOperation, ExplicitPath;
        /// <summary>The id of the transportation type of the link (in the drawing's operation preferences).</summary>
        public string TransportationType = "";
    }

    /// <summary>
    /// NextOperation and InputProduct are filed inline within the operation's own data; their
    /// handles reach these same objects.
    /// </summary>
    internal sealed class OperationRec : Record
    {
        public OperationRec() : base("FactOperation") { }
        public double ProcessingTime, SetupTime, DesiredProductionRateUnitPerMin, DesiredProductionRateUnitPerDay;
        public bool IsRootOperation;
        public readonly OperationConnectionData NextOperation = new OperationConnectionData();
        public readonly OperationProductData InputProduct = new OperationProductData();
        /// <summary>The operation linking to this one, a job's first operation, the station the operation runs at.</summary>
        public ObjectId PreviousOperation, RootOperation, PrimaryResource;
        public readonly List<ObjectId> InputParts = new List<ObjectId>(), OutputParts = new List<ObjectId>();
        /// <summary>The id of the operation type (in the drawing's operation preferences).</summary>
        public string OperationType = "";
    }

    internal sealed class ProcessProductRec : Record
    {
        public ProcessProductRec() : base("FactProcessProduct") { }
        public int Visibility;
        public readonly List<ObjectId> ProductRefs = new List<ObjectId>();
    }

    internal sealed class ProcessProductRefRec : Record
    {
        public ProcessProductRefRec() : base("FactProcessProductRef") { }
        public double Quantity;
    }

    internal sealed class ProcessOperatorRec : Record
    {
        public ProcessOperatorRec() : base("FactProcessOperator") { }
        public double CostRate, GradeLevel, PercentUptime, Speed;
    }

    internal sealed class DistributionRec : Record
    {
        public DistributionRec() : base("FactProcessStatisticalDistribution") { }
        public double Mean, Minimum, Maximum, Median, Variance, Mode, StandardDeviation;
    }

    /// <summary>A cell of a station's operator travel-time table.</summary>
    internal sealed class TravelTimeCell { public int Row, Column; public float Time; }

    /// <summary>
    /// Besides id lists, a station holds float lists and the travel-time table, all filed by count
    /// then items.
    /// </summary>
    internal sealed class StationRec : Record
    {
        public StationRec() : base("FactProcessStation") { }
        public double SetupCostRate, ProcessingCostRate, IdleCostRate, EnergyConsumptionRate, PercentUptime;
        public bool IsOn, IsSequentialOperations, IgnoreScheduleWhenUnavailable, IsRepeatSchedule;
        public int Category, Schedule, ArrivalStyle, SourceScheduleTimeUnit, OperatorTravelTimeUnit;
        public double PosX, PosY, PosZ, SizeX, SizeY, SizeZ;
        public readonly List<ObjectId> Children = new List<ObjectId>(), Entities = new List<ObjectId>(), Tasks = new List<ObjectId>(),
            Operations = new List<ObjectId>();
        public readonly List<float> ScheduleTimes = new List<float>(), ScheduleQuantities = new List<float>();
        public readonly List<TravelTimeCell> TravelTimes = new List<TravelTimeCell>();

        /// <summary>The cell at row and column, made when asked to and missing.</summary>
        internal TravelTimeCell Cell(int row, int column, bool make)
        {
            // A linear search for the first cell at this row and column; Cell itself adds one only
            // when none is found.
            var cell = TravelTimes.FirstOrDefault(c => c.Row == row && c.Column == column);
            // With make false a missing cell returns null; with make true the new cell has Time 0
            // until set.
            if (cell == null && make) TravelTimes.Add(cell = new TravelTimeCell { Row = row, Column = column });
            return cell;
        }

        /// <summary>The operations an operator serves: the size of the travel-time table.</summary>
        internal int OperationCountOfOperator => TravelTimes.Count == 0 ? 0 : TravelTimes.Max(c => Math.Max(c.Row, c.Column)) + 1;
    }

    internal sealed class StationConnectionRec : Record
    {
        public StationConnectionRec() : base("FactProcessStationConnection") { }
        public double Speed, CostRate, LoadTime, UnloadTime, BatchSize, TransportationTime;
        public bool IsBidirectional, IsContinuous;
    }

    internal sealed class StationOperationRec : Record
    {
        public StationOperationRec() : base("FactProcessStationOperation") { }
        public double ProcessingTime, SetupTime;
    }

    internal sealed class ProcessOperationRec : Record
    {
        public ProcessOperationRec() : base("FactProcessOperation") { }
        public int ProductionRateTimeUnit, EndProductionRateTimeUnit, ProcessingTimeUnit, SetupTimeUnit, ArrivalIntervalTimeUnit,
            MTTRTimeUnit, MTBFTimeUnit, Category, Action, FlowItemShape;
        public double ProcessingTime, ProcessingTimeVariability, SetupTime, SetupTimeVariability, DesiredProductionRateUnitPerMin,
            DesiredProductionRateUnitPerDay, Quantity, MinimumQuantity, ArrivalInterval, ArrivalIntervalVariability, BufferSize,
            MTTR, MTTRVariability, MTBF, MTBFVariability;
        public bool InfiniteParts, IsRootOperation;
        public readonly List<float> InputConnectionQuantities = new List<float>(), OutputConnectionQuantities = new List<float>();
        public readonly List<ObjectId> InputProducts = new List<ObjectId>(), OutputProducts = new List<ObjectId>(),
            Operators = new List<ObjectId>(), InputConnections = new List<ObjectId>(), OutputConnections = new List<ObjectId>(),
            StationOperations = new List<ObjectId>();
    }

    internal sealed class ProcessOperationConnectionRec : Record
    {
        public ProcessOperationConnectionRec() : base("FactProcessOperationConnection") { }
        public double Speed, CostRate, LoadTime, LoadTimeVariability, UnloadTime, UnloadTimeVariability, BatchSize,
            TransportationTime, TransportationTimeVariability, Capacity;
        public int LoadTimeUnit, UnloadTimeUnit, TransportationTimeUnit, FlowItemShape;
        public bool IsBidirectional, IsContinuous;
        /// <summary>
        /// Path points are stored as three separate float lists of X, Y and Z values.
        /// </summary>
        public readonly List<float> PathPointXs = new List<float>(), PathPointYs = new List<float>(), PathPointZs = new List<float>();
        public readonly List<ObjectId> StationConnections = new List<ObjectId>();
    }

    internal sealed class ProcessTaskRec : Record
    {
        public ProcessTaskRec() : base("FactProcessTask") { }
        public double ProcessTime, SetupTime, CostRate;
    }

    internal static class Records
    {
        /// <summary>Makes each record class known to the host, so a drawing read back recreates it.</summary>
        internal static void Register()
        {
            // Each factory runs once here only to read its class name; the host then keeps the
            // same delegate to make new records of that class later.
            foreach (var create in new Func<Record>[] { () => new ObjectRec(), () => new BasePointRec(), () => new ObjectTreeRec(),
                () => new ContainerRec(), () => new ResourceRec(), () => new ProductRec(), () => new OperationRec(),
                () => new ProcessProductRec(), () => new ProcessProductRefRec(), () => new ProcessOperatorRec(),
                () => new DistributionRec(), () => new StationRec(), () => new StationConnectionRec(),
                () => new StationOperationRec(), () => new ProcessOperationRec(), () => new ProcessOperationConnectionRec(),
                () => new ProcessTaskRec() })
                NativeObjects.RegisterClass(create().ClassName, create);
        }
    }
}
