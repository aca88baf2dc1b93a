// Stand-in for the host's extension dictionaries: a dictionary owned by the object it extends (found by its owner, so it is saved and undone like any object).
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class DBObject
    {
        public ObjectId ExtensionDictionary
        {
            get
            {
                AssertReadEnabled();
                if (m_id.IsNull || this is DBDictionary) return ObjectId.Null;
                return Database.Objects.OfType<DBDictionary>().FirstOrDefault(d => d.OwnerId == m_id && !d.IsErased)?.ObjectId ?? ObjectId.Null;
            }
        }

        public void CreateExtensionDictionary()
        {
            AssertWriteEnabled();
            if (ExtensionDictionary.IsNull) Database.AddObject(new DBDictionary(), m_id);
        }
    }
}
