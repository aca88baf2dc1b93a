// Stand-in for the host's database services (part 001's needs): purge, annotation scales, external references (resolved, listed
// and bound), open-close transactions, the drawing's modified flags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A named context objects can be shown in (an annotation scale is one).</summary>
    public abstract partial class ObjectContext
    {
        public string Name { get; set; } = "";
    }

    public partial class AnnotationScale : ObjectContext { }

    /// <summary>The contexts of one kind a drawing has.</summary>
    public partial class ObjectContextCollection : IEnumerable<ObjectContext>
    {
        internal readonly List<ObjectContext> Contexts = new List<ObjectContext>();

        internal ObjectContextCollection(string name) { Name = name; }

        public string Name { get; }

        public ObjectContextCollectionEnumerator GetEnumerator() => new ObjectContextCollectionEnumerator(Contexts.ToList());
        IEnumerator<ObjectContext> IEnumerable<ObjectContext>.GetEnumerator() => Contexts.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Contexts.ToList().GetEnumerator();
    }

    public partial class ObjectContextCollectionEnumerator : IEnumerator<ObjectContext>
    {
        readonly List<ObjectContext> m_contexts;
        int m_index = -1;

        internal ObjectContextCollectionEnumerator(List<ObjectContext> contexts) { m_contexts = contexts; }

        public ObjectContext Current => m_contexts[m_index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++m_index < m_contexts.Count;
        public void Reset() => m_index = -1;
        public void Dispose() { }
    }

    /// <summary>A drawing's context collections: its annotation scales (ACDB_ANNOTATIONSCALES), 1:1 in a new drawing.</summary>
    public partial class ObjectContextManager
    {
        internal const string AnnotationScales = "ACDB_ANNOTATIONSCALES";
        readonly ObjectContextCollection m_scales = new ObjectContextCollection(AnnotationScales);

        internal ObjectContextManager() { m_scales.Contexts.Add(new AnnotationScale { Name = "1:1", Scale = 1 }); }

        /// <summary>The collection of that name, or null.</summary>
        public ObjectContextCollection GetContextCollection(string collectionName) =>
            string.Equals(collectionName, AnnotationScales, StringComparison.OrdinalIgnoreCase) ? m_scales : null;
    }

    public enum XrefStatus { NotAnXref = 0, Resolved = 1, Unloaded = 2, Unreferenced = 3, FileNotFound = 4, Unresolved = 5 }

    /// <summary>A drawing in an external-reference graph: the host drawing (node 0) or one of its references.</summary>
    public partial class XrefGraphNode
    {
        internal XrefGraphNode(string name, ObjectId blockTableRecordId, Database database, XrefStatus status)
        {
            Name = name; BlockTableRecordId = blockTableRecordId; Database = database; XrefStatus = status;
        }

        public string Name { get; }
        public ObjectId BlockTableRecordId { get; }
        /// <summary>The drawing, or null for a reference not resolved.</summary>
        public Database Database { get; }
        public XrefStatus XrefStatus { get; }
    }

    public partial class XrefGraph
    {
        readonly List<XrefGraphNode> m_nodes;

        internal XrefGraph(List<XrefGraphNode> nodes) { m_nodes = nodes; }

        public int NumNodes => m_nodes.Count;
        public XrefGraphNode GetXrefNode(int index) => m_nodes[index];
    }

    public partial class BlockTableRecord
    {
        string m_pathName = "";
        bool m_overlay;

        /// <summary>The drawing file an external reference's block stands for ("" for a block of this drawing).</summary>
        public string PathName
        {
            get { AssertReadEnabled(); return m_pathName; }
            set { AssertWriteEnabled(); m_pathName = value ?? ""; }
        }

        public bool IsFromExternalReference { get { AssertReadEnabled(); return m_pathName.Length > 0; } }

        /// <summary>An external reference that the drawings referencing this one don't see.</summary>
        public bool IsFromOverlayReference
        {
            get { AssertReadEnabled(); return m_overlay && m_pathName.Length > 0; }
            set { AssertWriteEnabled(); m_overlay = value; }
        }

        /// <summary>The referenced drawing once resolved (kept in memory while this drawing is); null before.</summary>
        public Database GetXrefDatabase(bool includeUnresolved)
        {
            AssertReadEnabled();
            return Database.m_xrefDatabases.TryGetValue(ObjectId, out var db) ? db : null;
        }

        internal void XrefOut(DwgFiler filer) { filer.WriteString(m_pathName); filer.WriteBoolean(m_overlay); }
        internal void XrefIn(DwgFiler filer) { m_pathName = filer.ReadString(); m_overlay = filer.ReadBoolean(); }
    }

    public sealed partial class Database
    {
        internal readonly Dictionary<ObjectId, Database> m_xrefDatabases = new Dictionary<ObjectId, Database>();
        AnnotationScale m_cannoscale;

        public ObjectContextManager ObjectContextManager { get; } = new ObjectContextManager();

        /// <summary>CANNOSCALE: the annotation scale new annotations get (the drawing's first scale until set).</summary>
        public AnnotationScale Cannoscale
        {
            get => m_cannoscale ?? (AnnotationScale)ObjectContextManager.GetContextCollection(ObjectContextManager.AnnotationScales).Contexts[0];
            set => m_cannoscale = value;
        }

        /// <summary>XCLIPFRAME: whether clipping boundaries of references are shown (0 no, 1 shown and plotted, 2 shown).</summary>
        public int XclipFrame { get; set; } = 2;

        /// <summary>DBMOD: the modified flags (1 once a transaction changed the drawing; cleared when saved).</summary>
        internal short Dbmod { get; set; }

        /// <summary>The external-reference blocks of this drawing, live ones only.</summary>
        IEnumerable<BlockTableRecord> XrefBlocks() =>
            ((BlockTable)Find(BlockTableId)).m_records.Values.Select(Find).OfType<BlockTableRecord>().Where(b => !b.IsErased && b.Read(() => b.IsFromExternalReference));

        /// <summary>This drawing (node 0) and each external reference with its drawing where resolved; a nested
        /// reference is listed once, under its own drawing's block.</summary>
        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts)
        {
            var nodes = new List<XrefGraphNode> { new XrefGraphNode(Path.GetFileNameWithoutExtension(Filename), ObjectId.Null, this, XrefStatus.NotAnXref) };
            var databases = new List<Database> { this };
            for (int i = 0; i < databases.Count; i++)
                foreach (var block in databases[i].XrefBlocks())
                {
                    databases[i].m_xrefDatabases.TryGetValue(block.ObjectId, out var db);
                    if (db != null && databases.Contains(db)) continue;
                    var status = db != null ? XrefStatus.Resolved : File.Exists(block.Read(() => block.PathName)) ? XrefStatus.Unresolved : XrefStatus.FileNotFound;
                    nodes.Add(new XrefGraphNode(block.Read(() => block.Name), block.ObjectId, db, status));
                    if (db != null) databases.Add(db);
                }
            return new XrefGraph(nodes);
        }

        /// <summary>Reads the drawing of each external reference not read yet (of the referenced drawings too); a missing
        /// file stays unresolved. A relative path is taken from this drawing's folder.</summary>
        public void ResolveXrefs(bool useThreadEngine, bool doNewOnly)
        {
            foreach (var block in XrefBlocks().ToList())
            {
                if (m_xrefDatabases.ContainsKey(block.ObjectId)) continue;
                var path = block.Read(() => block.PathName);
                if (!Path.IsPathRooted(path) && Filename.Length > 0) path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Filename)), path);
                if (!File.Exists(path)) continue;
                var db = new Database(false, true);
                db.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, true, null);
                db.ResolveXrefs(useThreadEngine, doNewOnly);
                m_xrefDatabases[block.ObjectId] = db;
                db.XrefBlockId = block.ObjectId;
            }
        }

        /// <summary>Makes resolved external references blocks of this drawing: each gets a copy of its drawing's model
        /// space (and of the blocks placed there) and stops referring to the file.</summary>
        public void BindXrefs(ObjectIdCollection xrefIds, bool insertBind)
        {
            foreach (var id in xrefIds)
            {
                if (!m_xrefDatabases.TryGetValue(id, out var db)) throw new Runtime.Exception(ErrorStatus.InvalidInput);
                var modelSpace = (BlockTableRecord)db.Find(SymbolUtilityServices.GetBlockModelSpaceId(db));
                var entities = new ObjectIdCollection(modelSpace.Read(() => modelSpace.ToArray()));
                db.WblockCloneObjects(entities, id, new IdMapping(), DuplicateRecordCloning.Ignore, false);
                using (var tr = TransactionManager.StartTransaction())
                {
                    ((BlockTableRecord)tr.GetObject(id, OpenMode.ForWrite)).PathName = "";
                    tr.Commit();
                }
                m_xrefDatabases.Remove(id);
            }
        }

        /// <summary>Leaves in the collection only the objects nothing uses: blocks no live reference places (layouts
        /// never) and layers no live entity is on (layer 0 never).</summary>
        public void Purge(ObjectIdCollection ids)
        {
            var live = m_objects.Values.Where(o => !o.IsErased && !o.ObjectId.IsEffectivelyErased).ToList();
            var placed = new HashSet<ObjectId>(live.OfType<BlockReference>().Select(r => r.Read(() => r.BlockTableRecord)));
            var layers = new HashSet<string>(live.OfType<Entity>().Select(e => e.Read(() => e.Layer)), StringComparer.OrdinalIgnoreCase);
            ids.RemoveAll(id =>
            {
                switch (Find(id))
                {
                    case BlockTableRecord block: return block.Read(() => block.IsLayout) || placed.Contains(id);
                    case LayerTableRecord layer: return layer.Read(() => layer.Name == "0" || layers.Contains(layer.Name));
                    default: return true;
                }
            });
        }
    }

    /// <summary>A transaction that opens and closes objects as it goes (the stand-in's transactions work that way already).</summary>
    public partial class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager manager, Transaction parent) : base(manager, parent) { }
    }

    public partial class TransactionManager
    {
        public OpenCloseTransaction StartOpenCloseTransaction()
        {
            var tr = new OpenCloseTransaction(this, TopTransaction);
            m_active.Add(tr);
            TransactionStarted?.Invoke(this, EventArgs.Empty);
            return tr;
        }
    }

    public partial class IdMapping
    {
        public bool Contains(ObjectId key) => m_pairs.Any(p => p.Key == key);
    }

    public partial class HostApplicationServices
    {
        /// <summary>The host's key under HKEY_LOCAL_MACHINE.</summary>
        public string MachineRegistryProductRootKey => @"SOFTWARE\CadHost";
    }
}
