// The rest of Module1: the native calls behind the wrappers, each reading or changing the object's record.
using System;
using Autodesk.Factory.AutoCAD.Models;
using FactoryNative;
using static FactoryNative.Native;

internal unsafe partial class Module1
{
    /// <summary>
    /// Turns the wrapper's UnmanagedObject back into the pointer the accessors take; Rec and the
    /// record lookups key on that address.
    /// </summary>
    internal static FactObject* FactObject_(Autodesk.Factory.AutoCAD.Models.Object o) => (FactObject*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// Only the pointer is passed to AssertWrite; autoUndo and recordModified are not passed on.
    /// </summary>
    internal static void FactObject_AssertWrite(AcDbObject* p, bool autoUndo, bool recordModified) => AssertWrite(p);
    internal static FactBasePoint* FactBasePoint_(BasePoint o) => (FactBasePoint*)o.UnmanagedObject.ToPointer();

    // Resource
    internal static FactResource* FactResource_(Resource o) => (FactResource*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// Resource rates and uptime are plain doubles, stored with no range check and no write check.
    /// </summary>
    internal static double getSetupCostRate(FactResource* p) => R(p).SetupCostRate;
    internal static void setSetupCostRate(FactResource* p, double value) => R(p).SetupCostRate = value;
    internal static double getProcessingCostRate(FactResource* p) => R(p).ProcessingCostRate;
    internal static void setProcessingCostRate(FactResource* p, double value) => R(p).ProcessingCostRate = value;
    internal static double getIdleCostRate(FactResource* p) => R(p).IdleCostRate;
    internal static void setIdleCostRate(FactResource* p, double value) => R(p).IdleCostRate = value;
    internal static double getEnergyConsumptionRate(FactResource* p) => R(p).EnergyConsumptionRate;
    internal static void setEnergyConsumptionRate(FactResource* p, double value) => R(p).EnergyConsumptionRate = value;
    internal static double getPercentUptime(FactResource* p) => R(p).PercentUptime;
    internal static void setPercentUptime(FactResource* p, double value) => R(p).PercentUptime = value;
    internal static AcDbObjectIdArray* getChildren(FactResource* p) => Ids(R(p).Children);
    /// <summary>
    /// Appends the child's id, then points the child's Parent at this resource, so getParent on the
    /// child returns this resource's id. No duplicate check is made here.
    /// </summary>
    internal static void addResource(FactResource* p, FactResource* child)
    {
        R(p).Children.Add(IdOf(child));
        R(child).Parent = IdOf(p);
    }
    /// <summary>
    /// getEntities and entities both hand the same Entities list to Ids.
    /// </summary>
    internal static AcDbObjectIdArray* getEntities(FactResource* p) => Ids(R(p).Entities);
    internal static AcDbObjectIdArray* entities(FactResource* p) => Ids(R(p).Entities);

    // Product
    internal static FactProduct* FactProduct_(Product o) => (FactProduct*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// Product children get no parent link, unlike children added through addResource.
    /// </summary>
    internal static AcDbObjectIdArray* getChildren(FactProduct* p) => Ids(R(p).Children);
    internal static void addChild(FactProduct* p, FactProduct* child) => R(p).Children.Add(IdOf(child));

    // Operation, its next-operation link and its input product
    internal static FactOperation* FactOperation_(Operation o) => (FactOperation*)o.UnmanagedObject.ToPointer();
    internal static double getProcessingTime(FactOperation* p) => R(p).ProcessingTime;
    internal static void setProcessingTime(FactOperation* p, double value) => R(p).ProcessingTime = value;
    internal static double getSetupTime(FactOperation* p) => R(p).SetupTime;
    internal static void setSetupTime(FactOperation* p, double value) => R(p).SetupTime = value;
    /// <summary>
    /// The per-minute and per-day desired rates are stored separately, and setting one does not
    /// recompute the other.
    /// </summary>
    internal static double getDesProdUnitPerMin(FactOperation* p) => R(p).DesiredProductionRateUnitPerMin;
    internal static void setDesProdUnitPerMin(FactOperation* p, double value) => R(p).DesiredProductionRateUnitPerMin = value;
    internal static double getDesProdUnitPerDay(FactOperation* p) => R(p).DesiredProductionRateUnitPerDay;
    internal static void setDesProdUnitPerDay(FactOperation* p, double value) => R(p).DesiredProductionRateUnitPerDay = value;
    /// <summary>
    /// Clears only the flag; the id stays in the container's OperationRoots list that
    /// General.AddContainerOperationRoot appended to.
    /// </summary>
    internal static void removeRootOperation(FactOperation* p) => R(p).IsRootOperation = false;
    /// <summary>
    /// Record.Handle turns the operation's NextOperation into a handle, which is cast to the
    /// connection pointer that the afh…aes accessors take. getNextOperation makes the same call.
    /// </summary>
    internal static Fact.OperationConnection* nextOperation(FactOperation* p) => (Fact.OperationConnection*)Record.Handle(R(p).NextOperation);
    internal static Fact.OperationConnection* getNextOperation(FactOperation* p) => nextOperation(p);
    /// <summary>
    /// The input product follows the same route, giving the pointer that General's OperationProduct
    /// accessors take.
    /// </summary>
    internal static Fact.OperationProduct* inputProduct(FactOperation* p) => (Fact.OperationProduct*)Record.Handle(R(p).InputProduct);
    internal static Fact.OperationProduct* getInputProduct(FactOperation* p) => inputProduct(p);
    /// <summary>
    /// Adds to the current quantity instead of replacing it. Starting from 2, addInputProduct(p, 3)
    /// leaves 5, and a negative argument lowers the quantity.
    /// </summary>
    internal static void addInputProduct(FactOperation* p, int quantity) => R(p).InputProduct.Quantity += quantity;

    /// <summary>The next-operation link: a change needs the containing operation open for write.</summary>
    static OperationConnectionData W(Fact.OperationConnection* p, FactOperation* op) { AssertWrite(op); return R(p); }
    /// <summary>
    /// Getters read the record directly and ignore op. Each setter goes through W, so
    /// AssertWrite(op) runs first and any failure leaves the field as it was.
    /// </summary>
    internal static double afh(Fact.OperationConnection* p, FactOperation* op) => R(p).Speed;
    internal static void afg(Fact.OperationConnection* p, FactOperation* op, double value) => W(p, op).Speed = value;
    internal static double aff(Fact.OperationConnection* p, FactOperation* op) => R(p).CostRate;
    internal static void afe(Fact.OperationConnection* p, FactOperation* op, double value) => W(p, op).CostRate = value;
    internal static double afd(Fact.OperationConnection* p, FactOperation* op) => R(p).LoadTime;
    internal static void afc(Fact.OperationConnection* p, FactOperation* op, double value) => W(p, op).LoadTime = value;
    internal static double afb(Fact.OperationConnection* p, FactOperation* op) => R(p).UnloadTime;
    internal static void afa(Fact.OperationConnection* p, FactOperation* op, double value) => W(p, op).UnloadTime = value;
    internal static bool aex(Fact.OperationConnection* p, FactOperation* op) => R(p).IsBidirectional;
    internal static void aew(Fact.OperationConnection* p, FactOperation* op, bool value) => W(p, op).IsBidirectional = value;
    internal static bool aev(Fact.OperationConnection* p, FactOperation* op) => R(p).IsContinuous;
    internal static void aeu(Fact.OperationConnection* p, FactOperation* op, bool value) => W(p, op).IsContinuous = value;
    /// <summary>
    /// PathMode is kept as an int and cast in both directions, so any stored int comes back as a
    /// ConnectionPathMode value even if it names no member.
    /// </summary>
    internal static Fact.ConnectionPathMode aet(Fact.OperationConnection* p, FactOperation* op) => (Fact.ConnectionPathMode)R(p).PathMode;
    internal static void aes(Fact.OperationConnection* p, FactOperation* op, Fact.ConnectionPathMode value) => W(p, op).PathMode = (int)value;

    // Process product, operator and statistical distribution
    internal static FactProcessProduct* FactProcessProduct_(ProcessProduct o) => (FactProcessProduct*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// Visibility is a raw int with no range check.
    /// </summary>
    internal static int getVisibility(FactProcessProduct* p) => R(p).Visibility;
    internal static void setVisibility(FactProcessProduct* p, int value) => R(p).Visibility = value;
    internal static FactProcessOperator* FactProcessOperator_(ProcessOperator o) => (FactProcessOperator*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// Operator values are plain doubles; GradeLevel is also a double, not an integer.
    /// </summary>
    internal static double getCostRate(FactProcessOperator* p) => R(p).CostRate;
    internal static void setCostRate(FactProcessOperator* p, double value) => R(p).CostRate = value;
    internal static double getGradeLevel(FactProcessOperator* p) => R(p).GradeLevel;
    internal static void setGradeLevel(FactProcessOperator* p, double value) => R(p).GradeLevel = value;
    internal static double getPercentUptime(FactProcessOperator* p) => R(p).PercentUptime;
    internal static void setPercentUptime(FactProcessOperator* p, double value) => R(p).PercentUptime = value;
    internal static double getSpeed(FactProcessOperator* p) => R(p).Speed;
    internal static void setSpeed(FactProcessOperator* p, double value) => R(p).Speed = value;
    internal static FactProcessStatisticalDistribution* FactProcessStatisticalDistribution_(ProcessStatisticalDistribution o) =>
        (FactProcessStatisticalDistribution*)o.UnmanagedObject.ToPointer();
    /// <summary>
    /// The seven statistics are stored independently. Nothing here keeps Minimum ≤ Median ≤
    /// Maximum, and setting a deviation of 2 leaves Variance as it was rather than making it 4.
    /// </summary>
    internal static double getMean(FactProcessStatisticalDistribution* p) => R(p).Mean;
    internal static void setMean(FactProcessStatisticalDistribution* p, double value) => R(p).Mean = value;
    internal static double getMinimum(FactProcessStatisticalDistribution* p) => R(p).Minimum;
    internal static void setMinimum(FactProcessStatisticalDistribution* p, double value) => R(p).Minimum = value;
    internal static double getMaximum(FactProcessStatisticalDistribution* p) => R(p).Maximum;
    internal static void setMaximum(FactProcessStatisticalDistribution* p, double value) => R(p).Maximum = value;
    internal static double getMedian(FactProcessStatisticalDistribution* p) => R(p).Median;
    internal static void setMedian(FactProcessStatisticalDistribution* p, double value) => R(p).Median = value;
    internal static double getVariance(FactProcessStatisticalDistribution* p) => R(p).Variance;
    internal static void setVariance(FactProcessStatisticalDistribution* p, double value) => R(p).Variance = value;
    internal static double getMode(FactProcessStatisticalDistribution* p) => R(p).Mode;
    internal static void setMode(FactProcessStatisticalDistribution* p, double value) => R(p).Mode = value;
    internal static double getDeviation(FactProcessStatisticalDistribution* p) => R(p).StandardDeviation;
    internal static void setDeviation(FactProcessStatisticalDistribution* p, double value) => R(p).StandardDeviation = value;

    // Float lists of records
    internal static ulong FloatCollection_Count(Fact.FloatCollection* p, AcDbObject* owner) => (ulong)R(p).Count;
    /// <summary>
    /// The ulong index is narrowed to int before indexing. None of these four calls uses the owner
    /// argument.
    /// </summary>
    internal static float FloatCollection_At(Fact.FloatCollection* p, AcDbObject* owner, ulong index) => R(p)[(int)index];
    /// <summary>
    /// Clear empties the float list, and Add appends to its end.
    /// </summary>
    internal static void FloatCollection_Clear(Fact.FloatCollection* p, AcDbObject* owner) => R(p).Clear();
    internal static void FloatCollection_Add(Fact.FloatCollection* p, AcDbObject* owner, float value) => R(p).Add(value);

    // Process operation
    internal static int ajl(FactProcessOperation* p) => R(p).ProductionRateTimeUnit;
    internal static int ajj(FactProcessOperation* p) => R(p).EndProductionRateTimeUnit;
    /// <summary>
    /// Each value and its variability are separate fields. Changing ProcessingTime through ajg
    /// leaves the ProcessingTimeVariability set through aje untouched.
    /// </summary>
    internal static double ajh(FactProcessOperation* p) => R(p).ProcessingTime;
    internal static void ajg(FactProcessOperation* p, double value) => R(p).ProcessingTime = value;
    internal static int ajd(FactProcessOperation* p) => R(p).ProcessingTimeUnit;
    internal static double ajf(FactProcessOperation* p) => R(p).ProcessingTimeVariability;
    internal static void aje(FactProcessOperation* p, double value) => R(p).ProcessingTimeVariability = value;
    internal static double ajb(FactProcessOperation* p) => R(p).SetupTime;
    internal static void aja(FactProcessOperation* p, double value) => R(p).SetupTime = value;
    internal static int aiz(FactProcessOperation* p) => R(p).SetupTimeUnit;
    internal static double aix(FactProcessOperation* p) => R(p).SetupTimeVariability;
    internal static void aiw(FactProcessOperation* p, double value) => R(p).SetupTimeVariability = value;
    internal static double aiv(FactProcessOperation* p) => R(p).DesiredProductionRateUnitPerMin;
    internal static void aiu(FactProcessOperation* p, double value) => R(p).DesiredProductionRateUnitPerMin = value;
    internal static double ait(FactProcessOperation* p) => R(p).DesiredProductionRateUnitPerDay;
    internal static void ais(FactProcessOperation* p, double value) => R(p).DesiredProductionRateUnitPerDay = value;
    /// <summary>
    /// Quantity and MinimumQuantity are independent, and nothing here keeps MinimumQuantity at or
    /// below Quantity.
    /// </summary>
    internal static double ahl(FactProcessOperation* p) => R(p).Quantity;
    internal static void ahk(FactProcessOperation* p, double value) => R(p).Quantity = value;
    internal static double ahj(FactProcessOperation* p) => R(p).MinimumQuantity;
    internal static void ahi(FactProcessOperation* p, double value) => R(p).MinimumQuantity = value;
    internal static double ahh(FactProcessOperation* p) => R(p).ArrivalInterval;
    internal static void ahg(FactProcessOperation* p, double value) => R(p).ArrivalInterval = value;
    internal static int ahf(FactProcessOperation* p) => R(p).ArrivalIntervalTimeUnit;
    internal static double ahd(FactProcessOperation* p) => R(p).ArrivalIntervalVariability;
    internal static void ahc(FactProcessOperation* p, double value) => R(p).ArrivalIntervalVariability = value;
    internal static double ahb(FactProcessOperation* p) => R(p).BufferSize;
    internal static void aha(FactProcessOperation* p, double value) => R(p).BufferSize = value;
    /// <summary>
    /// MTTR and MTBF each have a value, a unit and a variability, and each is set one field at a
    /// time.
    /// </summary>
    internal static double agz(FactProcessOperation* p) => R(p).MTTR;
    internal static void agy(FactProcessOperation* p, double value) => R(p).MTTR = value;
    internal static int agx(FactProcessOperation* p) => R(p).MTTRTimeUnit;
    internal static double agv(FactProcessOperation* p) => R(p).MTTRVariability;
    internal static void agu(FactProcessOperation* p, double value) => R(p).MTTRVariability = value;
    internal static double agt(FactProcessOperation* p) => R(p).MTBF;
    internal static void ags(FactProcessOperation* p, double value) => R(p).MTBF = value;
    internal static int agr(FactProcessOperation* p) => R(p).MTBFTimeUnit;
    internal static double agp(FactProcessOperation* p) => R(p).MTBFVariability;
    internal static void ago(FactProcessOperation* p, double value) => R(p).MTBFVariability = value;
    /// <summary>
    /// InfiniteParts is only a flag; setting it does not change Quantity.
    /// </summary>
    internal static bool agj(FactProcessOperation* p) => R(p).InfiniteParts;
    internal static void agi(FactProcessOperation* p, bool value) => R(p).InfiniteParts = value;
    /// <summary>
    /// Category and Action are raw ints. The OperationCategory and ActionType enums name values,
    /// but no cast or check happens here.
    /// </summary>
    internal static int agh(FactProcessOperation* p) => R(p).Category;
    internal static void agg(FactProcessOperation* p, int value) => R(p).Category = value;
    internal static int agf(FactProcessOperation* p) => R(p).Action;
    internal static void age(FactProcessOperation* p, int value) => R(p).Action = value;
    /// <summary>
    /// FlowItemShape can be read but not set from this class.
    /// </summary>
    internal static int afr(FactProcessOperation* p) => R(p).FlowItemShape;
    /// <summary>
    /// Clears only the root flag that General.AddContainerProcessOperationRoot set; the id stays in
    /// ProcessOperationRoots.
    /// </summary>
    internal static void aij(FactProcessOperation* p) => R(p).IsRootOperation = false;
    /// <summary>
    /// Input connection quantities form one float list addressed by position. aic appends, aib
    /// removes through Record.RemoveAt, aia reads and ahz overwrites.
    /// </summary>
    internal static Fact.FloatCollection* aid(FactProcessOperation* p) => Floats(R(p).InputConnectionQuantities);
    internal static void aic(FactProcessOperation* p, float quantity) => R(p).InputConnectionQuantities.Add(quantity);
    internal static bool aib(FactProcessOperation* p, int position) => Record.RemoveAt(position, R(p).InputConnectionQuantities);
    /// <summary>
    /// Reads and overwrites index the list directly, so the position must already exist.
    /// </summary>
    internal static float aia(FactProcessOperation* p, int position) => R(p).InputConnectionQuantities[position];
    internal static void ahz(FactProcessOperation* p, int position, float quantity) => R(p).InputConnectionQuantities[position] = quantity;
    /// <summary>
    /// The output list has the same four operations as the input list and is kept apart from it.
    /// </summary>
    internal static Fact.FloatCollection* ahy(FactProcessOperation* p) => Floats(R(p).OutputConnectionQuantities);
    internal static void ahx(FactProcessOperation* p, float quantity) => R(p).OutputConnectionQuantities.Add(quantity);
    internal static bool ahw(FactProcessOperation* p, int position) => Record.RemoveAt(position, R(p).OutputConnectionQuantities);
    internal static float ahv(FactProcessOperation* p, int position) => R(p).OutputConnectionQuantities[position];
    internal static void ahu(FactProcessOperation* p, int position, float quantity) => R(p).OutputConnectionQuantities[position] = quantity;
    /// <summary>
    /// Input products, output products and operators are id lists handed to Ids.
    /// </summary>
    internal static AcDbObjectIdArray* aih(FactProcessOperation* p) => Ids(R(p).InputProducts);
    internal static AcDbObjectIdArray* aht(FactProcessOperation* p) => Ids(R(p).OutputProducts);
    internal static AcDbObjectIdArray* ahp(FactProcessOperation* p) => Ids(R(p).Operators);

    // Process operation connection
    internal static double ama(FactProcessOperationConnection* p) => R(p).Speed;
    internal static void alz(FactProcessOperationConnection* p, double value) => R(p).Speed = value;
    internal static double aly(FactProcessOperationConnection* p) => R(p).CostRate;
    internal static void alx(FactProcessOperationConnection* p, double value) => R(p).CostRate = value;
    internal static double alw(FactProcessOperationConnection* p) => R(p).LoadTime;
    internal static void alv(FactProcessOperationConnection* p, double value) => R(p).LoadTime = value;
    /// <summary>
    /// The unit fields alu, alm and ale are read-only here.
    /// </summary>
    internal static int alu(FactProcessOperationConnection* p) => R(p).LoadTimeUnit;
    internal static double als(FactProcessOperationConnection* p) => R(p).LoadTimeVariability;
    internal static void alr(FactProcessOperationConnection* p, double value) => R(p).LoadTimeVariability = value;
    internal static double alo(FactProcessOperationConnection* p) => R(p).UnloadTime;
    internal static void aln(FactProcessOperationConnection* p, double value) => R(p).UnloadTime = value;
    internal static int alm(FactProcessOperationConnection* p) => R(p).UnloadTimeUnit;
    internal static double alk(FactProcessOperationConnection* p) => R(p).UnloadTimeVariability;
    internal static void alj(FactProcessOperationConnection* p, double value) => R(p).UnloadTimeVariability = value;
    internal static bool akw(FactProcessOperationConnection* p) => R(p).IsBidirectional;
    internal static void akv(FactProcessOperationConnection* p, bool value) => R(p).IsBidirectional = value;
    internal static bool aku(FactProcessOperationConnection* p) => R(p).IsContinuous;
    internal static void akt(FactProcessOperationConnection* p, bool value) => R(p).IsContinuous = value;
    internal static double ala(FactProcessOperationConnection* p) => R(p).BatchSize;
    internal static void akz(FactProcessOperationConnection* p, double value) => R(p).BatchSize = value;
    internal static double alg(FactProcessOperationConnection* p) => R(p).TransportationTime;
    internal static void alf(FactProcessOperationConnection* p, double value) => R(p).TransportationTime = value;
    internal static int ale(FactProcessOperationConnection* p) => R(p).TransportationTimeUnit;
    internal static double alc(FactProcessOperationConnection* p) => R(p).TransportationTimeVariability;
    internal static void alb(FactProcessOperationConnection* p, double value) => R(p).TransportationTimeVariability = value;
    /// <summary>
    /// Capacity is a double with no range check.
    /// </summary>
    internal static double aky(FactProcessOperationConnection* p) => R(p).Capacity;
    internal static void akx(FactProcessOperationConnection* p, double value) => R(p).Capacity = value;
    /// <summary>
    /// FlowItemShape is read-only here, as it is on the operation.
    /// </summary>
    internal static int aki(FactProcessOperationConnection* p) => R(p).FlowItemShape;
    /// <summary>
    /// The path points are three parallel float lists, one per axis, each handed out separately
    /// through Floats.
    /// </summary>
    internal static Fact.FloatCollection* ake(FactProcessOperationConnection* p) => Floats(R(p).PathPointXs);
    internal static Fact.FloatCollection* akd(FactProcessOperationConnection* p) => Floats(R(p).PathPointYs);
    internal static Fact.FloatCollection* akc(FactProcessOperationConnection* p) => Floats(R(p).PathPointZs);

    /// <summary>
    /// Appends one coordinate to each list, so index i across PathPointXs, PathPointYs and
    /// PathPointZs is one point. Adding (1, 2, 3) and then (4, 5, 6) to an empty path gives Xs [1,
    /// 4], Ys [2, 5] and Zs [3, 6].
    /// </summary>
    internal static void akb(FactProcessOperationConnection* p, float x, float y, float z)
    {
        var r = R(p);
        r.PathPointXs.Add(x);
        r.PathPointYs.Add(y);
        r.PathPointZs.Add(z);
    }

    /// <summary>
    /// A single Record.RemoveAt call gets the index and all three lists, and its result is
    /// returned.
    /// </summary>
    internal static bool aka(FactProcessOperationConnection* p, int index) => Record.RemoveAt(index, R(p).PathPointXs, R(p).PathPointYs, R(p).PathPointZs);

    /// <summary>
    /// Overwrites the point at the given index in all three lists. Nothing here appends, so the
    /// index must already exist.
    /// </summary>
    internal static void ajz(FactProcessOperationConnection* p, int index, float x, float y, float z)
    {
        var r = R(p);
        r.PathPointXs[index] = x;
        r.PathPointYs[index] = y;
        r.PathPointZs[index] = z;
    }

    // Process task
    internal static double aso(FactProcessTask* p) => R(p).ProcessTime;
    internal static void asn(FactProcessTask* p, double value) => R(p).ProcessTime = value;
    internal static double asm(FactProcessTask* p) => R(p).SetupTime;
    internal static void asl(FactProcessTask* p, double value) => R(p).SetupTime = value;
    internal static double ask(FactProcessTask* p) => R(p).CostRate;
    internal static void asj(FactProcessTask* p, double value) => R(p).CostRate = value;
}
