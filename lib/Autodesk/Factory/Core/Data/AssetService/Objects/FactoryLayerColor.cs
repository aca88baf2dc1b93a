using Autodesk.Factory.Core.Data.FactoryDataModel;

namespace Autodesk.Factory.Core.Data.AssetService.Objects
{
    /// <summary>A layer's colour: a colour index of the CAD host (ByACI) or a true colour, with its red, green and blue.</summary>
    public class FactoryLayerColor
    {
        public bool ByACI { get; set; }
        public short ColorIndex { get; set; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
    }

    /// <summary>A property the user gives an asset of his own (its value kept as entered).</summary>
    public class CustomProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public PropertyDataType DataType { get; set; }
        /// <summary>The category the property is shown under; none when null.</summary>
        public string Category { get; set; }

        /// <summary>The property as an asset instance keeps it.</summary>
        public Property ConvertToProperty() => new Property { InvariantName = Name, Value = Value, ExpressionResult = Value, DataType = DataType, Category = Category };
    }
}
