// Stand-in for the host's symbol tables, block table records and dictionaries (containers of object ids).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Ids by name, written to and read from a filer (so a transaction's abort restores them).</summary>
    public abstract partial class NamedIds : DBObject
    {
        internal readonly Dictionary<string, ObjectId> m_records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt32(m_records.Count);
            foreach (var r in m_records) { filer.WriteString(r.Key); filer.WriteHardOwnershipId(r.Value); }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_records.Clear();
            for (int i = filer.ReadInt32(); i > 0; i--) m_records[filer.ReadString()] = filer.ReadHardOwnershipId();
        }

        internal ObjectId Lookup(string name)
        {
            AssertReadEnabled();
            return m_records.TryGetValue(name, out var id) ? id : throw new Exception(ErrorStatus.KeyNotFound);
        }

        internal ObjectId Store(string name, DBObject obj)
        {
            AssertWriteEnabled();
            return m_records[name] = obj.ObjectId.IsNull ? Database.AddObject(obj, ObjectId) : obj.ObjectId;
        }
    }

    public abstract partial class SymbolTable : NamedIds, IEnumerable<ObjectId>
    {
        public bool Has(string name) { AssertReadEnabled(); return m_records.ContainsKey(name); }

        public ObjectId this[string name] => Lookup(name);

        public ObjectId Add(SymbolTableRecord record)
        {
            if (Has(record.Name)) throw new Exception(ErrorStatus.DuplicateKey);
            return Store(record.Name, record);
        }

        public IEnumerator<ObjectId> GetEnumerator() { AssertReadEnabled(); return m_records.Values.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class BlockTable : SymbolTable { }

    public abstract partial class SymbolTableRecord : DBObject
    {
        string m_name = "";

        public string Name
        {
            get { AssertReadEnabled(); return m_name; }
            set { AssertWriteEnabled(); m_name = value; }
        }

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); filer.WriteString(m_name); }

        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_name = filer.ReadString(); }
    }

    public partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        internal readonly List<ObjectId> m_entities = new List<ObjectId>();

        public static string ModelSpace => "*Model_Space";
        public static string PaperSpace => "*Paper_Space";

        public ObjectId AppendEntity(Entity entity)
        {
            AssertWriteEnabled();
            var id = Database.AddObject(entity, ObjectId);
            m_entities.Add(id);
            return id;
        }

        /// <summary>The entities not erased, in the order appended.</summary>
        public IEnumerator<ObjectId> GetEnumerator() { AssertReadEnabled(); return m_entities.Where(id => !id.IsErased).ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteInt32(m_entities.Count);
            m_entities.ForEach(filer.WriteHardOwnershipId);
            filer.WritePoint3d(Origin);
            XrefOut(filer);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_entities.Clear();
            for (int i = filer.ReadInt32(); i > 0; i--) m_entities.Add(filer.ReadHardOwnershipId());
            Origin = filer.ReadPoint3d();
            XrefIn(filer);
        }
    }

    public partial class DBDictionary : NamedIds, IEnumerable<DBDictionaryEntry>
    {
        public int Count { get { AssertReadEnabled(); return m_records.Count; } }

        public bool Contains(string key) { AssertReadEnabled(); return m_records.ContainsKey(key); }

        public ObjectId GetAt(string key) => Lookup(key);

        /// <summary>
        /// When the key is already there, this stub only points it at the new object and leaves the
        /// old one as it was, while the host erases the object it replaces.
        /// </summary>
        public ObjectId SetAt(string key, DBObject value) => Store(key, value);

        public ObjectId Remove(string key)
        {
            var id = Lookup(key);
            AssertWriteEnabled();
            m_records.Remove(key);
            return id;
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator() =>
            m_records.Select(r => new DBDictionaryEntry(r.Key, r.Value)).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }
}
