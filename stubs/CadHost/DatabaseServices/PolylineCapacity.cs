// Stand-in for the host's lightweight polyline made with room for its vertices (part 001's data import needs).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Polyline
    {
        public Polyline()
        {
        }

        /// <summary>A polyline with room for that many vertices; it has none until they are added.</summary>
        public Polyline(int vertices)
        {
            m_vertices.Capacity = vertices;
        }
    }
}
