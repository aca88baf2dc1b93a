// Stand-in for the host's database services (part 001's placing and editing of assets): a drawing inserted as a block,
// a reference's normal, explodable blocks, external-reference file locks, subentity paths and highlighting, graphics flushes,
// rotations, runtime classes by type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        /// <summary>The block, in the drawing that references this one, that stands for it (null when this drawing is
        /// no resolved external reference).</summary>
        public ObjectId XrefBlockId { get; internal set; }

        /// <summary>Makes the object database-resident, owned by the database itself.</summary>
        public ObjectId AddDBObject(DBObject obj) => AddObject(obj, ObjectId.Null);

        /// <summary>A new block of this drawing holding a copy of the other drawing's model space (with the blocks its
        /// references place); the other drawing is left as it is. Returns the new block's id.</summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            using (var tr = TransactionManager.StartTransaction())
            {
                var table = (BlockTable)tr.GetObject(BlockTableId, OpenMode.ForWrite);
                var block = new BlockTableRecord { Name = blockName };
                var id = table.Add(block);
                tr.AddNewlyCreatedDBObject(block, true);
                var modelSpace = (BlockTableRecord)dataBase.Find(SymbolUtilityServices.GetBlockModelSpaceId(dataBase));
                var entities = new ObjectIdCollection(modelSpace.Read(() => modelSpace.ToArray()));
                dataBase.WblockCloneObjects(entities, id, new IdMapping(), DuplicateRecordCloning.Ignore, false);
                tr.Commit();
                return id;
            }
        }
    }

    public partial class BlockTableRecord
    {
        bool m_explodable = true;

        /// <summary>Whether references of the block may be exploded (kept in memory only: not filed).</summary>
        public bool Explodable
        {
            get { AssertReadEnabled(); return m_explodable; }
            set { AssertWriteEnabled(); m_explodable = value; }
        }
    }

    public partial class BlockReference
    {
        /// <summary>The direction of the block's Z axis as placed; set, the placement turns about the position so that
        /// its Z axis takes the new direction.</summary>
        public Vector3d Normal
        {
            get { AssertReadEnabled(); return m_linear.CoordinateSystem3d.Zaxis.GetNormal(); }
            set
            {
                AssertWriteEnabled();
                var from = Normal;
                var to = value.GetNormal();
                var axis = from.CrossProduct(to);
                if (axis.Length <= 1e-12)
                {
                    if (from.DotProduct(to) > 0) return;
                    axis = from.CrossProduct(Math.Abs(from.X) < 0.9 ? Vector3d.XAxis : Vector3d.YAxis);
                }
                m_linear = Matrix3d.Rotation(from.GetAngleTo(to), axis, Point3d.Origin) * m_linear;
            }
        }
    }

    public partial class TransactionManager
    {
        /// <summary>Queues the changed objects for the next graphics flush (the stand-in draws nothing).</summary>
        public void QueueForGraphicsFlush() { }

        /// <summary>Updates the graphics of the objects queued (the stand-in draws nothing).</summary>
        public void FlushGraphics() { }
    }

    /// <summary>A lock on the file of an external reference's drawing, held while that drawing is changed; released,
    /// the drawing is saved back to its file when it was changed.</summary>
    public sealed partial class XrefFileLock : IDisposable
    {
        static readonly List<XrefFileLock> s_locks = new List<XrefFileLock>();
        readonly ObjectId m_xrefBlockId;
        readonly Database m_database;
        FileStream m_file;

        XrefFileLock(ObjectId xrefBlockId, Database database, FileStream file) { m_xrefBlockId = xrefBlockId; m_database = database; m_file = file; }

        /// <summary>The drawing of the resolved external reference the block stands for.</summary>
        static Database XrefDatabase(ObjectId xrefBlockId)
        {
            if (xrefBlockId.IsNull) throw new Exception(ErrorStatus.NullObjectId);
            return xrefBlockId.Database.m_xrefDatabases.TryGetValue(xrefBlockId, out var db) ? db : throw new Exception(ErrorStatus.InvalidInput);
        }

        /// <summary>Locks the file of the reference's drawing; fails when the file is missing, when this session holds a
        /// lock on it already, or when another program keeps it from being written.</summary>
        public static XrefFileLock LockFile(ObjectId xrefBlockId)
        {
            var db = XrefDatabase(xrefBlockId);
            if (ConsistencyCheckLocal(xrefBlockId).Count > 0) throw new Exception(ErrorStatus.LockViolation);
            if (!File.Exists(db.Filename)) throw new Exception(ErrorStatus.FileNotFound);
            FileStream file;
            try { file = new FileStream(db.Filename, FileMode.Open, FileAccess.ReadWrite, FileShare.Read); }
            catch (IOException) { throw new Exception(ErrorStatus.LockViolation); }
            catch (UnauthorizedAccessException) { throw new Exception(ErrorStatus.LockViolation); }
            var fileLock = new XrefFileLock(xrefBlockId, db, file);
            lock (s_locks) s_locks.Add(fileLock);
            return fileLock;
        }

        /// <summary>The references (their blocks) whose locks in this session hold the file of this reference's drawing.</summary>
        public static ObjectIdCollection ConsistencyCheckLocal(ObjectId xrefBlockId)
        {
            var path = Path.GetFullPath(XrefDatabase(xrefBlockId).Filename);
            lock (s_locks)
                return new ObjectIdCollection(s_locks.Where(l => string.Equals(Path.GetFullPath(l.m_database.Filename), path, StringComparison.OrdinalIgnoreCase))
                    .Select(l => l.m_xrefBlockId).ToArray());
        }

        /// <summary>Unlocks the file, then saves the drawing back to it when the drawing was changed.</summary>
        public void Dispose()
        {
            if (m_file == null) return;
            lock (s_locks) s_locks.Remove(this);
            m_file.Dispose();
            m_file = null;
            if (m_database.Dbmod != 0) m_database.SaveAs(m_database.Filename, DwgVersion.Current);
        }
    }

    public enum SubentityType { Null = 0 }

    /// <summary>A part of an entity (a face, an edge): of the kind given, at the index given.</summary>
    public partial struct SubentityId
    {
        public SubentityId(SubentityType type, IntPtr index) { Type = type; Index = index; }
        public SubentityType Type { get; }
        public IntPtr Index { get; }
    }

    public partial struct FullSubentityPath
    {
        /// <summary>The path to the subentity (the stand-in's entities have no parts: the path names the whole entity).</summary>
        public FullSubentityPath(ObjectId[] objectIds, SubentityId subentId) : this(objectIds) { }
    }

    public abstract partial class Entity
    {
        /// <summary>Shows the entity highlighted (the stand-in highlights the whole entity the path starts at).</summary>
        public void Highlight(FullSubentityPath subId, bool highlightAll) => IsHighlighted = true;

        public void Unhighlight(FullSubentityPath subId, bool highlightAll) => IsHighlighted = false;
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Matrix3d
    {
        /// <summary>Turns by the angle (radians, counterclockwise looking down the axis) about the axis through the center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var turn = new Matrix3d(new[]
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1.0
            });
            return Displacement(center.GetAsVector()) * turn * Displacement(-center.GetAsVector());
        }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public sealed partial class RXClass
    {
        /// <summary>The runtime class of the managed type.</summary>
        public static RXClass GetClass(Type type) => Get(type);
    }
}
