using Autodesk.Factory.Core.Utilities;

namespace Autodesk.Factory.Models.RealDWG.Core
{
    /// <summary>What new jobs start with: the part quantity and batch size of their product.</summary>
    public class OperationPreferences : FactoryPreferences
    {
        public double PartQuantity { get; set; } = 1;

        public int BatchSize { get; set; } = 1;
    }

    /// <summary>The working hours of a day and the units station rates are shown in.</summary>
    public class ResourcePreferences : FactoryPreferences
    {
        public double HoursPerDay { get; set; } = 8;

        public CostRate SetupCostRate { get; set; } = new CostRate();

        public CostRate ProcessingCostRate { get; set; } = new CostRate();

        public EnergyConsumptionRate EnergyConsumptionCostRate { get; set; } = new EnergyConsumptionRate();
    }

    public class MeterPreferences : FactoryPreferences { }

    public class MeterUnitDefaults : FactoryPreferences { }

    /// <summary>Whether the scan positions of point clouds are shown, with their labels.</summary>
    public class PointCloudPreferences : FactoryPreferences
    {
        public bool ShowRealViewAccessPointIndicator { get; set; } = true;

        public bool ShowRealViewLabel { get; set; } = true;
    }
}
