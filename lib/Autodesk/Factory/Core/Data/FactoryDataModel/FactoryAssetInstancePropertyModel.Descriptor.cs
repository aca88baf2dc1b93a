namespace Autodesk.Factory.Core.Data.FactoryDataModel
{
    /// <summary>The descriptor and its extended form, as the asset's annotation shows them (when shown in the drawing).</summary>
    public partial class FactoryAssetInstancePropertyModel
    {
        /// <summary>The descriptor as entered and whether it is shown; null until set.</summary>
        public Property DescriptorProperty { get; set; }
        public Property DescriptorExtProperty { get; set; }

        public string Descriptor => DescriptorResult;
        public string DescriptorExt => DescriptorExtResult;

        /// <summary>Sets the descriptor and its extended form (text, so each is its own result) and whether each is shown.</summary>
        public void SetAssetDescriptorData(string descriptor, bool descriptorVisible, string descriptorExt, bool descriptorExtVisible)
        {
            DescriptorProperty = new Property { InvariantName = "Descriptor", Value = descriptor, ExpressionResult = descriptor, DataType = PropertyDataType.Text, DisplayInCAD = descriptorVisible };
            DescriptorExtProperty = new Property { InvariantName = "DescriptorExt", Value = descriptorExt, ExpressionResult = descriptorExt, DataType = PropertyDataType.Text, DisplayInCAD = descriptorExtVisible };
            DescriptorResult = descriptor;
            DescriptorExtResult = descriptorExt;
        }
    }
}
