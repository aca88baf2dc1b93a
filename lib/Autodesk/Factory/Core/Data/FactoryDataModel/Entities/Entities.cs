namespace Autodesk.Factory.Core.Data.FactoryDataModel.Entities
{
    /// <summary>A point cloud attached to a layout.</summary>
    public class PointCloudEntity
    {
    }

    /// <summary>A drawing laid under a layout.</summary>
    public class DWGUnderlayEntity
    {
    }
}
