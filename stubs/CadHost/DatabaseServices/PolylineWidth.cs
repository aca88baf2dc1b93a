// Stand-in for the host's geometry and polylines (part 001's asset chains): a point from its coordinates, a polyline's
// constant width.
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point3d
    {
        /// <summary>The point of the coordinates x, y, z.</summary>
        public Point3d(double[] xyz) : this(xyz[0], xyz[1], xyz[2]) { }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Polyline
    {
        /// <summary>The width every segment starts and ends with; setting it gives each segment that width.</summary>
        public double ConstantWidth
        {
            get { AssertReadEnabled(); return m_vertices.Count == 0 ? 0 : m_vertices[0].StartWidth; }
            set { AssertWriteEnabled(); m_vertices = m_vertices.Select(v => (v.Point, v.Bulge, value, value)).ToList(); }
        }
    }
}
