// Stand-in for the host's database objects: open state, erase, filing, and the plain entities.
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using CadHost;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract partial class Drawable : RXObject
    {
        protected Drawable() { }
        protected Drawable(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class DBObject : Drawable
    {
        /// <summary>0 closed, 1 open for read, 2 open for write; a new object is open for write until its
        /// transaction ends.</summary>
        internal int m_open = 2;
        internal bool m_erased;
        internal ObjectId m_id;
        bool m_new = true;

        /// <summary>A host-made object: its native handle stands for itself.</summary>
        protected DBObject() : base(IntPtr.Zero, true) { UnmanagedObject = NativeObjects.Add(this); }

        /// <summary>A wrapper of a record kept in NativeObjects.</summary>
        protected DBObject(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }

        public ObjectId ObjectId => m_id;
        public ObjectId Id => m_id;
        public Database Database => m_id.Database;
        public ObjectId OwnerId { get; internal set; }
        public bool IsReadEnabled => m_open >= 1;
        public bool IsWriteEnabled => m_open == 2;
        public bool IsNewObject => m_new;
        public bool IsErased => m_erased;

        public void AssertReadEnabled() { if (!IsReadEnabled) throw new Exception(ErrorStatus.NotOpenForRead); }

        public void AssertWriteEnabled() { if (!IsWriteEnabled) throw new Exception(ErrorStatus.NotOpenForWrite); }

        public void Erase() => Erase(true);

        public void Erase(bool erasing)
        {
            AssertWriteEnabled();
            if (m_erased == erasing) return;
            m_erased = erasing;
            Database?.RaiseErased(this, erasing);
        }

        public void UpgradeOpen()
        {
            AssertReadEnabled();
            var tr = Database?.TransactionManager.TopTransaction;
            if (tr != null) tr.Open(this, OpenMode.ForWrite); else m_open = 2;
        }

        public void DowngradeOpen()
        {
            AssertWriteEnabled();
            m_open = 1;
        }

        /// <summary>Reads the object as if opened for read and closed again.</summary>
        internal T Read<T>(Func<T> read)
        {
            var was = m_open;
            m_open = Math.Max(was, 1);
            try { return read(); } finally { m_open = was; }
        }

        internal void Close()
        {
            m_open = 0;
            m_new = false;
        }

        /// <summary>Hands on to the record behind the wrapper; host types add their own fields.</summary>
        public virtual void DwgOutFields(DwgFiler filer) => (NativeObjects.Get(UnmanagedObject) as INativeObject)?.DwgOutFields(filer);

        public virtual void DwgInFields(DwgFiler filer) => (NativeObjects.Get(UnmanagedObject) as INativeObject)?.DwgInFields(filer);

        /// <summary>A database-resident object stays, and so does its wrapper (ids hand out this one).</summary>
        protected override void Dispose(bool disposing)
        {
            if (m_id.IsNull) base.Dispose(disposing); else IsDisposed = false;
        }
    }

    public abstract partial class Entity : DBObject
    {
        protected Entity() { }
        protected Entity(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }

        /// <summary>The extents, or null for an entity without any.</summary>
        public virtual Extents3d? Bounds => null;
        public Extents3d GeometricExtents => Bounds ?? throw new Exception(ErrorStatus.InvalidExtents);
    }

    public partial class DBPoint : Entity
    {
        Point3d m_position;

        public DBPoint() { }
        public DBPoint(Point3d position) { m_position = position; }

        public Point3d Position
        {
            get { AssertReadEnabled(); return m_position; }
            set { AssertWriteEnabled(); m_position = value; }
        }

        public override Extents3d? Bounds => new Extents3d(Position, Position);

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(m_position);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_position = filer.ReadPoint3d();
        }
    }

    /// <summary>A path to an object (or part of one) through the blocks holding it.</summary>
    public partial struct FullSubentityPath
    {
        readonly ObjectId[] m_ids;

        internal FullSubentityPath(ObjectId[] objectIds) { m_ids = objectIds; }

        public ObjectId[] GetObjectIds() => (ObjectId[])m_ids.Clone();
    }

    public partial struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract partial class ViewportDraw : RXObject
    {
        protected ViewportDraw(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class PointCloudEx : Entity { }
}
