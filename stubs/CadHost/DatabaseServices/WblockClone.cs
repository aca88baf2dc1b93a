// Stand-in for the host's copying between drawings: block definitions with their entities, or entities into a block, with the blocks their references place and their extension dictionaries' records.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DuplicateRecordCloning { NotApplicable = 0, Ignore = 1, Replace = 2, Xref = 3, MangleName = 4, Mangle = 5 }

    public sealed partial class Database
    {
        /// <summary>Copies objects of this drawing into another: block definitions into its block table (id), or entities
        /// into one of its blocks (id), with the blocks the entities' references place. A block whose name the table has
        /// maps to the block there, unless Replace is asked: then its entities and extension records give way to the copies.
        /// The mapping pairs each source with its copy; references among the copied objects are turned to the copies.</summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            var copies = new List<DBObject>();
            using (var source = TransactionManager.StartTransaction())
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                var owner = tr.GetObject(id, OpenMode.ForWrite);
                foreach (var sourceId in identifiers)
                {
                    if (owner is BlockTable table) CloneBlock(source, tr, sourceId, table, mapping, cloning, copies);
                    else CloneEntity(source, tr, sourceId, (BlockTableRecord)owner, mapping, cloning, copies);
                }
                var map = mapping.ToDictionary(p => p.Key, p => p.Value);
                foreach (var copy in copies)
                {
                    var filer = new DwgFiler(FilerType.WblockCloneFiler);
                    copy.DwgOutFields(filer);
                    for (int i = 0; i < filer.Items.Count; i++)
                        if (filer.Items[i] is ObjectId old && map.TryGetValue(old, out var now)) filer.Items[i] = now;
                    copy.DwgInFields(filer);
                }
                tr.Commit();
            }
        }

        static ObjectId CloneBlock(Transaction source, Transaction tr, ObjectId sourceId, BlockTable table, IdMapping mapping, DuplicateRecordCloning cloning, List<DBObject> copies)
        {
            if (mapping.Contains(sourceId)) return mapping[sourceId].Value;
            var block = (BlockTableRecord)source.GetObject(sourceId, OpenMode.ForRead);
            var existing = table.Has(block.Name) ? table[block.Name] : ObjectId.Null;
            BlockTableRecord copy;
            if (!existing.IsNull && !existing.IsErased)
            {
                mapping.Add(new IdPair(sourceId, existing, cloning == DuplicateRecordCloning.Replace, true, true));
                if (cloning != DuplicateRecordCloning.Replace || block.IsLayout) return existing;
                copy = (BlockTableRecord)tr.GetObject(existing, OpenMode.ForWrite);
                foreach (var entityId in copy.ToList()) tr.GetObject(entityId, OpenMode.ForWrite).Erase();
                CopyExtensionRecords(source, tr, block, copy);
            }
            else
            {
                copy = (BlockTableRecord)block.Clone();
                copy.m_entities.Clear();
                mapping.Add(new IdPair(sourceId, table.Store(block.Name, copy), true, true, true));
                tr.AddNewlyCreatedDBObject(copy, true);
                copies.Add(copy);
                CopyExtensionRecords(source, tr, block, copy);
            }
            foreach (var entityId in block)
                CloneEntity(source, tr, entityId, copy, mapping, cloning, copies);
            return copy.ObjectId;
        }

        /// <summary>A copy of the entity appended to the block; a reference brings the block it places and its attributes.</summary>
        static void CloneEntity(Transaction source, Transaction tr, ObjectId entityId, BlockTableRecord owner, IdMapping mapping, DuplicateRecordCloning cloning, List<DBObject> copies)
        {
            var entity = (Entity)source.GetObject(entityId, OpenMode.ForRead);
            var reference = entity as BlockReference;
            if (reference != null)
                CloneBlock(source, tr, reference.BlockTableRecord, (BlockTable)tr.GetObject(owner.Database.BlockTableId, OpenMode.ForWrite), mapping, cloning, copies);
            var entityCopy = (Entity)entity.Clone();
            mapping.Add(new IdPair(entityId, owner.AppendEntity(entityCopy), true, true, true));
            tr.AddNewlyCreatedDBObject(entityCopy, true);
            copies.Add(entityCopy);
            CopyExtensionRecords(source, tr, entity, entityCopy);
            if (reference == null) return;
            foreach (var attributeId in reference.AttributeCollection)
            {
                var attributeCopy = (AttributeReference)source.GetObject(attributeId, OpenMode.ForRead).Clone();
                mapping.Add(new IdPair(attributeId, ((BlockReference)entityCopy).AttributeCollection.AppendAttribute(attributeCopy), true, true, true));
                tr.AddNewlyCreatedDBObject(attributeCopy, true);
                copies.Add(attributeCopy);
            }
        }

        static void CopyExtensionRecords(Transaction source, Transaction tr, DBObject from, DBObject to)
        {
            if (from.ExtensionDictionary.IsNull) return;
            to.CreateExtensionDictionary();
            var dictionary = (DBDictionary)tr.GetObject(to.ExtensionDictionary, OpenMode.ForWrite);
            foreach (var entry in ((DBDictionary)source.GetObject(from.ExtensionDictionary, OpenMode.ForRead)).m_records.ToList())
            {
                if (!(source.GetObject(entry.Value, OpenMode.ForRead) is Xrecord record)) continue;
                var copy = (Xrecord)record.Clone();
                dictionary.SetAt(entry.Key, copy);
                tr.AddNewlyCreatedDBObject(copy, true);
            }
        }
    }
}
