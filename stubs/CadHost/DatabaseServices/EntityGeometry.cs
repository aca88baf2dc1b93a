// Stand-in for the host's entity geometry (part 001's needs): visibility, transforms, extents, block references placed by a matrix, explode, solids.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct Extents3d
    {
        public void Set(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }

        /// <summary>Grows the extents to hold the other.</summary>
        public void AddExtents(Extents3d extents)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, extents.MinPoint.X), Math.Min(MinPoint.Y, extents.MinPoint.Y), Math.Min(MinPoint.Z, extents.MinPoint.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, extents.MaxPoint.X), Math.Max(MaxPoint.Y, extents.MaxPoint.Y), Math.Max(MaxPoint.Z, extents.MaxPoint.Z));
        }

        /// <summary>Grows the extents to hold the visible entities of the block (in the block's coordinates).</summary>
        public void AddBlockExtents(BlockTableRecord blockTableRecord)
        {
            var extents = blockTableRecord.ContentExtents(Matrix3d.Identity);
            if (extents.HasValue) AddExtents(extents.Value);
        }

        /// <summary>The box around the points, or null for none.</summary>
        internal static Extents3d? Around(IEnumerable<Point3d> points)
        {
            Extents3d? box = null;
            foreach (var p in points)
            {
                if (box == null) { box = new Extents3d(p, p); continue; }
                var b = box.Value;
                b.AddExtents(new Extents3d(p, p));
                box = b;
            }
            return box;
        }

        internal static Extents3d? Union(IEnumerable<Extents3d?> all) =>
            Around(all.Where(e => e.HasValue).SelectMany(e => new[] { e.Value.MinPoint, e.Value.MaxPoint }));

        internal IEnumerable<Point3d> Corners()
        {
            var (min, max) = (MinPoint, MaxPoint);
            return from x in new[] { min.X, max.X } from y in new[] { min.Y, max.Y } from z in new[] { min.Z, max.Z } select new Point3d(x, y, z);
        }
    }

    public partial class DBObjectCollection : List<DBObject>, IDisposable
    {
        public void Dispose() { }
    }

    public abstract partial class Entity
    {
        bool m_visible = true;

        public bool Visible
        {
            get { AssertReadEnabled(); return m_visible; }
            set { AssertWriteEnabled(); m_visible = value; }
        }

        /// <summary>Moves the entity's geometry; an entity whose geometry the stand-in keeps none of stays as it is.</summary>
        public virtual void TransformBy(Matrix3d transform) => AssertWriteEnabled();

        /// <summary>The tightest box around the entity's geometry under the transform (the box's corners for an entity
        /// that keeps no finer geometry); null when it has none.</summary>
        internal virtual Extents3d? BoundsUnder(Matrix3d transform)
        {
            var bounds = Bounds;
            return bounds.HasValue ? Extents3d.Around(bounds.Value.Corners().Select(p => p.TransformBy(transform))) : null;
        }

        internal void VisibilityOut(DwgFiler filer) => filer.WriteBoolean(m_visible);
        internal void VisibilityIn(DwgFiler filer) => m_visible = filer.ReadBoolean();
    }

    public partial class DBPoint
    {
        public override void TransformBy(Matrix3d transform) { AssertWriteEnabled(); m_position = m_position.TransformBy(transform); }

        internal override Extents3d? BoundsUnder(Matrix3d transform) { var p = Position.TransformBy(transform); return new Extents3d(p, p); }
    }

    public partial class Polyline
    {
        /// <summary>The vertices and the points where arc segments reach furthest along the axes.</summary>
        IEnumerable<Point3d> OutlinePoints()
        {
            for (int i = 0; i < m_vertices.Count; i++)
            {
                yield return new Point3d(m_vertices[i].Point.X, m_vertices[i].Point.Y, m_elevation);
                if (GetSegmentType(i) != SegmentType.Arc) continue;
                var (p0, p1, b) = (m_vertices[i].Point, m_vertices[(i + 1) % m_vertices.Count].Point, m_vertices[i].Bulge);
                var chord = p1 - p0;
                var d = chord.Length;
                var center = p0 + chord / 2 + new Vector2d(-chord.Y, chord.X) / d * (d / 2 * (1 - b * b) / (2 * b));
                var radius = d * (1 + b * b) / (4 * Math.Abs(b));
                var start = Math.Atan2(p0.Y - center.Y, p0.X - center.X);
                var sweep = 4 * Math.Atan(b);
                for (int k = 0; k < 4; k++)
                {
                    var t = ((k * Math.PI / 2 - start) * Math.Sign(sweep)) % (2 * Math.PI);
                    if (t < 0) t += 2 * Math.PI;
                    if (t <= Math.Abs(sweep))
                        yield return new Point3d(center.X + radius * Math.Cos(k * Math.PI / 2), center.Y + radius * Math.Sin(k * Math.PI / 2), m_elevation);
                }
            }
        }

        public override Extents3d? Bounds => Extents3d.Around(OutlinePoints());

        internal override Extents3d? BoundsUnder(Matrix3d transform) => Extents3d.Around(OutlinePoints().Select(p => p.TransformBy(transform)));

        /// <summary>Moves the vertices (the polyline stays in its plane: the elevation is the first vertex's); widths
        /// scale with the transform and a mirror turns the arcs the other way.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            var scale = transform.GetScale();
            var mirrored = transform[0, 0] * transform[1, 1] - transform[0, 1] * transform[1, 0] < 0;
            var moved = m_vertices.Select(v => (Point: new Point3d(v.Point.X, v.Point.Y, m_elevation).TransformBy(transform), v.Bulge, v.StartWidth, v.EndWidth)).ToList();
            if (moved.Count > 0) m_elevation = moved[0].Point.Z;
            m_vertices = moved.Select(v => (new Point2d(v.Point.X, v.Point.Y), mirrored ? -v.Bulge : v.Bulge, v.StartWidth * scale, v.EndWidth * scale)).ToList();
        }
    }

    public partial class AttributeReference
    {
        bool m_invisible;

        public bool Invisible
        {
            get { AssertReadEnabled(); return m_invisible; }
            set { AssertWriteEnabled(); m_invisible = value; }
        }
    }

    public partial class LayerTableRecord
    {
        bool m_hidden;

        /// <summary>Whether the layer is kept out of the layer lists shown to the user.</summary>
        public bool IsHidden
        {
            get { AssertReadEnabled(); return m_hidden; }
            set { AssertWriteEnabled(); m_hidden = value; }
        }
    }

    /// <summary>A 3d solid: the stand-in builds no solid bodies, so every solid is empty.</summary>
    public partial class Solid3d : Entity
    {
        public bool IsNull { get { AssertReadEnabled(); return true; } }
    }

    public partial class BlockTableRecord
    {
        /// <summary>Block names starting with '*' are anonymous, except the layouts' blocks.</summary>
        public bool IsAnonymous { get { AssertReadEnabled(); return Name.StartsWith("*") && !IsLayout; } }

        /// <summary>Model space and the paper spaces.</summary>
        public bool IsLayout
        {
            get
            {
                AssertReadEnabled();
                return Name.Equals(ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>A block brought in with an external reference ("xref|name").</summary>
        public bool IsDependent { get { AssertReadEnabled(); return Name.Contains("|"); } }

        public bool HasAttributeDefinitions
        {
            get { AssertReadEnabled(); return m_entities.Any(id => !id.IsErased && Database.Find(id) is AttributeDefinition); }
        }

        /// <summary>The references placing this block; unless directOnly, also those placing a block that holds one of them.</summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            AssertReadEnabled();
            var references = new ObjectIdCollection();
            var blocks = new List<ObjectId> { ObjectId };
            for (int i = 0; i < blocks.Count; i++)
                foreach (var reference in Database.Objects.OfType<BlockReference>().Where(r => !r.IsErased && r.Read(() => r.BlockTableRecord) == blocks[i]))
                {
                    if (references.Contains(reference.ObjectId)) continue;
                    references.Add(reference.ObjectId);
                    if (!directOnly && !blocks.Contains(reference.OwnerId)) blocks.Add(reference.OwnerId);
                }
            return references;
        }

        /// <summary>The extents of the visible entities under the transform; null when none has any.</summary>
        internal Extents3d? ContentExtents(Matrix3d transform) => Read(() => Extents3d.Union(m_entities.Where(id => !id.IsErased)
            .Select(id => Database.Find(id)).OfType<Entity>().Where(e => e.Read(() => e.Visible)).Select(e => e.Read(() => e.BoundsUnder(transform)))));
    }

    public partial class BlockReference
    {
        /// <summary>Rotation and scale of the placement (no translation).</summary>
        Matrix3d m_linear = Matrix3d.Identity;

        BlockTableRecord Definition => (BlockTableRecord)m_blockId.Database.Find(m_blockId);

        /// <summary>Maps the block's coordinates into the drawing: its base point onto the position, turned and scaled.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                AssertReadEnabled();
                var origin = Definition.Read(() => Definition.Origin);
                return Matrix3d.Displacement(m_position.GetAsVector()) * m_linear * Matrix3d.Displacement(-origin.GetAsVector());
            }
        }

        /// <summary>The scale along the block's own axes (negative X when mirrored).</summary>
        public Scale3d ScaleFactors
        {
            get
            {
                AssertReadEnabled();
                var cs = m_linear.CoordinateSystem3d;
                var mirrored = cs.Xaxis.CrossProduct(cs.Yaxis).DotProduct(cs.Zaxis) < 0;
                return new Scale3d(mirrored ? -cs.Xaxis.Length : cs.Xaxis.Length, cs.Yaxis.Length, cs.Zaxis.Length);
            }
            set
            {
                AssertWriteEnabled();
                var cs = m_linear.CoordinateSystem3d;
                var old = ScaleFactors;
                m_linear = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    Point3d.Origin, cs.Xaxis * (value.X / old.X), cs.Yaxis * (value.Y / old.Y), cs.Zaxis * (value.Z / old.Z));
            }
        }

        /// <summary>The unit the block is drawn in.</summary>
        public UnitsValue BlockUnit { get { AssertReadEnabled(); return Definition.Units; } }

        /// <summary>The factor from the block's unit to the drawing's (1 when either is undefined).</summary>
        public double UnitFactor { get { AssertReadEnabled(); return UnitsConverter.GetConversionFactor(Definition.Units, Database.Insunits); } }

        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            m_position = m_position.TransformBy(transform);
            m_linear = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, Point3d.Origin,
                Vector3d.XAxis.TransformBy(transform), Vector3d.YAxis.TransformBy(transform), Vector3d.ZAxis.TransformBy(transform)) * m_linear;
        }

        /// <summary>The block's box placed by the reference (its corners transformed).</summary>
        public override Extents3d? Bounds
        {
            get
            {
                var box = Definition.ContentExtents(Matrix3d.Identity);
                return box.HasValue ? Extents3d.Around(box.Value.Corners().Select(p => p.TransformBy(BlockTransform))) : null;
            }
        }

        internal override Extents3d? BoundsUnder(Matrix3d transform) => Definition.ContentExtents(transform * BlockTransform);

        /// <summary>The extents of the block's entities each placed by the reference (tighter than the placed box).</summary>
        public Extents3d GeometryExtentsBestFit()
        {
            AssertReadEnabled();
            return BoundsUnder(Matrix3d.Identity) ?? throw new Exception(ErrorStatus.InvalidExtents);
        }

        /// <summary>Copies of the block's entities placed by the reference (attribute definitions left out), and the
        /// reference's visible attributes as text; the copies are in no drawing.</summary>
        public void Explode(DBObjectCollection entitySet)
        {
            AssertReadEnabled();
            var transform = BlockTransform;
            var block = Definition;
            foreach (var entity in block.Read(() => block.m_entities.Where(id => !id.IsErased).Select(id => Database.Find(id)).OfType<Entity>().ToList()))
            {
                if (entity is AttributeDefinition) continue;
                var copy = entity.Read(() => (Entity)entity.Clone());
                copy.TransformBy(transform);
                entitySet.Add(copy);
            }
            foreach (var attribute in AttributeCollection.Select(id => (AttributeReference)Database.Find(id)))
            {
                var text = attribute.Read(() => attribute.Visible && !attribute.Invisible ? new DBText { TextString = attribute.TextString, Layer = attribute.Layer } : null);
                if (text != null) entitySet.Add(text);
            }
        }

        internal void PlacementOut(DwgFiler filer) { foreach (var e in m_linear.ToArray()) filer.WriteDouble(e); }
        internal void PlacementIn(DwgFiler filer) => m_linear = Matrix3d.FromArray(Enumerable.Range(0, 16).Select(_ => filer.ReadDouble()).ToArray());
    }
}
