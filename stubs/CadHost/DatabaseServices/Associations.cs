// Stand-in for the host's associative framework (part 001's stations follow their base points): a drawing's network of
// actions, each action's body and its dependencies on objects; a committed change of an object that a read dependency is
// on evaluates the action once the outermost transaction ends.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Runtime
{
    public partial class RXObject
    {
        /// <summary>The protocol extension of the class that this object's class is registered with (a native object's
        /// handle for RXObject.Create): the stand-in's classes have none registered, so it is none (zero).</summary>
        public IntPtr QueryX(RXClass protocolClass) => IntPtr.Zero;
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AssocStatus { IsUpToDateAssocStatus = 0, ChangedDirectlyAssocStatus = 1 }

    public enum AssocDraggingState { FirstSampleAssocDraggingState = 1, IntermediateSampleAssocDraggingState = 2, LastSampleAssocDraggingState = 3 }

    /// <summary>Whether an object's class lets dependencies be put on its objects (a protocol extension).</summary>
    public abstract partial class AssocDependencyPE : RXObject
    {
        public abstract bool AllowsDependencies(DBObject pObject, bool isWriteDependency);
    }

    /// <summary>The framework needs no start in the stand-in: a drawing's changes are watched from when its network is
    /// first asked for.</summary>
    public static partial class AssocManager
    {
        public static void Initialize() { }
    }

    /// <summary>An object given by its id (the stand-in follows no path through references: the id's own object).</summary>
    public partial class CompoundObjectId
    {
        internal ObjectId LeafId { get; private set; }

        public void Set(ObjectId objectId, Database hostDatabase) => LeafId = objectId;
    }

    /// <summary>A drawing's actions, kept in the named objects dictionary under its key.</summary>
    public partial class AssocNetwork : DBObject
    {
        internal readonly List<ObjectId> m_actions = new List<ObjectId>();

        /// <summary>The network under the key, made when missing and asked for (else null); from then on the drawing's
        /// committed changes evaluate the actions that depend on the changed objects.</summary>
        public static ObjectId GetInstanceFromDatabase(Database database, bool createIfDoesNotExist, string dictionaryKey)
        {
            var id = ObjectId.Null;
            using (var tr = database.TransactionManager.StartTransaction())
            {
                var dictionary = (DBDictionary)tr.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                if (dictionary.Contains(dictionaryKey))
                    id = dictionary.GetAt(dictionaryKey);
                else if (createIfDoesNotExist)
                {
                    dictionary.UpgradeOpen();
                    var network = new AssocNetwork();
                    id = dictionary.SetAt(dictionaryKey, network);
                    tr.AddNewlyCreatedDBObject(network, true);
                }
                tr.Commit();
            }
            if (!id.IsNull) database.WatchAssociations();
            return id;
        }

        public ObjectIdCollection GetActions { get { AssertReadEnabled(); return new ObjectIdCollection(m_actions.ToArray()); } }

        public void AddAction(ObjectId actionId, bool alsoSetAsDatabaseOwner)
        {
            AssertWriteEnabled();
            if (!m_actions.Contains(actionId)) m_actions.Add(actionId);
            if (alsoSetAsDatabaseOwner) Database.Find(actionId).OwnerId = ObjectId;
        }

        /// <summary>Takes the action out; erased, it goes with its body and the body's dependencies (opened in the top
        /// transaction).</summary>
        public void RemoveAction(ObjectId actionId, bool alsoEraseIt)
        {
            AssertWriteEnabled();
            m_actions.Remove(actionId);
            if (!alsoEraseIt) return;
            var action = (AssocAction)actionId.GetObject(OpenMode.ForWrite);
            if (!action.m_body.IsNull && !action.m_body.IsErased)
            {
                var body = (AssocActionBody)action.m_body.GetObject(OpenMode.ForWrite);
                foreach (var dependency in body.m_dependencies.Where(id => !id.IsErased).Select(id => (AssocDependency)id.GetObject(OpenMode.ForWrite)))
                {
                    if (!dependency.m_body.IsNull && !dependency.m_body.IsErased) dependency.m_body.GetObject(OpenMode.ForWrite).Erase();
                    dependency.Erase();
                }
                body.Erase();
            }
            action.Erase();
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt32(m_actions.Count);
            m_actions.ForEach(filer.WriteSoftPointerId);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_actions.Clear();
            for (int i = filer.ReadInt32(); i > 0; i--) m_actions.Add(filer.ReadSoftPointerId());
        }
    }

    /// <summary>An action of a network: its body does the work.</summary>
    public partial class AssocAction : DBObject
    {
        internal ObjectId m_body;

        /// <summary>The body, owned by the action.</summary>
        public ObjectId ActionBody
        {
            get { AssertReadEnabled(); return m_body; }
            set
            {
                AssertWriteEnabled();
                m_body = value;
                var body = value.Database?.Find(value);
                if (body != null) body.OwnerId = ObjectId;
            }
        }

        /// <summary>When a read dependency of the body is on a changed object: each such dependency is changed directly
        /// (its body may say otherwise); when one stays changed, the action is too and its body evaluates. The stand-in
        /// drags no database objects, so a committed change is a drag put down at once: its last sample.</summary>
        internal void Evaluate(Transaction tr, ICollection<ObjectId> changed)
        {
            if (m_body.IsNull || m_body.IsErased) return;
            var body = (AssocActionBody)Database.Find(m_body);
            var ids = body.m_dependencies.Where(id => Database.Find(id) is AssocDependency d && !d.IsErased && d.m_isRead && changed.Contains(d.m_object)).ToList();
            if (ids.Count == 0) return;
            var dependencies = ids.Select(id => (AssocDependency)tr.GetObject(id, OpenMode.ForWrite)).ToList();
            dependencies.ForEach(d => d.Evaluate(tr));
            if (dependencies.All(d => d.m_status == AssocStatus.IsUpToDateAssocStatus)) return;
            tr.GetObject(m_body, OpenMode.ForWrite);
            body.m_status = AssocStatus.ChangedDirectlyAssocStatus;
            body.m_callback = new AssocEvaluationCallback(AssocDraggingState.LastSampleAssocDraggingState);
            try { body.EvaluateOverride(); }
            finally { body.m_callback = null; }
            dependencies.ForEach(d => d.m_status = AssocStatus.IsUpToDateAssocStatus);
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteHardOwnershipId(m_body);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_body = filer.ReadHardOwnershipId();
        }
    }

    /// <summary>What an action body's evaluation is part of.</summary>
    public partial class AssocEvaluationCallback
    {
        readonly AssocDraggingState m_draggingState;

        internal AssocEvaluationCallback(AssocDraggingState draggingState) { m_draggingState = draggingState; }

        public AssocDraggingState DraggingState() => m_draggingState;
    }

    /// <summary>The work of an action, written by the application: evaluated when an object it depends on changes.</summary>
    public abstract partial class AssocActionBody : DBObject
    {
        internal readonly List<ObjectId> m_dependencies = new List<ObjectId>();
        internal AssocStatus m_status;
        internal AssocEvaluationCallback m_callback;

        public abstract void EvaluateOverride();

        /// <summary>The action's status: set changed directly before the body evaluates; the body may set it.</summary>
        public AssocStatus Status
        {
            get { AssertReadEnabled(); return m_status; }
            set { AssertWriteEnabled(); m_status = value; }
        }

        /// <summary>Sets the status (the stand-in's network needs no notice, and the action owns no other actions).</summary>
        public void SetStatus(AssocStatus newStatus, bool notifyOwningNetwork, bool setInOwnedActions) => Status = newStatus;

        /// <summary>The evaluation running (null when the body is not being evaluated).</summary>
        public AssocEvaluationCallback currentEvaluationCallback() => m_callback;

        /// <summary>Adds the dependency to the action; owned by it (the body's owner) when asked.</summary>
        public void AddDependency(ObjectId dependencyId, bool setThisActionAsOwningAction)
        {
            AssertWriteEnabled();
            if (!m_dependencies.Contains(dependencyId)) m_dependencies.Add(dependencyId);
            if (setThisActionAsOwningAction) Database.Find(dependencyId).OwnerId = OwnerId;
        }

        /// <summary>The dependencies that read, write, or either, as asked.</summary>
        public ObjectIdCollection GetDependencies(bool readDependenciesWanted, bool writeDependenciesWanted)
        {
            AssertReadEnabled();
            return new ObjectIdCollection(m_dependencies.Where(id => Database.Find(id) is AssocDependency d
                && (readDependenciesWanted && d.m_isRead || writeDependenciesWanted && d.m_isWrite)).ToArray());
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt16((short)m_status);
            filer.WriteInt32(m_dependencies.Count);
            m_dependencies.ForEach(filer.WriteHardOwnershipId);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_status = (AssocStatus)filer.ReadInt16();
            m_dependencies.Clear();
            for (int i = filer.ReadInt32(); i > 0; i--) m_dependencies.Add(filer.ReadHardOwnershipId());
        }
    }

    /// <summary>An action's dependency on an object: read (a change of the object evaluates the action), write, or both.</summary>
    public partial class AssocDependency : DBObject
    {
        internal ObjectId m_object;
        internal ObjectId m_body;
        internal bool m_isRead = true;
        internal bool m_isWrite = true;
        internal AssocStatus m_status;

        public void AttachToObject(CompoundObjectId compoundId)
        {
            AssertWriteEnabled();
            m_object = compoundId.LeafId;
        }

        public ObjectId DependentOnObject { get { AssertReadEnabled(); return m_object; } }

        public bool IsReadDependency
        {
            get { AssertReadEnabled(); return m_isRead; }
            set { AssertWriteEnabled(); m_isRead = value; }
        }

        public bool IsWriteDependency
        {
            get { AssertReadEnabled(); return m_isWrite; }
            set { AssertWriteEnabled(); m_isWrite = value; }
        }

        /// <summary>The body, owned by the dependency.</summary>
        public ObjectId DependencyBody
        {
            get { AssertReadEnabled(); return m_body; }
            set
            {
                AssertWriteEnabled();
                m_body = value;
                var body = value.Database?.Find(value);
                if (body != null) body.OwnerId = ObjectId;
            }
        }

        /// <summary>The object changed: the dependency is changed directly, then its body evaluates.</summary>
        internal void Evaluate(Transaction tr)
        {
            m_status = AssocStatus.ChangedDirectlyAssocStatus;
            if (!m_body.IsNull && !m_body.IsErased)
                ((AssocDependencyBody)tr.GetObject(m_body, OpenMode.ForWrite)).EvaluateOverride();
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteSoftPointerId(m_object);
            filer.WriteHardOwnershipId(m_body);
            filer.WriteBoolean(m_isRead);
            filer.WriteBoolean(m_isWrite);
            filer.WriteInt16((short)m_status);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_object = filer.ReadSoftPointerId();
            m_body = filer.ReadHardOwnershipId();
            m_isRead = filer.ReadBoolean();
            m_isWrite = filer.ReadBoolean();
            m_status = (AssocStatus)filer.ReadInt16();
        }
    }

    /// <summary>The work of a dependency, written by the application: evaluated when the object changes, it says
    /// whether the change reaches the action.</summary>
    public abstract partial class AssocDependencyBody : DBObject
    {
        public abstract void EvaluateOverride();

        /// <summary>Sets the status of the dependency that owns the body (the action reads it when evaluated).</summary>
        public void SetStatus(AssocStatus newStatus, bool notifyOwningAction) => ((AssocDependency)Database.Find(OwnerId)).m_status = newStatus;
    }

    /// <summary>Opens objects for an action body's evaluation, in a transaction of the body's drawing that ends when
    /// disposed (what was changed through it stays).</summary>
    public sealed partial class AssocObjectTransaction : DisposableWrapper
    {
        readonly Transaction m_transaction;

        public AssocObjectTransaction(AssocActionBody actionBody) { m_transaction = actionBody.Database.TransactionManager.StartTransaction(); }

        /// <summary>The stand-in locks no objects on locked layers against opening, so openOnLockedLayer changes nothing.</summary>
        public DBObject GetDBObject(ObjectId objectId, OpenMode openMode, bool openErased, bool openOnLockedLayer) =>
            m_transaction.GetObject(objectId, openMode, openErased);

        protected override void Dispose(bool disposing) => m_transaction.Commit();
    }

    public sealed partial class Database
    {
        /// <summary>Objects changed in committed transactions since the associations were last evaluated; null until a
        /// network of this drawing is asked for.</summary>
        List<ObjectId> m_assocChanged;
        bool m_assocEvaluating;

        /// <summary>From now on, each outermost transaction's end evaluates the actions of the drawing's networks that
        /// depend on the objects it changed.</summary>
        internal void WatchAssociations()
        {
            if (m_assocChanged != null) return;
            m_assocChanged = new List<ObjectId>();
            ObjectModified += (sender, e) => { if (!m_assocChanged.Contains(e.DBObject.ObjectId)) m_assocChanged.Add(e.DBObject.ObjectId); };
            TransactionManager.TransactionEnded += (sender, e) => { if (TransactionManager.NumberOfActiveTransactions == 0) EvaluateAssociations(); };
        }

        /// <summary>Evaluates in a transaction of its own; what the evaluation changes is evaluated at the next end.</summary>
        void EvaluateAssociations()
        {
            if (m_assocEvaluating || m_assocChanged.Count == 0) return;
            var changed = new HashSet<ObjectId>(m_assocChanged);
            m_assocChanged.Clear();
            m_assocEvaluating = true;
            try
            {
                using (var tr = TransactionManager.StartTransaction())
                {
                    foreach (var network in Objects.OfType<AssocNetwork>().Where(n => !n.IsErased).ToList())
                        foreach (var actionId in network.m_actions.ToList())
                            if (Find(actionId) is AssocAction action && !action.IsErased) action.Evaluate(tr, changed);
                    tr.Commit();
                }
            }
            finally { m_assocEvaluating = false; }
        }
    }
}
