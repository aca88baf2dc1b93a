// The native calls behind the wrappers written against General: each reads or changes the object's record.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using FactoryNative;
using static FactoryNative.Native;

/// <summary>
/// Most members here are one-line accessors: a Get/Set pair reads or assigns one field of the
/// record behind the native pointer, and the Get…Imp methods turn a wrapper's UnmanagedObject back
/// into that pointer. Of the setters in this class, only the two operation product setters call
/// AssertWrite.
/// </summary>
internal static unsafe class General
{
    // Object tree
    internal static FactObjectTree* GetObjectTreeImp(ObjectTree o) => (FactObjectTree*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// Get and set touch only the tree's plain integer field and nothing else on the record.
    /// </summary>
    internal static int GetObjectTreeInt32Value(FactObjectTree* p) => R(p).Int32Value;
    internal static void SetObjectTreeInt32Value(FactObjectTree* p, int value) => R(p).Int32Value = value;

    /// <summary>A new tree record whose filing is reported to the handler.</summary>
    internal static IntPtr NewObjectTree(IDwgFilerHandler handler)
    {
        // Eight bytes of unmanaged memory are reserved for the handler cell before the record is
        // built, so the record carries that pointer from the start.
        var record = new ObjectTreeRec { Handler = (FilerHandleCell*)System.Runtime.InteropServices.Marshal.AllocHGlobal(8) };
        // The handler given to ObjectTree(IDwgFilerHandler) is bound to the handle made for that
        // cell, and this happens before the record is registered, so the record never sits in
        // NativeObjects without its handler.
        Module1.SetFilerHandler(Module1.AllocFilerHandle(record.Handler), handler);
        // The IntPtr returned by NativeObjects.Add is the value the ObjectTree constructor wraps.
        // Module1.Rec looks records up by that same address, and GetObjectTreeImp casts it back to
        // the tree pointer.
        return CadHost.NativeObjects.Add(record);
    }

    /// <summary>
    /// Stores the three values as one tuple, replacing any tuple stored earlier.
    /// ObjectTree.SetChange passes the pointer from GetWriteEnabledImpObj, so the tree is open for
    /// write when a change is recorded that way.
    /// </summary>
    internal static void SetObjectTreeChange(FactObjectTree* p, int change, ObjectId id, string value) => R(p).Change = (change, id, value);

    // Container
    internal static FactContainer* GetContainerImp(Container o) => (FactContainer*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// Delegates to the container record's own Initialize; nothing else is set here.
    /// </summary>
    internal static void InitializeContainer(FactContainer* p) => R(p).Initialize();
    /// <summary>
    /// Each Get…Roots hands one root list to Ids. Each Add…Root appends the id IdOf gives for the
    /// item, and no duplicate check is made here.
    /// </summary>
    internal static AcDbObjectIdArray* GetContainerProductRoots(FactContainer* p) => Ids(R(p).ProductRoots);
    internal static void AddContainerProductRoot(FactContainer* p, FactProduct* item) => R(p).ProductRoots.Add(IdOf(item));
    internal static AcDbObjectIdArray* GetContainerProcessProductRoots(FactContainer* p) => Ids(R(p).ProcessProductRoots);
    internal static void AddContainerProcessProductRoot(FactContainer* p, FactProcessProduct* item) => R(p).ProcessProductRoots.Add(IdOf(item));
    internal static AcDbObjectIdArray* GetContainerOperationRoots(FactContainer* p) => Ids(R(p).OperationRoots);

    /// <summary>
    /// Unlike product roots, an operation root also sets IsRootOperation on the operation's record,
    /// so the container list and the flag change together. Module1.removeRootOperation clears only
    /// the flag and leaves the id in OperationRoots.
    /// </summary>
    internal static void AddContainerOperationRoot(FactContainer* p, FactOperation* item)
    {
        R(p).OperationRoots.Add(IdOf(item));
        R(item).IsRootOperation = true;
    }

    internal static AcDbObjectIdArray* GetContainerProcessOperationRoots(FactContainer* p) => Ids(R(p).ProcessOperationRoots);

    /// <summary>
    /// The same pairing holds for process operations. Module1.aij clears the flag without removing
    /// the id from ProcessOperationRoots.
    /// </summary>
    internal static void AddContainerProcessOperationRoot(FactContainer* p, FactProcessOperation* item)
    {
        R(p).ProcessOperationRoots.Add(IdOf(item));
        R(item).IsRootOperation = true;
    }

    internal static AcDbObjectIdArray* GetContainerProcessOperatorRoots(FactContainer* p) => Ids(R(p).ProcessOperatorRoots);
    /// <summary>
    /// Operator, station and connection roots are only appended to the container; nothing on the
    /// item's own record is touched.
    /// </summary>
    internal static void AddContainerProcessOperatorRoot(FactContainer* p, FactProcessOperator* item) => R(p).ProcessOperatorRoots.Add(IdOf(item));
    internal static AcDbObjectIdArray* GetContainerProcessStationRoots(FactContainer* p) => Ids(R(p).ProcessStationRoots);
    internal static void AddContainerProcessStationRoot(FactContainer* p, FactProcessStation* item) => R(p).ProcessStationRoots.Add(IdOf(item));
    internal static AcDbObjectIdArray* GetContainerProcessStationConnectionRoots(FactContainer* p) => Ids(R(p).ProcessStationConnectionRoots);
    internal static void AddContainerProcessStationConnectionRoot(FactContainer* p, FactProcessStationConnection* item) =>
        R(p).ProcessStationConnectionRoots.Add(IdOf(item));
    internal static AcDbObjectIdArray* GetContainerProcessOperationConnectionRoots(FactContainer* p) => Ids(R(p).ProcessOperationConnectionRoots);
    internal static void AddContainerProcessOperationConnectionRoot(FactContainer* p, FactProcessOperationConnection* item) =>
        R(p).ProcessOperationConnectionRoots.Add(IdOf(item));

    // Operation product: a change needs the containing operation open for write
    internal static double GetOperationProductQuantity(Fact.OperationProduct* p, FactOperation* op) => R(p).Quantity;
    /// <summary>
    /// Reads ignore the operation argument; only the setters below use it.
    /// </summary>
    internal static int GetOperationProductBatchSize(Fact.OperationProduct* p, FactOperation* op) => R(p).BatchSize;

    /// <summary>
    /// AssertWrite(op) runs before the assignment, so any failure it raises leaves Quantity
    /// unchanged.
    /// </summary>
    internal static void SetOperationProductQuantity(Fact.OperationProduct* p, FactOperation* op, double value)
    {
        AssertWrite(op);
        R(p).Quantity = value;
    }

    /// <summary>
    /// The same order applies to BatchSize: the check on the containing operation comes before the
    /// write.
    /// </summary>
    internal static void SetOperationProductBatchSize(Fact.OperationProduct* p, FactOperation* op, int value)
    {
        AssertWrite(op);
        R(p).BatchSize = value;
    }

    // Process operation and its connections
    internal static AcDbObjectIdArray* GetProcessOperationInputConnections(FactProcessOperation* p) => Ids(R(p).InputConnections);
    /// <summary>
    /// The float quantities for connections are kept in separate lists, reached through Module1.aid
    /// and Module1.ahy, not in these id lists.
    /// </summary>
    internal static AcDbObjectIdArray* GetProcessOperationOutputConnections(FactProcessOperation* p) => Ids(R(p).OutputConnections);
    internal static AcDbObjectIdArray* GetProcessOperationStationOperations(FactProcessOperation* p) => Ids(R(p).StationOperations);
    /// <summary>
    /// The station connections are listed on the operation connection's own record.
    /// </summary>
    internal static AcDbObjectIdArray* GetOperationConnectionStationConnections(FactProcessOperationConnection* p) => Ids(R(p).StationConnections);

    // Product reference, station operation, station connection
    internal static FactProcessProductRef* GetProcessProductRefImp(ProcessProductRef o) => (FactProcessProductRef*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// A product reference quantity is a plain double, written with no write check and no range
    /// check.
    /// </summary>
    internal static double GetProductRefQuantity(FactProcessProductRef* p) => R(p).Quantity;
    internal static void SetProductRefQuantity(FactProcessProductRef* p, double value) => R(p).Quantity = value;
    /// <summary>
    /// The station operation and station connection accessors below follow the same plain get/set
    /// pattern. Negative times or rates are stored exactly as given.
    /// </summary>
    internal static FactProcessStationOperation* GetProcessStationOperationImp(ProcessStationOperation o) =>
        (FactProcessStationOperation*)o.UnmanagedObject.ToPointer();
    internal static double GetStationOperationProcessingTime(FactProcessStationOperation* p) => R(p).ProcessingTime;
    internal static void SetStationOperationProcessingTime(FactProcessStationOperation* p, double value) => R(p).ProcessingTime = value;
    internal static double GetStationOperationSetupTime(FactProcessStationOperation* p) => R(p).SetupTime;
    internal static void SetStationOperationSetupTime(FactProcessStationOperation* p, double value) => R(p).SetupTime = value;
    internal static FactProcessStationConnection* GetProcessStationConnectionImp(ProcessStationConnection o) =>
        (FactProcessStationConnection*)o.UnmanagedObject.ToPointer();
    internal static double GetStationConnectionSpeed(FactProcessStationConnection* p) => R(p).Speed;
    internal static void SetStationConnectionSpeed(FactProcessStationConnection* p, double value) => R(p).Speed = value;
    internal static double GetStationConnectionCostRate(FactProcessStationConnection* p) => R(p).CostRate;
    internal static void SetStationConnectionCostRate(FactProcessStationConnection* p, double value) => R(p).CostRate = value;
    internal static double GetStationConnectionLoadTime(FactProcessStationConnection* p) => R(p).LoadTime;
    internal static void SetStationConnectionLoadTime(FactProcessStationConnection* p, double value) => R(p).LoadTime = value;
    internal static double GetStationConnectionUnloadTime(FactProcessStationConnection* p) => R(p).UnloadTime;
    internal static void SetStationConnectionUnloadTime(FactProcessStationConnection* p, double value) => R(p).UnloadTime = value;
    /// <summary>
    /// IsBidirectional and IsContinuous are independent flags, so setting one leaves the other as
    /// it was.
    /// </summary>
    internal static bool GetStationConnectionIsBidirectional(FactProcessStationConnection* p) => R(p).IsBidirectional;
    internal static void SetStationConnectionIsBidirectional(FactProcessStationConnection* p, bool value) => R(p).IsBidirectional = value;
    internal static bool GetStationConnectionIsContinuous(FactProcessStationConnection* p) => R(p).IsContinuous;
    internal static void SetStationConnectionIsContinuous(FactProcessStationConnection* p, bool value) => R(p).IsContinuous = value;
    /// <summary>
    /// Unlike OperationProduct's int batch size, a station connection keeps BatchSize as a double,
    /// so fractional values pass through unrounded.
    /// </summary>
    internal static double GetStationConnectionBatchSize(FactProcessStationConnection* p) => R(p).BatchSize;
    internal static void SetStationConnectionBatchSize(FactProcessStationConnection* p, double value) => R(p).BatchSize = value;
    internal static double GetStationConnectionTransportationTime(FactProcessStationConnection* p) => R(p).TransportationTime;
    internal static void SetStationConnectionTransportationTime(FactProcessStationConnection* p, double value) => R(p).TransportationTime = value;

    // Process station
    internal static FactProcessStation* GetProcessStationImp(ProcessStation o) => (FactProcessStation*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// Station cost rates, energy rate and PercentUptime are stored without range checks. For
    /// example, PercentUptime is not clamped to 0..100 here.
    /// </summary>
    internal static double GetStationSetupCostRate(FactProcessStation* p) => R(p).SetupCostRate;
    internal static void SetStationSetupCostRate(FactProcessStation* p, double value) => R(p).SetupCostRate = value;
    internal static double GetStationProcessingCostRate(FactProcessStation* p) => R(p).ProcessingCostRate;
    internal static void SetStationProcessingCostRate(FactProcessStation* p, double value) => R(p).ProcessingCostRate = value;
    internal static double GetStationIdleCostRate(FactProcessStation* p) => R(p).IdleCostRate;
    internal static void SetStationIdleCostRate(FactProcessStation* p, double value) => R(p).IdleCostRate = value;
    internal static double GetStationEnergyConsumptionRate(FactProcessStation* p) => R(p).EnergyConsumptionRate;
    internal static void SetStationEnergyConsumptionRate(FactProcessStation* p, double value) => R(p).EnergyConsumptionRate = value;
    internal static double GetStationPercentUptime(FactProcessStation* p) => R(p).PercentUptime;
    internal static void SetStationPercentUptime(FactProcessStation* p, double value) => R(p).PercentUptime = value;
    internal static bool GetStationIsOn(FactProcessStation* p) => R(p).IsOn;
    internal static void SetStationIsOn(FactProcessStation* p, bool value) => R(p).IsOn = value;
    /// <summary>
    /// Category is stored as a raw int; nothing here casts it to OperationCategory or checks its
    /// range.
    /// </summary>
    internal static int GetStationCategory(FactProcessStation* p) => R(p).Category;
    internal static void SetStationCategory(FactProcessStation* p, int value) => R(p).Category = value;
    internal static bool GetStationIsSequentialOperations(FactProcessStation* p) => R(p).IsSequentialOperations;
    internal static void SetStationIsSequentialOperations(FactProcessStation* p, bool value) => R(p).IsSequentialOperations = value;
    /// <summary>
    /// AddStationChild appends the child's id to Children. Unlike Module1.addResource, it sets no
    /// parent on the child.
    /// </summary>
    internal static AcDbObjectIdArray* GetStationChildren(FactProcessStation* p) => Ids(R(p).Children);
    internal static void AddStationChild(FactProcessStation* p, FactProcessStation* child) => R(p).Children.Add(IdOf(child));
    internal static AcDbObjectIdArray* GetStationEntities(FactProcessStation* p) => Ids(R(p).Entities);
    internal static AcDbObjectIdArray* GetStationEntitiesForWrite(FactProcessStation* p) => Ids(R(p).Entities);
    /// <summary>
    /// Only the task's id is appended; the task record itself is not changed.
    /// </summary>
    internal static AcDbObjectIdArray* GetStationTasks(FactProcessStation* p) => Ids(R(p).Tasks);
    internal static void AddStationTask(FactProcessStation* p, FactProcessTask* task) => R(p).Tasks.Add(IdOf(task));
    /// <summary>
    /// The source schedule is two parallel float lists, one of times and one of quantities, each
    /// handed out separately through Floats.
    /// </summary>
    internal static Fact.FloatCollection* GetStationSourceScheduleTimes(FactProcessStation* p) => Floats(R(p).ScheduleTimes);
    internal static Fact.FloatCollection* GetStationSourceScheduleQuantities(FactProcessStation* p) => Floats(R(p).ScheduleQuantities);

    /// <summary>
    /// Appends one entry to each list in the same call, so position i pairs ScheduleTimes[i] with
    /// ScheduleQuantities[i]. For example, adding (10, 5) and then (20, 8) to an empty schedule
    /// gives times [10, 20] and quantities [5, 8].
    /// </summary>
    internal static void AddStationSourceSchedule(FactProcessStation* p, float time, float quantity)
    {
        R(p).ScheduleTimes.Add(time);
        R(p).ScheduleQuantities.Add(quantity);
    }

    /// <summary>
    /// Both lists go to a single Record.RemoveAt call with the same position, and its bool result
    /// is returned as is.
    /// </summary>
    internal static bool RemoveStationSourceSchedule(FactProcessStation* p, int position) =>
        Record.RemoveAt(position, R(p).ScheduleTimes, R(p).ScheduleQuantities);
    /// <summary>
    /// Reads index each list directly; no bounds check is made here.
    /// </summary>
    internal static float GetStationSourceScheduleTime(FactProcessStation* p, int position) => R(p).ScheduleTimes[position];
    internal static float GetStationSourceScheduleQuantity(FactProcessStation* p, int position) => R(p).ScheduleQuantities[position];

    /// <summary>
    /// Overwrites both lists at the same position. Nothing here appends, so that position must
    /// already exist in each list.
    /// </summary>
    internal static void SetStationSourceSchedule(FactProcessStation* p, int position, float time, float quantity)
    {
        R(p).ScheduleTimes[position] = time;
        R(p).ScheduleQuantities[position] = quantity;
    }

    /// <summary>
    /// The add and set forms do the same thing: both call Cell for the row and column with true and
    /// assign Time.
    /// </summary>
    internal static void AddStationOperatorTravelTimeCell(FactProcessStation* p, int row, int column, float time) => R(p).Cell(row, column, true).Time = time;
    /// <summary>
    /// The read calls Cell with false and turns a null result into 0f, so a cell that was never
    /// written reads back as 0.
    /// </summary>
    internal static float GetStationOperatorTravelTimeCell(FactProcessStation* p, int row, int column) => R(p).Cell(row, column, false)?.Time ?? 0f;
    internal static void SetStationOperatorTravelTimeCell(FactProcessStation* p, int row, int column, float time) => R(p).Cell(row, column, true).Time = time;
    /// <summary>
    /// Read-only from here; this class has no setter for it.
    /// </summary>
    internal static int GetStationOperationCountOfOperator(FactProcessStation* p) => R(p).OperationCountOfOperator;
    /// <summary>
    /// Schedule and ArrivalStyle are raw ints. The StationSchedule and StationArrivalStyle enums
    /// name values, but nothing here casts or checks against them.
    /// </summary>
    internal static int GetStationSchedule(FactProcessStation* p) => R(p).Schedule;
    internal static void SetStationSchedule(FactProcessStation* p, int value) => R(p).Schedule = value;
    internal static bool GetStationIgnoreScheduleWhenUnavailable(FactProcessStation* p) => R(p).IgnoreScheduleWhenUnavailable;
    internal static void SetStationIgnoreScheduleWhenUnavailable(FactProcessStation* p, bool value) => R(p).IgnoreScheduleWhenUnavailable = value;
    internal static int GetStationArrivalStyle(FactProcessStation* p) => R(p).ArrivalStyle;
    internal static void SetStationArrivalStyle(FactProcessStation* p, int value) => R(p).ArrivalStyle = value;
    internal static bool GetStationIsRepeatSchedule(FactProcessStation* p) => R(p).IsRepeatSchedule;
    internal static void SetStationIsRepeatSchedule(FactProcessStation* p, bool value) => R(p).IsRepeatSchedule = value;
    /// <summary>
    /// The two time-unit fields have getters only in this class.
    /// </summary>
    internal static int GetStationSourceScheduleTimeUnit(FactProcessStation* p) => R(p).SourceScheduleTimeUnit;
    internal static int GetStationOperatorTravelTimeUnit(FactProcessStation* p) => R(p).OperatorTravelTimeUnit;
    /// <summary>
    /// Position and size are six independent doubles, and no size is checked for sign or zero.
    /// </summary>
    internal static double GetStationPosX(FactProcessStation* p) => R(p).PosX;
    internal static void SetStationPosX(FactProcessStation* p, double value) => R(p).PosX = value;
    internal static double GetStationPosY(FactProcessStation* p) => R(p).PosY;
    internal static void SetStationPosY(FactProcessStation* p, double value) => R(p).PosY = value;
    internal static double GetStationPosZ(FactProcessStation* p) => R(p).PosZ;
    internal static void SetStationPosZ(FactProcessStation* p, double value) => R(p).PosZ = value;
    internal static double GetStationSizeX(FactProcessStation* p) => R(p).SizeX;
    internal static void SetStationSizeX(FactProcessStation* p, double value) => R(p).SizeX = value;
    internal static double GetStationSizeY(FactProcessStation* p) => R(p).SizeY;
    internal static void SetStationSizeY(FactProcessStation* p, double value) => R(p).SizeY = value;
    internal static double GetStationSizeZ(FactProcessStation* p) => R(p).SizeZ;
    internal static void SetStationSizeZ(FactProcessStation* p, double value) => R(p).SizeZ = value;
}
