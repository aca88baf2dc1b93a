using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Factory.AutoCAD.Core.DwgResources
{
    /// <summary>The geometry a resource is made of or updated with: its entities in a drawing and, when given, its base (connection) point.</summary>
    public class DwgResourceEntityArgs
    {
        public DwgResourceEntityArgs(Database database, IEnumerable<ObjectId> entityIds, Point3d? basePoint)
        {
            Database = database;
            EntityIds = entityIds;
            BasePoint = basePoint;
        }

        public Database Database { get; }
        public IEnumerable<ObjectId> EntityIds { get; }
        public Point3d? BasePoint { get; }
    }
}
