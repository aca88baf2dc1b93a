// The native side's view of a handle: the record (or part of one) kept under it, and the object it stands for.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using CadHost;

namespace FactoryNative
{
    internal static unsafe class Native
    {
        /// <summary>
        /// Turns the pointer into the IntPtr key under which NativeObjects holds the object and
        /// asks for it as T.
        /// </summary>
        static T Get<T>(void* p) where T : class => NativeObjects.Get<T>((IntPtr)p);

        /// <summary>
        /// The overload is picked at compile time from the pointer type, so each handle type reads
        /// back as one record class.
        /// </summary>
        internal static ContainerRec R(FactContainer* p) => Get<ContainerRec>(p);
        internal static ObjectTreeRec R(FactObjectTree* p) => Get<ObjectTreeRec>(p);
        internal static ResourceRec R(FactResource* p) => Get<ResourceRec>(p);
        internal static ProductRec R(FactProduct* p) => Get<ProductRec>(p);
        internal static OperationRec R(FactOperation* p) => Get<OperationRec>(p);
        internal static ProcessProductRec R(FactProcessProduct* p) => Get<ProcessProductRec>(p);
        internal static ProcessProductRefRec R(FactProcessProductRef* p) => Get<ProcessProductRefRec>(p);
        internal static ProcessOperatorRec R(FactProcessOperator* p) => Get<ProcessOperatorRec>(p);
        internal static DistributionRec R(FactProcessStatisticalDistribution* p) => Get<DistributionRec>(p);
        internal static StationRec R(FactProcessStation* p) => Get<StationRec>(p);
        internal static StationConnectionRec R(FactProcessStationConnection* p) => Get<StationConnectionRec>(p);
        internal static StationOperationRec R(FactProcessStationOperation* p) => Get<StationOperationRec>(p);
        internal static ProcessOperationRec R(FactProcessOperation* p) => Get<ProcessOperationRec>(p);
        internal static ProcessOperationConnectionRec R(FactProcessOperationConnection* p) => Get<ProcessOperationConnectionRec>(p);
        internal static ProcessTaskRec R(FactProcessTask* p) => Get<ProcessTaskRec>(p);
        /// <summary>
        /// These handles lead to parts of a record rather than whole records: a connection, an
        /// input product, or a list owned by a record.
        /// </summary>
        internal static OperationConnectionData R(Fact.OperationConnection* p) => Get<OperationConnectionData>(p);
        internal static OperationProductData R(Fact.OperationProduct* p) => Get<OperationProductData>(p);
        internal static List<float> R(Fact.FloatCollection* p) => Get<List<float>>(p);
        internal static List<ObjectId> R(AcDbObjectIdArray* p) => Get<List<ObjectId>>(p);

        /// <summary>
        /// The reverse of R: Record.Handle gives the same pointer each time for the same list, so
        /// repeated calls yield equal handles.
        /// </summary>
        internal static AcDbObjectIdArray* Ids(List<ObjectId> ids) => (AcDbObjectIdArray*)Record.Handle(ids);
        internal static Fact.FloatCollection* Floats(List<float> floats) => (Fact.FloatCollection*)Record.Handle(floats);

        /// <summary>The database object a record stands for.</summary>
        internal static DBObject ObjectOf(void* p) => (DBObject)RXObject.Create((IntPtr)p, false);

        /// <summary>
        /// The wrapper is made with autoDelete false, so disposing it leaves the native object
        /// alone.
        /// </summary>
        internal static ObjectId IdOf(void* p) => ObjectOf(p).ObjectId;

        /// <summary>The write check a native object makes before it changes.</summary>
        internal static void AssertWrite(void* p) => ObjectOf(p).AssertWriteEnabled();
    }
}

/// <summary>Id arrays of records as managed arrays.</summary>
internal static unsafe class ObjectIdCollection
{
    /// <summary>
    /// Each stored id is wrapped in the typed ObjectId; ConvertAll and ToArray build new
    /// collections, so editing the array does not change the record.
    /// </summary>
    internal static Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<T>[] AsArray<T>(AcDbObjectIdArray* p, AcDbObject* owner) where T : DBObject =>
        FactoryNative.Native.R(p).ConvertAll(id => new Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<T>(id)).ToArray();

    /// <summary>
    /// A copy of the list; changes to it do not reach the record.
    /// </summary>
    internal static ObjectId[] AsArray(AcDbObjectIdArray* p, AcDbObject* owner) => FactoryNative.Native.R(p).ToArray();

    /// <summary>
    /// Clears and refills the record's own list rather than replacing it, so a handle taken through
    /// Ids stays valid.
    /// </summary>
    internal static void FromArray(IEnumerable<ObjectId> ids, AcDbObjectIdArray* p, AcDbObject* owner)
    {
        var list = FactoryNative.Native.R(p);
        list.Clear();
        list.AddRange(ids);
    }
}
