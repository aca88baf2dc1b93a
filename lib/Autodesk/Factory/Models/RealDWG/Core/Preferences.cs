using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Models.Properties;

namespace Autodesk.Factory.Models.RealDWG.Core
{
    /// <summary>
    /// What new jobs start with: the part quantity and batch size of their product, their production rate; the operation
    /// and transportation types offered (there is always one of each), with the current ones new operations and links get.
    /// </summary>
    public class OperationPreferences : FactoryPreferences
    {
        public double PartQuantity { get; set; } = 1;

        public int BatchSize { get; set; } = 1;

        public CostRate DesiredProductionRate { get; set; } = new CostRate { Unit = CostRateUnit.UnitsPerDay, Value = 10 };

        public List<Operation> Operations { get; set; } = new List<Operation>();

        public List<Transportation> Transportations { get; set; } = new List<Transportation>();

        public int CurrentOperationIndex { get; set; }

        public int CurrentTransportationIndex { get; set; }

        [XmlIgnore]
        public Operation CurrentOperation => Operations[CurrentOperationIndex];

        [XmlIgnore]
        public Transportation CurrentTransportation => Transportations[CurrentTransportationIndex];

        public Operation AddNewOperation(string name)
        {
            var operation = new Operation { Name = name, OperationID = Guid.NewGuid() };
            Operations.Add(operation);
            return operation;
        }

        public Transportation AddNewTransportation(string name)
        {
            var transportation = new Transportation { Name = name, TransportationID = Guid.NewGuid() };
            Transportations.Add(transportation);
            return transportation;
        }

        public void RemoveOperation(string name)
        {
            Operations.RemoveAll(o => o.Name == name);
            CurrentOperationIndex = Math.Max(0, Math.Min(CurrentOperationIndex, Operations.Count - 1));
        }

        public void RemoveTransportation(string name)
        {
            Transportations.RemoveAll(t => t.Name == name);
            CurrentTransportationIndex = Math.Max(0, Math.Min(CurrentTransportationIndex, Transportations.Count - 1));
        }

        /// <summary>Adds an operation type of the name when there is none; true when one was added.</summary>
        public bool AssureOperationExistance(string name)
        {
            if (Operations.Any(o => o.Name == name)) return false;
            AddNewOperation(name);
            return true;
        }

        /// <summary>Adds a transportation type of the name when there is none; true when one was added.</summary>
        public bool AssureTransportationExistance(string name)
        {
            if (Transportations.Any(t => t.Name == name)) return false;
            AddNewTransportation(name);
            return true;
        }

        protected override void OnLoaded()
        {
            if (Operations.Count == 0) AddNewOperation(Resources.DefaultOperationTypeName);
            if (Transportations.Count == 0) AddNewTransportation(Resources.DefaultTransportationTypeName);
        }
    }

    /// <summary>An operation type: the processing and setup time operations of the type take.</summary>
    public class Operation
    {
        public string Name { get; set; }

        public Guid OperationID { get; set; }

        public OperationProps OperationProps { get; set; } = new OperationProps();
    }

    public class OperationProps
    {
        public Time ProcessingTime { get; set; } = new Time();

        public Time SetupTime { get; set; } = new Time();
    }

    /// <summary>A transportation type: how the parts travel along links of the type.</summary>
    public class Transportation
    {
        public string Name { get; set; }

        public Guid TransportationID { get; set; }

        public TransportationProps TransportationProps { get; set; } = new TransportationProps();
    }

    public class TransportationProps
    {
        public CostRate MaterialCostRate { get; set; } = new CostRate();

        public Speed MaterialTravelSpeed { get; set; } = new Speed { Value = 60 };

        public Time LoadTime { get; set; } = new Time();

        public Time UnloadTime { get; set; } = new Time();

        public bool IsBidirectional { get; set; }

        public bool IsContinuous { get; set; }
    }

    /// <summary>The working hours of a day (its shifts), the uptime of new stations and the units station rates are shown in.</summary>
    public class ResourcePreferences : FactoryPreferences
    {
        public double HoursPerShift { get; set; } = 8;

        public int NumberOfShifts { get; set; } = 1;

        [XmlIgnore]
        public double HoursPerDay => HoursPerShift * NumberOfShifts;

        public double PercentUptime { get; set; } = 100;

        public CostRate SetupCostRate { get; set; } = new CostRate();

        public CostRate ProcessingCostRate { get; set; } = new CostRate();

        public EnergyConsumptionRate EnergyConsumptionCostRate { get; set; } = new EnergyConsumptionRate();
    }

    /// <summary>How the analysis is shown: the length unit, what a connection's intensity is, the color bar and gauge ranges.</summary>
    public class MeterPreferences : FactoryPreferences
    {
        public LengthUnit AnalysisLengthUnit { get; set; } = LengthUnit.Meter;

        public IntensityType IntensityType { get; set; } = IntensityType.Quantity;

        public double ColorBarTopBarValue { get; set; } = 100;

        public double GaugeLowRangePercent { get; set; } = 30;

        public double GaugeHighRangePercent { get; set; } = 70;

        public double PowerConsumptionMax { get; set; } = 100;
    }

    /// <summary>The length unit the analysis starts with.</summary>
    public class MeterUnitDefaults : FactoryPreferences
    {
        public LengthUnit LengthUnitDefault { get; set; } = LengthUnit.Meter;
    }

    /// <summary>Whether the scan positions of point clouds are shown, with their labels.</summary>
    public class PointCloudPreferences : FactoryPreferences
    {
        public bool ShowRealViewAccessPointIndicator { get; set; } = true;

        public bool ShowRealViewLabel { get; set; } = true;
    }
}
