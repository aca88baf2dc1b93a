// Stand-in for the host's handle lookup: the id of a drawing's object from its handle.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier) =>
            m_objects.ContainsKey(objHandle.Value) ? new ObjectId(this, objHandle.Value) : throw new Exception(ErrorStatus.KeyNotFound);
    }
}
