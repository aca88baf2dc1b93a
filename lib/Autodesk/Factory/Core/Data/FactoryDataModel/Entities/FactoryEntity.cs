namespace Autodesk.Factory.Core.Data.FactoryDataModel.Entities
{
    /// <summary>An entity of a factory model; NativeObject is what stands for it in the CAD program (not kept in the model's file).</summary>
    public class FactoryEntity
    {
        [System.Xml.Serialization.XmlIgnore]
        public object NativeObject { get; set; }
    }
}
