// Stand-in for the host's drawing database: objects in memory under real ids and handles.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using CadHost;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database : DisposableWrapper
    {
        readonly Dictionary<long, DBObject> m_objects = new Dictionary<long, DBObject>();
        long m_nextHandle = 1;

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            UnmanagedObject = NativeObjects.Add(this);
            TransactionManager = new TransactionManager(this);
            // The noDocument argument is ignored here. A default drawing gets only the block
            // table, with model and paper space records, and the named objects dictionary, whereas
            // AutoCAD also builds the layer, linetype, text style and other symbol tables.
            if (!buildDefaultDrawing) return;
            var blockTable = new BlockTable();
            BlockTableId = AddObject(blockTable, ObjectId.Null);
            blockTable.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            blockTable.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            NamedObjectsDictionaryId = AddObject(new DBDictionary(), ObjectId.Null);
            foreach (var o in m_objects.Values) o.Close();
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }
        /// <summary>
        /// This is always model space in this stub, whereas AutoCAD gives the paper space block
        /// when a layout is current.
        /// </summary>
        public ObjectId CurrentSpaceId => ((BlockTable)Find(BlockTableId)).m_records[BlockTableRecord.ModelSpace];

        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;
        public event ObjectErasedEventHandler ObjectErased;

        internal DBObject Find(ObjectId id) => id.Database == this && m_objects.TryGetValue(id.Handle.Value, out var o) ? o : null;

        internal IEnumerable<DBObject> Objects => m_objects.Values;

        /// <summary>Makes the object database-resident under a new handle, owned by ownerId; an open
        /// transaction removes it again when aborted.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId ownerId)
        {
            var id = new ObjectId(this, m_nextHandle++);
            obj.m_id = id;
            obj.OwnerId = ownerId;
            m_objects[id.Handle.Value] = obj;
            TransactionManager.TopTransaction?.Appended.Add(obj);
            ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));
            return id;
        }

        internal void RemoveObject(DBObject obj)
        {
            m_objects.Remove(obj.m_id.Handle.Value);
            obj.m_erased = true;
        }

        internal void RaiseModified(DBObject obj) => ObjectModified?.Invoke(this, new ObjectEventArgs(obj));

        internal void RaiseErased(DBObject obj, bool erased) => ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj, erased));
    }

    public partial struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public bool Equals(Handle h) => Value == h.Value;
        public override bool Equals(object o) => o is Handle h && Equals(h);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString("X");
    }

    public partial struct ObjectId : IEquatable<ObjectId>
    {
        readonly long m_handle;

        internal ObjectId(Database database, long handle) { Database = database; m_handle = handle; }

        public static ObjectId Null => default(ObjectId);
        public Database Database { get; }
        public Handle Handle => new Handle(m_handle);
        public bool IsNull => Database == null;
        public bool IsValid => Database?.Find(this) != null;
        /// <summary>True once erased, or when the object is gone (its append was undone).</summary>
        public bool IsErased => !IsNull && (Database.Find(this)?.IsErased ?? true);
        public bool IsEffectivelyErased => !IsNull && (IsErased || Database.Find(this).OwnerId.IsEffectivelyErased);
        public RXClass ObjectClass => IsValid ? RXClass.Get(Database.Find(this).GetType()) : null;

        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);

        public DBObject GetObject(OpenMode mode, bool openErased) =>
            (Database ?? throw new Exception(ErrorStatus.NullObjectId)).TransactionManager.GetObject(this, mode, openErased);

        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public bool Equals(ObjectId id) => Database == id.Database && m_handle == id.m_handle;
        public override bool Equals(object o) => o is ObjectId id && Equals(id);
        public override int GetHashCode() => m_handle.GetHashCode();
        public override string ToString() => "(" + m_handle + ")";
    }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }

    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        public ObjectErasedEventArgs(DBObject obj, bool erased) : base(obj) { Erased = erased; }
        public bool Erased { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);
}
