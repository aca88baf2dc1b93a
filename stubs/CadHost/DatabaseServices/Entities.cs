// Stand-in for the host's entities and table services (part 002's needs): linetypes and layers, polylines with their vertices and segments, copies, open-close transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CadHost;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class DBObject
    {
        /// <summary>A copy outside any database, open for write: a new object of the same type given this one's fields.</summary>
        public virtual object Clone()
        {
            var copy = NativeObjects.Get(UnmanagedObject) is INativeObject record
                ? (DBObject)RXObject.Create(NativeObjects.Add(NativeObjects.Create(record.ClassName)), true)
                : (DBObject)Activator.CreateInstance(GetType(), true);
            var filer = new DwgFiler(FilerType.CopyFiler);
            DwgOutFields(filer);
            copy.DwgInFields(filer);
            return copy;
        }
    }

    public abstract partial class Entity
    {
        string m_linetype = "ByLayer";
        string m_layer = "0";

        public string Layer
        {
            get { AssertReadEnabled(); return m_layer; }
            set { AssertWriteEnabled(); m_layer = value; }
        }

        /// <summary>The layer record of the entity's layer in its drawing; setting it puts the entity on that layer.</summary>
        public ObjectId LayerId
        {
            get
            {
                AssertReadEnabled();
                var table = (LayerTable)Database.Find(Database.LayerTableId);
                return table.Read(() => table.Has(m_layer) ? table[m_layer] : ObjectId.Null);
            }
            set
            {
                var layer = (LayerTableRecord)value.Database.Find(value);
                Layer = layer.Read(() => layer.Name);
            }
        }

        public string Linetype
        {
            get { AssertReadEnabled(); return m_linetype; }
            set { AssertWriteEnabled(); m_linetype = value; }
        }

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); filer.WriteString(m_linetype); filer.WriteString(m_layer); XDataOut(filer); VisibilityOut(filer); }
        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_linetype = filer.ReadString(); m_layer = filer.ReadString(); XDataIn(filer); VisibilityIn(filer); }
    }

    /// <summary>A lightweight polyline: 2d vertices with bulges and widths at an elevation.</summary>
    public partial class Polyline : Entity
    {
        List<(Point2d Point, double Bulge, double StartWidth, double EndWidth)> m_vertices = new List<(Point2d, double, double, double)>();
        double m_elevation;

        public int NumberOfVertices { get { AssertReadEnabled(); return m_vertices.Count; } }

        public double Elevation
        {
            get { AssertReadEnabled(); return m_elevation; }
            set { AssertWriteEnabled(); m_elevation = value; }
        }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            AssertWriteEnabled();
            if (index < 0 || index > m_vertices.Count) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            m_vertices.Insert(index, (pt, bulge, startWidth, endWidth));
        }

        public void RemoveVertexAt(int index) { AssertWriteEnabled(); m_vertices.RemoveAt(Check(index)); }

        public Point2d GetPoint2dAt(int index) { AssertReadEnabled(); return m_vertices[Check(index)].Point; }
        public Point3d GetPoint3dAt(int index) { var p = GetPoint2dAt(index); return new Point3d(p.X, p.Y, m_elevation); }
        public double GetBulgeAt(int index) { AssertReadEnabled(); return m_vertices[Check(index)].Bulge; }
        public double GetStartWidthAt(int index) { AssertReadEnabled(); return m_vertices[Check(index)].StartWidth; }
        public double GetEndWidthAt(int index) { AssertReadEnabled(); return m_vertices[Check(index)].EndWidth; }

        public void SetPointAt(int index, Point2d pt) { AssertWriteEnabled(); var v = m_vertices[Check(index)]; v.Point = pt; m_vertices[index] = v; }
        public void SetBulgeAt(int index, double bulge) { AssertWriteEnabled(); var v = m_vertices[Check(index)]; v.Bulge = bulge; m_vertices[index] = v; }

        /// <summary>
        /// This stub makes no open-mode check here, unlike AutoCAD, where reading needs the
        /// polyline open and setting needs it open for write.
        /// </summary>
        public bool Closed { get; set; }

        /// <summary>The kind of the segment starting at the vertex: none after the last vertex of an open polyline.</summary>
        public SegmentType GetSegmentType(int index)
        {
            AssertReadEnabled();
            if (index < 0 || index >= m_vertices.Count || (!Closed && index == m_vertices.Count - 1)) return SegmentType.Empty;
            if (m_vertices.Count == 1) return SegmentType.Point;
            var (start, end) = (m_vertices[index].Point, m_vertices[(index + 1) % m_vertices.Count].Point);
            return start == end ? SegmentType.Coincident : m_vertices[index].Bulge != 0 ? SegmentType.Arc : SegmentType.Line;
        }

        public LineSegment2d GetLineSegment2dAt(int index) =>
            GetSegmentType(index) == SegmentType.Line ? new LineSegment2d(m_vertices[index].Point, m_vertices[(index + 1) % m_vertices.Count].Point) : throw new Runtime.Exception(ErrorStatus.InvalidInput);

        public CircularArc2d GetArcSegment2dAt(int index) =>
            GetSegmentType(index) == SegmentType.Arc ? new CircularArc2d(m_vertices[index].Point, m_vertices[(index + 1) % m_vertices.Count].Point, m_vertices[index].Bulge, true) : throw new Runtime.Exception(ErrorStatus.InvalidInput);

        int Check(int index) => index >= 0 && index < m_vertices.Count ? index : throw new Runtime.Exception(ErrorStatus.InvalidInput);

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteDouble(m_elevation);
            filer.WriteBoolean(Closed);
            filer.WriteInt32(m_vertices.Count);
            foreach (var v in m_vertices)
            {
                filer.WriteDouble(v.Point.X); filer.WriteDouble(v.Point.Y);
                filer.WriteDouble(v.Bulge); filer.WriteDouble(v.StartWidth); filer.WriteDouble(v.EndWidth);
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_elevation = filer.ReadDouble();
            Closed = filer.ReadBoolean();
            m_vertices = Enumerable.Range(0, filer.ReadInt32())
                .Select(_ => (new Point2d(filer.ReadDouble(), filer.ReadDouble()), filer.ReadDouble(), filer.ReadDouble(), filer.ReadDouble())).ToList();
        }
    }

    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }

    public partial class LinetypeTable : SymbolTable { }

    public partial class LinetypeTableRecord : SymbolTableRecord { }

    public partial class LayerTable : SymbolTable { }

    public partial class LayerTableRecord : SymbolTableRecord
    {
        bool m_locked;

        public bool IsLocked
        {
            get { AssertReadEnabled(); return m_locked; }
            set { AssertWriteEnabled(); m_locked = value; }
        }

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); filer.WriteBoolean(m_locked); filer.WriteBoolean(m_hidden); }
        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_locked = filer.ReadBoolean(); m_hidden = filer.ReadBoolean(); }
    }

    public sealed partial class Database
    {
        ObjectId m_linetypeTableId, m_layerTableId;

        /// <summary>The linetype table, with the three linetypes every drawing has (made on first use, outside any undo).</summary>
        public ObjectId LinetypeTableId => Table<LinetypeTable, LinetypeTableRecord>(ref m_linetypeTableId, "ByBlock", "ByLayer", "Continuous");

        /// <summary>The layer table, with layer 0 that every drawing has (made on first use, outside any undo).</summary>
        public ObjectId LayerTableId => Table<LayerTable, LayerTableRecord>(ref m_layerTableId, "0");

        ObjectId Table<TTable, TRecord>(ref ObjectId id, params string[] names) where TTable : SymbolTable, new() where TRecord : SymbolTableRecord, new()
        {
            if (!id.IsNull) return id;
            var table = new TTable();
            var tr = TransactionManager.TopTransaction;
            id = AddObject(table, ObjectId.Null);
            foreach (var name in names)
                table.Add(new TRecord { Name = name });
            foreach (var o in new DBObject[] { table }.Concat(table.m_records.Values.Select(Find)))
            {
                tr?.Appended.Remove(o);
                o.Close();
            }
            return id;
        }
    }

    public static partial class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database database) =>
            ((BlockTable)database.Find(database.BlockTableId)).m_records[BlockTableRecord.ModelSpace];
    }
}
