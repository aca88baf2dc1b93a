using System.IO;
using System.Linq;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models;
using Operation = Autodesk.Factory.AutoCAD.Models.Operation;

namespace Autodesk.Factory.AutoCAD.Core.Solvers
{
    /// <summary>
    /// What an analysis of the jobs comes to for the drawing: the parts' travel along the links between stations (its
    /// distance in meters, time in minutes and cost), the stations' production cost and the energy they use (kilowatt
    /// minutes).
    /// </summary>
    public sealed class OptimizationResult
    {
        /// <summary>The drawing's file name.</summary>
        public string FileName { get; set; }

        /// <summary>The distance the parts travel, each part counted (meters).</summary>
        public double TravelDistance { get; set; }

        /// <summary>The time the parts travel at the links' speeds (minutes).</summary>
        public double PathTime { get; set; }

        /// <summary>The cost of the travel, at the links' cost rates per hour.</summary>
        public double PathCost { get; set; }

        /// <summary>The cost of setting up and processing at the stations, at their cost rates per hour.</summary>
        public double ProductionCost { get; set; }

        /// <summary>The energy the stations use for the jobs (kilowatt minutes).</summary>
        public double PowerConsumption { get; set; }

        public double TotalCost => PathCost + ProductionCost;
    }

    public sealed partial class TransportationAnalysis
    {
        /// <summary>An analysis of its own (not the drawing's engine); with allJobs, of every job of the drawing.</summary>
        public TransportationAnalysis(FactoryDatabase database, bool allJobs)
            : this(database)
        {
            if (allJobs) AddAllRootJobs();
        }

        /// <summary>
        /// Works out the result of the jobs analysed: each job's part quantity along each link of its operations (the
        /// distance between the stations, at the link's speed in meters a minute and cost rate per hour), and at each
        /// operation's station its setup time and processing time per part (minutes) at the station's cost rates.
        /// </summary>
        OptimizationResult CalculateResult()
        {
            var result = new OptimizationResult { FileName = Path.GetFileName(m_database.NativeDatabase.Filename) };
            foreach (var job in ValidJobs)
            {
                var quantity = job.Use(j => j.InputProduct.Quantity);
                foreach (var op in new OperationInstance(job).Operations)
                {
                    var from = op.PrimaryResource;
                    if (from.IsNull || from.IsErased) continue;
                    var (setupCostRate, processingCostRate) = from.Use(r => (r.SetupCostRate, r.ProcessingCostRate));
                    result.ProductionCost += (op.SetupTime * setupCostRate + op.ProcessingTime * quantity * processingCostRate) / 60;

                    var next = op.ObjectId.Use(o => o.NextOperation.NextOperation);
                    var to = next.IsNull || next.IsErased ? ObjectId<Resource>.Null : next.Use(o => o.PrimaryResource);
                    if (to.IsNull) continue;
                    var distance = quantity * Position(from).DistanceTo(Position(to));
                    var (speed, costRate) = op.ObjectId.Use(o => (o.NextOperation.Speed, o.NextOperation.CostRate));
                    result.TravelDistance += distance;
                    if (speed <= 0) continue;
                    result.PathTime += distance / speed;
                    result.PathCost += distance / speed / 60 * costRate;
                }
            }
            result.PowerConsumption = ResourceToEnergyConsumption.Values.Sum();
            return result;
        }
    }
}
