// Stand-in for the host's block references and views (part 002's needs): a reference places a block at a point; each document has one view in a plain 2d wireframe style.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Entity
    {
        /// <summary>The block the entity is in.</summary>
        public ObjectId BlockId => OwnerId;
    }

    public partial class BlockTableRecord
    {
        /// <summary>The unit the block's contents are drawn in (kept in memory only: not filed).</summary>
        public UnitsValue Units { get; set; }
    }

    public partial class BlockReference : Entity
    {
        Point3d m_position;
        ObjectId m_blockId;

        BlockReference() { }

        public BlockReference(Point3d position, ObjectId blockTableRecord) { m_position = position; m_blockId = blockTableRecord; }

        public Point3d Position
        {
            get { AssertReadEnabled(); return m_position; }
            set { AssertWriteEnabled(); m_position = value; }
        }

        /// <summary>The block placed (its definition).</summary>
        public ObjectId BlockTableRecord
        {
            get { AssertReadEnabled(); return m_blockId; }
            set { AssertWriteEnabled(); m_blockId = value; }
        }

        /// <summary>The name of the block placed.</summary>
        public string Name
        {
            get
            {
                AssertReadEnabled();
                var record = (BlockTableRecord)m_blockId.Database.Find(m_blockId);
                return record.Read(() => record.Name);
            }
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(m_position);
            filer.WriteHardPointerId(m_blockId);
            PlacementOut(filer);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_position = filer.ReadPoint3d();
            m_blockId = filer.ReadHardPointerId();
            PlacementIn(filer);
        }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum VisualStyleType { Flat = 0, FlatWithEdges = 1, Gouraud = 2, GouraudWithEdges = 3, Wireframe2D = 4, Wireframe3D = 5, Hidden = 6, Basic = 7, Realistic = 8, Conceptual = 9, Custom = 10 }

    public partial class VisualStyle
    {
        public VisualStyle(VisualStyleType type) { Type = type; }
        public VisualStyleType Type { get; set; }
    }
}

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public partial class View
    {
        public VisualStyle VisualStyle { get; set; } = new VisualStyle(VisualStyleType.Wireframe2D);
    }

    /// <summary>A document's graphics: the stand-in has one model viewport, number 2 (the value of CVPORT).</summary>
    public partial class Manager
    {
        readonly View m_view = new View();

        public View GetCurrentAcGsView(int viewportNumber) => viewportNumber == 2 ? m_view : null;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        public GraphicsSystem.Manager GraphicsManager { get; } = new GraphicsSystem.Manager();
    }
}
