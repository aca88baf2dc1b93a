using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Factory.Core.AssetChaining
{
    /// <summary>The plane an asset chain is drawn in (the XY plane) and the clean-up of its polyline.</summary>
    public static class AssetChainGeometryExtensions
    {
        /// <summary>The point projected onto the XY plane.</summary>
        public static Point2d Convert2dInXYPlane(this Point3d point) => new Point2d(point.X, point.Y);

        /// <summary>Drops each vertex lying on the one before it; the segment that started there keeps its bulge.</summary>
        public static void RemoveCoincidentVertexes(this Polyline polyline)
        {
            for (int i = polyline.NumberOfVertices - 1; i > 0; i--)
            {
                if (polyline.GetPoint2dAt(i) != polyline.GetPoint2dAt(i - 1)) continue;
                polyline.SetBulgeAt(i - 1, polyline.GetBulgeAt(i));
                polyline.RemoveVertexAt(i);
            }
        }
    }
}
