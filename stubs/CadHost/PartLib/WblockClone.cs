// Stand-in for the host's copying of block definitions between drawings (the product libraries' needs): a block with its entities and their extension dictionaries' records.
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DuplicateRecordCloning { NotApplicable = 0, Ignore = 1, Replace = 2, Xref = 3, MangleName = 4, Mangle = 5 }

    public sealed partial class Database
    {
        /// <summary>Copies block definitions of this drawing into the block table (id) of another; a name the table already
        /// has maps to the block there (as Ignore does). The mapping pairs each source with its copy.</summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            using (var source = TransactionManager.StartTransaction())
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                var table = (BlockTable)tr.GetObject(id, OpenMode.ForWrite);
                foreach (var sourceId in identifiers)
                {
                    var block = (BlockTableRecord)source.GetObject(sourceId, OpenMode.ForRead);
                    if (table.Has(block.Name)) { mapping.Add(new IdPair(sourceId, table[block.Name], false, true, true)); continue; }
                    var copy = (BlockTableRecord)block.Clone();
                    copy.m_entities.Clear();
                    mapping.Add(new IdPair(sourceId, table.Add(copy), true, true, true));
                    tr.AddNewlyCreatedDBObject(copy, true);
                    CopyExtensionRecords(source, tr, block, copy);
                    foreach (var entityId in block)
                    {
                        var entity = (Entity)source.GetObject(entityId, OpenMode.ForRead);
                        var entityCopy = (Entity)entity.Clone();
                        copy.AppendEntity(entityCopy);
                        tr.AddNewlyCreatedDBObject(entityCopy, true);
                        CopyExtensionRecords(source, tr, entity, entityCopy);
                    }
                }
                tr.Commit();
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
