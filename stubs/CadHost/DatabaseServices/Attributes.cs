// Stand-in for the host's block attributes (the product libraries' needs): definitions in a block, the references' attributes (owned by the reference) and their tags.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An attribute a block defines: its tag and default text.</summary>
    public partial class AttributeDefinition : DBText
    {
        string m_tag = "";

        public string Tag
        {
            get { AssertReadEnabled(); return m_tag; }
            set { AssertWriteEnabled(); m_tag = value; }
        }

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); filer.WriteString(m_tag); }
        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_tag = filer.ReadString(); }
    }

    public partial class AttributeReference
    {
        /// <summary>The attribute's tag.</summary>
        public string Tag { get; set; } = "";

        /// <summary>Takes the definition's tag, text and style, and its position and height placed by the block's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
        {
            AssertWriteEnabled();
            Tag = definition.Tag;
            TextString = definition.TextString;
            TextStyleId = definition.TextStyleId;
            Position = definition.Position.TransformBy(blockTransform);
            Height = definition.Height * blockTransform.GetScale();
        }
    }

    /// <summary>The attributes of a block reference: the attribute references it owns, in the order added.</summary>
    public partial class AttributeCollection : IEnumerable<ObjectId>
    {
        readonly BlockReference m_owner;

        internal AttributeCollection(BlockReference owner) { m_owner = owner; }

        List<ObjectId> Ids => m_owner.Database == null ? new List<ObjectId>() : m_owner.Database.Objects.OfType<AttributeReference>()
            .Where(a => a.OwnerId == m_owner.ObjectId && !a.IsErased).Select(a => a.ObjectId).OrderBy(id => id.Handle.Value).ToList();

        public int Count => Ids.Count;

        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            m_owner.AssertWriteEnabled();
            return m_owner.Database.AddObject(attribute, m_owner.ObjectId);
        }

        public IEnumerator<ObjectId> GetEnumerator() => Ids.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class BlockReference
    {
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
    }
}
