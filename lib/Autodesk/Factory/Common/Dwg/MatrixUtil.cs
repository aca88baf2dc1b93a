using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AssetLibrary.Objects.Public;

namespace Autodesk.Factory.Common.Dwg
{
    /// <summary>Transforms of the drawing as component locations (an origin and three axes) and back.</summary>
    public static partial class MatrixUtil
    {
        public static ComponentLocation ConvertFromMatrix3dToComponentLocation(Matrix3d matrix)
        {
            CoordinateSystem3d frame = matrix.CoordinateSystem3d;
            return new ComponentLocation
            {
                Origin = new[] { frame.Origin.X, frame.Origin.Y, frame.Origin.Z },
                XAxis = frame.Xaxis.ToArray(),
                YAxis = frame.Yaxis.ToArray(),
                ZAxis = frame.Zaxis.ToArray(),
            };
        }

        /// <summary>The transform taking the drawing's origin and axes onto the location's.</summary>
        public static Matrix3d ConvertFromComponentLocationToMatrix3d(ComponentLocation location) =>
            Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                new Point3d(location.Origin[0], location.Origin[1], location.Origin[2]), Vector(location.XAxis), Vector(location.YAxis), Vector(location.ZAxis));

        static Vector3d Vector(double[] values) => new Vector3d(values[0], values[1], values[2]);
    }
}
