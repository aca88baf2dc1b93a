using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.RealDWG.Core;
using Operation = Autodesk.Factory.AutoCAD.Models.Operation;

namespace Autodesk.Factory.AutoCAD.Core.Solvers
{
    /// <summary>What is analysed: the material flow (transportation, its planning, up and down the stream) or the machines' use.</summary>
    public enum AnalysisTypes { Transportation, TransportationPlanning, DownstreamAndUpstream, MachineUtilization }

    /// <summary>
    /// The stations' side of the analysis: the intensity of the flow through each station, its utilization and energy use,
    /// and the positions of stations being moved (their base points dragged), which count instead of the drawn ones.
    /// </summary>
    public sealed partial class TransportationAnalysis
    {
        readonly Dictionary<ObjectId<Resource>, Point3d> m_movedResources = new Dictionary<ObjectId<Resource>, Point3d>();
        double m_largestFlow;

        public AnalysisTypes AnalysisType { get; set; }

        /// <summary>What the stations' intensities measure.</summary>
        public IntensityType IntensityType { get; set; }

        /// <summary>While set, an analysis forgets the largest flow of earlier analyses (intensities are relative to the new one).</summary>
        public bool ResetInitialValue { get; set; }

        /// <summary>Per station, the intensity of the flow through it (in and out), as IntensityType measures it.</summary>
        public IDictionary<ObjectId<Resource>, double> ResourceToIntensity { get; private set; } = new Dictionary<ObjectId<Resource>, double>();

        /// <summary>Per station, the share (percent) of its available time a day that the analysed jobs keep it busy.</summary>
        public IDictionary<ObjectId<Resource>, double> ResourceToUtilization { get; private set; } = new Dictionary<ObjectId<Resource>, double>();

        /// <summary>Per station, the energy it uses in a day for the analysed jobs, in kilowatt minutes.</summary>
        public IDictionary<ObjectId<Resource>, double> ResourceToEnergyConsumption { get; private set; } = new Dictionary<ObjectId<Resource>, double>();

        public bool HasMovedResource => m_movedResources.Count > 0;

        public void AddJob(ObjectId<Operation> job)
        {
            if (!m_jobs.Contains(job)) m_jobs.Add(job);
        }

        public void RemoveJob(ObjectId<Operation> job) => m_jobs.Remove(job);

        /// <summary>Adds every job of the drawing.</summary>
        public void AddAllRootJobs() => AddJobs(m_database.ResourceService.FactoryModel.ModelsContainer.OperationRoots);

        /// <summary>The number of analysed jobs with an operation at the station.</summary>
        public int NumberOfJobs(ObjectId<Resource> station) =>
            ValidJobs.Count(job => new OperationInstance(job).Operations.Any(op => op.PrimaryResource == station));

        /// <summary>The station whose base point has the handle is being moved: it counts where it is now until it is put down.</summary>
        public void OnBasePointMoved(long basePointHandle)
        {
            var station = m_database.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances
                .FirstOrDefault(r => !r.BasePointId.IsNull && r.BasePointId.Id.Handle.Value == basePointHandle);
            if (station?.BasePoint != null && !m_movedResources.ContainsKey(station.ObjectId))
                m_movedResources[station.ObjectId] = station.BasePoint.Value;
        }

        /// <summary>A moved station is at a new position; the stations' intensities are worked out again when asked.</summary>
        public void UpdateTransportationDataWithNewPosition(ResourceInstance station, Point3d position, bool recalculate)
        {
            m_movedResources[station.ObjectId] = position;
            if (recalculate) CalculateStationIntensityData(IntensityType);
        }

        /// <summary>A moved station is put down at its position.</summary>
        public void UpdateResourcePosition(ResourceInstance station, Point3d position) => m_movedResources[station.ObjectId] = position;

        public void RemoveMovedResource(ResourceInstance station) => m_movedResources.Remove(station.ObjectId);

        /// <summary>
        /// Works out each station's intensity: the parts moved along the links from and to it, times the link's length for
        /// Distance, times the cost of the travel (its time at the link's speed, at the link's cost rate per hour) for Cost.
        /// </summary>
        public void CalculateStationIntensityData(IntensityType intensityType)
        {
            var intensities = new Dictionary<ObjectId<Resource>, double>();
            foreach (var job in ValidJobs)
            {
                var quantity = job.Use(j => j.InputProduct.Quantity);
                foreach (var op in new OperationInstance(job).Operations)
                {
                    var next = op.ObjectId.Use(o => o.NextOperation.NextOperation);
                    var from = op.PrimaryResource;
                    var to = next.IsNull || next.IsErased ? ObjectId<Resource>.Null : next.Use(o => o.PrimaryResource);
                    if (from.IsNull || to.IsNull) continue;
                    var distance = Position(from).DistanceTo(Position(to));
                    var (speed, costRate) = op.ObjectId.Use(o => (o.NextOperation.Speed, o.NextOperation.CostRate));
                    double intensity;
                    switch (intensityType)
                    {
                        case IntensityType.Distance: intensity = quantity * distance; break;
                        case IntensityType.Cost: intensity = speed > 0 ? quantity * distance / speed / 60 * costRate : 0; break;
                        default: intensity = quantity; break;
                    }
                    foreach (var station in new[] { from, to })
                        intensities[station] = (intensities.TryGetValue(station, out var sum) ? sum : 0) + intensity;
                }
            }
            ResourceToIntensity = intensities;
        }

        /// <summary>
        /// Works out the stations' intensities and, from the analysed operations' setup and processing times (minutes, the
        /// processing time per part), each station's utilization of its uptime in a working day and its energy use.
        /// </summary>
        void CalculateStationData()
        {
            CalculateStationIntensityData(IntensityType);
            var busy = new Dictionary<ObjectId<Resource>, double>();
            foreach (var job in ValidJobs)
            {
                var quantity = job.Use(j => j.InputProduct.Quantity);
                foreach (var op in new OperationInstance(job).Operations.Where(o => !o.PrimaryResource.IsNull && !o.PrimaryResource.IsErased))
                    busy[op.PrimaryResource] = (busy.TryGetValue(op.PrimaryResource, out var minutes) ? minutes : 0) + op.SetupTime + op.ProcessingTime * quantity;
            }
            var minutesPerDay = FactoryPreferences.CreateInstance<ResourcePreferences>(m_database.NativeDatabase).HoursPerDay * 60;
            ResourceToUtilization = busy.ToDictionary(b => b.Key, b =>
            {
                var available = minutesPerDay * b.Key.Use(r => r.PercentUptime) / 100;
                return available > 0 ? b.Value / available * 100 : 0;
            });
            ResourceToEnergyConsumption = busy.ToDictionary(b => b.Key, b => b.Value * b.Key.Use(r => r.EnergyConsumptionRate));
        }

        void ClearStationData()
        {
            ResourceToIntensity = new Dictionary<ObjectId<Resource>, double>();
            ResourceToUtilization = new Dictionary<ObjectId<Resource>, double>();
            ResourceToEnergyConsumption = new Dictionary<ObjectId<Resource>, double>();
        }

        IEnumerable<ObjectId<Operation>> ValidJobs => m_jobs.Where(j => j.IsValid && !j.IsErased).ToList();

        /// <summary>Where a station counts: where it is being moved to, else its base point.</summary>
        Point3d Position(ObjectId<Resource> station) =>
            m_movedResources.TryGetValue(station, out var moved) ? moved : station.GetBasePoint() ?? Point3d.Origin;
    }
}
