// Stand-in for the host's transactions: opening for write snapshots an object, abort restores it.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    public partial class TransactionManager
    {
        readonly List<Transaction> m_active = new List<Transaction>();

        internal TransactionManager(Database database) { Database = database; }

        internal Database Database { get; }
        public Transaction TopTransaction => m_active.LastOrDefault();
        public int NumberOfActiveTransactions => m_active.Count;

        public event EventHandler TransactionStarted;
        public event EventHandler TransactionEnded;
        public event EventHandler TransactionAborted;
        public event EventHandler EndCalledOnOutermostTransaction;

        public Transaction StartTransaction()
        {
            var tr = new Transaction(this, TopTransaction);
            m_active.Add(tr);
            TransactionStarted?.Invoke(this, EventArgs.Empty);
            return tr;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) =>
            (TopTransaction ?? throw new Exception(ErrorStatus.NoActiveTransactions)).GetObject(id, mode, openErased);

        internal void End(Transaction tr, bool committed)
        {
            if (committed && tr.Parent == null)
                EndCalledOnOutermostTransaction?.Invoke(this, EventArgs.Empty);
            m_active.Remove(tr);
            (committed ? TransactionEnded : TransactionAborted)?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class Transaction : DisposableWrapper
    {
        readonly TransactionManager m_manager;
        internal readonly Transaction Parent;
        internal readonly HashSet<DBObject> Opened = new HashSet<DBObject>();
        internal readonly List<DBObject> Appended = new List<DBObject>();
        /// <summary>Each object's fields and erased state before this transaction first wrote it.</summary>
        readonly Dictionary<DBObject, (DwgFiler Fields, bool Erased)> m_undo = new Dictionary<DBObject, (DwgFiler, bool)>();
        bool m_ended;

        internal Transaction(TransactionManager manager, Transaction parent)
        {
            m_manager = manager;
            Parent = parent;
        }

        public TransactionManager TransactionManager => m_manager;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);

        /// <summary>The stand-in locks no objects on locked layers against opening, so forceOpenOnLockedLayer changes nothing.</summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => GetObject(id, mode, openErased);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            var obj = id.Database?.Find(id) ?? throw new Exception(id.IsNull ? ErrorStatus.NullObjectId : ErrorStatus.WasErased);
            if (obj.IsErased && !openErased)
                throw new Exception(ErrorStatus.WasErased);
            Open(obj, mode);
            return obj;
        }

        /// <summary>
        /// With add false this stub does nothing, unlike AutoCAD, where false takes the object back
        /// out of the transaction.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) Opened.Add(obj);
        }

        internal void Open(DBObject obj, OpenMode mode)
        {
            Opened.Add(obj);
            if (mode != OpenMode.ForWrite)
            {
                obj.m_open = Math.Max(obj.m_open, 1);
                return;
            }
            if (!m_undo.ContainsKey(obj) && !Appended.Contains(obj))
            {
                var fields = new DwgFiler(FilerType.UndoFiler);
                obj.DwgOutFields(fields);
                m_undo[obj] = (fields, obj.IsErased);
            }
            obj.m_open = 2;
        }

        public void Commit()
        {
            m_ended = true;
            if (Parent != null)
            {
                Parent.Opened.UnionWith(Opened);
                Parent.Appended.AddRange(Appended);
                foreach (var u in m_undo.Where(u => !Parent.m_undo.ContainsKey(u.Key)))
                    Parent.m_undo[u.Key] = u.Value;
            }
            else
            {
                foreach (var db in Opened.Where(o => o.IsWriteEnabled).Concat(Appended).Select(o => o.Database).Where(d => d != null).Distinct().ToList())
                    db.Dbmod |= 1;
                foreach (var obj in Opened.Where(o => o.IsWriteEnabled && !o.IsNewObject && o.ObjectId.IsValid).ToList())
                    obj.Database.RaiseModified(obj);
                Close();
            }
            m_manager.End(this, true);
        }

        public void Abort()
        {
            m_ended = true;
            foreach (var u in m_undo)
            {
                u.Value.Fields.Rewind();
                u.Key.DwgInFields(u.Value.Fields);
                u.Key.m_erased = u.Value.Erased;
            }
            foreach (var obj in Appended)
                obj.Database.RemoveObject(obj);
            if (Parent != null)
                Parent.Opened.UnionWith(Opened);
            else
                Close();
            m_manager.End(this, false);
        }

        void Close()
        {
            foreach (var obj in Opened.Concat(Appended))
                obj.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (!m_ended) Abort();
        }
    }
}
