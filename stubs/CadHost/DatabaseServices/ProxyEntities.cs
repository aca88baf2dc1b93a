// Stand-in for the host's proxy entities (part 001's needs): an entity of a class that no loaded module defines. The
// stand-in reads only the classes it defines, so it makes none itself.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An entity of a class no loaded module defines, shown as the graphics it was saved with.</summary>
    public class ProxyEntity : Entity
    {
        readonly DBObjectCollection m_graphics = new DBObjectCollection();

        /// <summary>The entities the proxy was shown as, copied into the set.</summary>
        public void Explode(DBObjectCollection entitySet)
        {
            AssertReadEnabled();
            foreach (Entity entity in m_graphics) entitySet.Add((Entity)entity.Clone());
        }
    }
}
