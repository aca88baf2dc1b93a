using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    /// <summary>The annotation attributes an asset block defines: which they are, and adding the asset tag and its extension.</summary>
    public static partial class AnnotationUtils
    {
        /// <summary>Whether the definition is one of the annotation attributes (known by its tag).</summary>
        public static bool IsAnnotationAttribute(this AttributeDefinition definition) =>
            new[] { AssetTagTag, AssetTagExtTag, OwnerLabelTag, OwnerLabelExtTag }.Any(tag => string.Equals(definition.Tag, tag, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Gives the reference's block the asset tag and tag extension attributes, and the reference its attributes of them:
        /// in a text style of the font, at the height given, under the block's box on its left edge (the extension a line
        /// below the tag), each on the top of the block or on its floor.
        /// </summary>
        public static void AddAnnotationAttributes(Database database, Transaction transaction, BlockReference reference,
            string assetTagText, string assetTagExtText, string fontName, double fontHeight, bool assetTagOnTop, bool assetTagExtOnTop)
        {
            var block = (BlockTableRecord)transaction.GetObject(reference.BlockTableRecord, OpenMode.ForWrite);
            var box = BlockBox(block);
            var styleId = TextStyleOf(database, transaction, fontName);
            void Add(string tag, string text, int line, bool onTop)
            {
                var definition = new AttributeDefinition
                {
                    Tag = tag,
                    TextString = text ?? string.Empty,
                    TextStyleId = styleId,
                    Height = fontHeight,
                    Position = new Point3d(box.MinPoint.X, box.MinPoint.Y - 1.5 * fontHeight * line, onTop ? box.MaxPoint.Z : box.MinPoint.Z),
                };
                block.AppendEntity(definition);
                transaction.AddNewlyCreatedDBObject(definition, true);
                var attribute = new AttributeReference();
                attribute.SetAttributeFromBlock(definition, reference.BlockTransform);
                reference.AttributeCollection.AppendAttribute(attribute);
                transaction.AddNewlyCreatedDBObject(attribute, true);
            }
            Add(AssetTagTag, assetTagText, 1, assetTagOnTop);
            Add(AssetTagExtTag, assetTagExtText, 2, assetTagExtOnTop);
        }

        /// <summary>The box around the block's entities; the block's base point alone when none has extents.</summary>
        static Extents3d BlockBox(BlockTableRecord block)
        {
            try { return GeometryUtils.CalculateGeometryBox(block.Cast<ObjectId>().ToList()); }
            catch (Autodesk.AutoCAD.Runtime.Exception e) when (e.ErrorStatus == ErrorStatus.InvalidExtents) { return new Extents3d(block.Origin, block.Origin); }
        }

        /// <summary>The drawing's text style named after the font; made when it has none.</summary>
        static ObjectId TextStyleOf(Database database, Transaction transaction, string fontName)
        {
            var styles = (TextStyleTable)transaction.GetObject(database.TextStyleTableId, OpenMode.ForRead);
            if (styles.Has(fontName)) return styles[fontName];
            styles.UpgradeOpen();
            var style = new TextStyleTableRecord { Name = fontName, Font = new FontDescriptor(fontName, false, false, 0, 0) };
            var id = styles.Add(style);
            transaction.AddNewlyCreatedDBObject(style, true);
            return id;
        }
    }
}
