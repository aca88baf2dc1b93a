/*
 * Extension methods that convert between the WPF-side ObservablePoint and AutoCAD's Point3d and
 * Vector3d. Each one copies X, Y and Z unchanged. The conversions from ObservablePoint throw on
 * null, while the Point3d conversions take a struct and need no check.
 */
using Autodesk.Factory.Utils.Wpf;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    using AutoCAD = Autodesk.AutoCAD.Geometry;

    public static class PointExtensions
    {
        public static AutoCAD.Point3d ToPoint3d(this ObservablePoint point)
        {
            if (point == null)
            {
                throw new global::System.ArgumentNullException("point");
            }
            return new AutoCAD.Point3d(point.X, point.Y, point.Z);
        }

        public static AutoCAD.Vector3d ToVector3d(this ObservablePoint point)
        {
            if (point == null)
            {
                throw new global::System.ArgumentNullException("point");
            }
            return new AutoCAD.Vector3d(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// The result is the vector from the origin to the point. For example, (1, 2, 3) becomes
        /// the vector (1, 2, 3).
        /// </summary>
        public static AutoCAD.Vector3d ToVector3d(this  AutoCAD.Point3d point)
        {
            return new AutoCAD.Vector3d(point.X, point.Y, point.Z);
        }

        public static ObservablePoint ToObservablePoint(this AutoCAD.Point3d point)
        {
            return new ObservablePoint(point.X, point.Y, point.Z);
        }
    }
}
