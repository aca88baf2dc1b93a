using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.DwgResources
{
    /// <summary>
    /// Marks the entities that make up a resource (a station): extended data of application FACT_RESOURCE holding the
    /// resource's handle and whether the entity is its primary one, or, on a base point, the base point mark alone.
    /// </summary>
    public static class DwgResourceIdentifier
    {
        public const string ApplicationName = "FACT_RESOURCE";
        const int HandleCode = 1005, PrimaryCode = 1070, BasePointCode = 1000;
        const string BasePointMark = "BASEPOINT";

        /// <summary>Marks an entity as geometry of the resource with the given id.</summary>
        public static void AddResourceIdentifier(ObjectId entityId, ObjectId resourceId, bool isPrimary) =>
            Write(entityId, new TypedValue(HandleCode, resourceId.Handle.Value.ToString("X")), new TypedValue(PrimaryCode, (short)(isPrimary ? 1 : 0)));

        /// <summary>Marks a point as the base point of a resource; a base point that is the primary geometry keeps its resource mark.</summary>
        public static void AddBasePointIdentifier(ObjectId basePointId, bool replaceResourceMark)
        {
            var values = replaceResourceMark ? new TypedValue[0] : Read(basePointId).Where(v => v.TypeCode != BasePointCode).ToArray();
            Write(basePointId, values.Concat(new[] { new TypedValue(BasePointCode, BasePointMark) }).ToArray());
        }

        /// <summary>The id of the resource an entity is geometry of; null when it is none.</summary>
        public static ObjectId GetResourceId(ObjectId entityId)
        {
            var handle = Read(entityId).Where(v => v.TypeCode == HandleCode).Select(v => (string)v.Value).FirstOrDefault();
            return handle == null ? ObjectId.Null : entityId.Database.GetObjectId(false, new Handle(System.Convert.ToInt64(handle, 16)), 0);
        }

        public static bool IsResourceGeometry(this ObjectId id) => !id.IsNull && Read(id).Any();

        public static bool IsResourceGeometry(DBObject dbObject) => dbObject.GetXDataForApplication(ApplicationName) != null;

        public static void RemoveResourceIdentifier(this ObjectId id) => Write(id);

        static TypedValue[] Read(ObjectId id)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
                return tr.GetObject(id, OpenMode.ForRead).GetXDataForApplication(ApplicationName)?.AsArray().Skip(1).ToArray() ?? new TypedValue[0];
        }

        static void Write(ObjectId id, params TypedValue[] values)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                tr.GetObject(id, OpenMode.ForWrite).XData = new ResultBuffer(new[] { new TypedValue((int)DxfCode.ExtendedDataRegAppName, ApplicationName) }.Concat(values).ToArray());
                tr.Commit();
            }
        }
    }
}
