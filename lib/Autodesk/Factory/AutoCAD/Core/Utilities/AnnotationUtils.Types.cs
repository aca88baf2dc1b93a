using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    /// <summary>The kinds of annotation attribute of an asset reference; ANNOTATION_NONE for any other attribute.</summary>
    public enum EAnnotationType
    {
        ANNOTATION_NONE,
        ANNOTATION_ASSET_TAG,
        ANNOTATION_ASSET_TAG_EXT,
        ANNOTATION_OWNER_LABEL,
        ANNOTATION_OWNER_LABEL_EXT,
        /// <summary>A width annotation: the extent it spans is kept, its text follows the length.</summary>
        ANNOTATION_WIDTH,
        /// <summary>The width annotation of the asset itself.</summary>
        ANNOTATION_ASSET_WIDTH,
    }

    public static partial class AnnotationUtils
    {
        public const string AnnotationWidthTag = "ANNOTATION_WIDTH", AssetWidthTag = "ASSET_WIDTH";

        /// <summary>The kind of annotation the attribute is, known by its tag.</summary>
        public static EAnnotationType GetAnnotationAttributeType(AttributeReference attribute)
        {
            bool Is(string tag) => string.Equals(attribute.Tag, tag, StringComparison.OrdinalIgnoreCase);
            if (Is(AssetTagTag)) return EAnnotationType.ANNOTATION_ASSET_TAG;
            if (Is(AssetTagExtTag)) return EAnnotationType.ANNOTATION_ASSET_TAG_EXT;
            if (Is(OwnerLabelTag)) return EAnnotationType.ANNOTATION_OWNER_LABEL;
            if (Is(OwnerLabelExtTag)) return EAnnotationType.ANNOTATION_OWNER_LABEL_EXT;
            if (Is(AnnotationWidthTag)) return EAnnotationType.ANNOTATION_WIDTH;
            if (Is(AssetWidthTag)) return EAnnotationType.ANNOTATION_ASSET_WIDTH;
            return EAnnotationType.ANNOTATION_NONE;
        }
    }
}
