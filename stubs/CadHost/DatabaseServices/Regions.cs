// Stand-in for the host's planar areas (part 001's asset builder needs): regions and surfaces bounded by a closed loop
// in a plane, planes, coordinates by index, and the explode of a solid.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point3d
    {
        /// <summary>The coordinate: 0 X, 1 Y, 2 Z.</summary>
        public double this[int index] => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new System.IndexOutOfRangeException();
    }

    public partial struct Vector3d
    {
        /// <summary>The coordinate: 0 X, 1 Y, 2 Z.</summary>
        public double this[int index] => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new System.IndexOutOfRangeException();
    }

    /// <summary>An unbounded plane through a point, square to its normal.</summary>
    public partial class Plane
    {
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }
        public Plane(Point3d origin, Vector3d normal) { PointOnPlane = origin; Normal = normal.GetNormal(); }

        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A closed loop in a plane: the points its extents are taken from (in order around it) and the plane's normal.</summary>
    sealed class PlanarLoop
    {
        public List<Point3d> Points = new List<Point3d>();
        public Vector3d Normal = Vector3d.ZAxis;

        public PlanarLoop Copy() => new PlanarLoop { Points = Points.ToList(), Normal = Normal };

        /// <summary>The points moved; the normal follows two directions in the plane as the transform turns them.</summary>
        public void TransformBy(Matrix3d transform)
        {
            Points = Points.Select(p => p.TransformBy(transform)).ToList();
            var u = Normal.CrossProduct(System.Math.Abs(Normal.X) < 0.9 ? Vector3d.XAxis : Vector3d.YAxis).GetNormal();
            var v = Normal.CrossProduct(u);
            Normal = u.TransformBy(transform).CrossProduct(v.TransformBy(transform)).GetNormal();
        }

        public void Out(DwgFiler filer)
        {
            filer.WriteVector3d(Normal);
            filer.WriteInt32(Points.Count);
            Points.ForEach(filer.WritePoint3d);
        }

        public void In(DwgFiler filer)
        {
            Normal = filer.ReadVector3d();
            Points = Enumerable.Range(0, filer.ReadInt32()).Select(_ => filer.ReadPoint3d()).ToList();
        }
    }

    /// <summary>A planar area bounded by a closed loop.</summary>
    public partial class Region : Entity
    {
        internal PlanarLoop m_loop = new PlanarLoop();

        public Region() { }

        /// <summary>One region for each curve, each a closed polyline (a polyline lies in a plane parallel to XY); any
        /// other curve is refused.</summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            var regions = new DBObjectCollection();
            foreach (var curve in curveSegments)
            {
                var polyline = curve as Polyline;
                var points = polyline?.Read(() => polyline.Closed && polyline.NumberOfVertices >= 3 ? polyline.Outline().ToList() : null);
                if (points == null) throw new Exception(ErrorStatus.InvalidInput);
                regions.Add(new Region { m_loop = new PlanarLoop { Points = points } });
            }
            return regions;
        }

        public Vector3d Normal { get { AssertReadEnabled(); return m_loop.Normal; } }

        public override Extents3d? Bounds => Extents3d.Around(m_loop.Points);

        internal override Extents3d? BoundsUnder(Matrix3d transform) => Extents3d.Around(m_loop.Points.Select(p => p.TransformBy(transform)));

        public override void TransformBy(Matrix3d transform) { AssertWriteEnabled(); m_loop.TransformBy(transform); }

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); m_loop.Out(filer); }
        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_loop.In(filer); }
    }

    /// <summary>A surface: the stand-in makes only planar ones, each bounded by a closed loop.</summary>
    public partial class Surface : Entity
    {
        PlanarLoop m_loop = new PlanarLoop();

        public Surface() { }

        /// <summary>The surface spanning a region; any other entity is refused.</summary>
        public static Surface CreateFrom(Entity fromEntity)
        {
            if (!(fromEntity is Region region)) throw new Exception(ErrorStatus.InvalidInput);
            return new Surface { m_loop = region.Read(() => region.m_loop.Copy()) };
        }

        /// <summary>The regions the surface is made of: the one bounded by its loop.</summary>
        public Entity[] ConvertToRegion()
        {
            AssertReadEnabled();
            return new Entity[] { new Region { m_loop = m_loop.Copy() } };
        }

        public override Extents3d? Bounds => Extents3d.Around(m_loop.Points);

        internal override Extents3d? BoundsUnder(Matrix3d transform) => Extents3d.Around(m_loop.Points.Select(p => p.TransformBy(transform)));

        public override void TransformBy(Matrix3d transform) { AssertWriteEnabled(); m_loop.TransformBy(transform); }

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); m_loop.Out(filer); }
        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_loop.In(filer); }
    }

    public partial class Polyline
    {
        /// <summary>The points the polyline's extents are taken from.</summary>
        internal IEnumerable<Point3d> Outline() => OutlinePoints();
    }

    public partial class Solid3d
    {
        /// <summary>The solid's faces as entities: every solid of the stand-in is empty, so none are added.</summary>
        public void Explode(DBObjectCollection entitySet) => AssertReadEnabled();
    }
}
