// Stand-in for the host's block base points (the product libraries' needs): the point of a block definition placed at a reference's position.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockTableRecord
    {
        /// <summary>The block's base point.</summary>
        public Point3d Origin { get; set; } = Point3d.Origin;
    }
}
