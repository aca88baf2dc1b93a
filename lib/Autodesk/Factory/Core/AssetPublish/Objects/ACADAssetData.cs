using Autodesk.Factory.AssetLibrary.Objects.Public;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.Core.AssetPublish.Objects
{
    /// <summary>A point of the asset data (kept apart from any CAD program's point type).</summary>
    public class Point3
    {
        public Point3() { }

        public Point3(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// The asset data of a block to be published as an asset (kept on the block definition as XML): its name, insert
    /// point and units, the 3D made from it (an extrusion, or an associated 3D model placed by its pivot), where it was
    /// published last, and the properties its instances get.
    /// </summary>
    public class ACADAssetData
    {
        public string Name { get; set; }
        public Point3 InsertPoint { get; set; } = new Point3();
        public LengthUnit Unit { get; set; } = LengthUnit.Centimeter;
        public bool EnableExtrusion { get; set; }
        public double ExtrusionHeight { get; set; }
        public bool KeepOriginal3D { get; set; }
        /// <summary>Whether the block was last left in the asset builder (rather than the asset editor).</summary>
        public bool IsUnderAssetBuilderEnvironment { get; set; }
        /// <summary>The folder the asset was published to last; empty when it never was.</summary>
        public string LastPublishDestination { get; set; }
        public string Associate3DPath { get; set; }
        /// <summary>Where the associated 3D model sits in the block (its pivot).</summary>
        public ComponentLocation Associated3DModelPivotTransform { get; set; } = new ComponentLocation();
        /// <summary>The drawing the associated 3D model was translated to.</summary>
        public string TranslatedDWGPathForAssociate3D { get; set; }
        public FactoryAssetInstancePropertyModel InstanceProperties { get; set; } = FactoryAssetInstancePropertyModel.Create();

        /// <summary>The asset data of a block made from a library family: named after it, inserted at its origin.</summary>
        public static ACADAssetData CreateFromFamily(Family family) =>
            new ACADAssetData { Name = family.DisplayName, EnableExtrusion = true, ExtrusionHeight = 1.0 };

        public string SaveToString() => SerializableUtil.SerializeToString(this);

        /// <summary>Data kept before instance properties were: it gets an empty property model.</summary>
        public void ConvertToInstancePropertyModel()
        {
            if (InstanceProperties == null)
                InstanceProperties = FactoryAssetInstancePropertyModel.Create();
        }

        /// <summary>The property values, kept in the invariant culture, as the user's culture writes them.</summary>
        public void ConvertToCurrentCulture()
        {
            foreach (var group in InstanceProperties.InstancePropertyGroups)
                foreach (var property in group.Properties)
                {
                    property.Value = Property.ConvertToCurrentCultureRepresentation(property.Value, property.DataType);
                    property.ExpressionResult = Property.ConvertToCurrentCultureRepresentation(property.ExpressionResult, property.DataType);
                }
        }
    }
}
