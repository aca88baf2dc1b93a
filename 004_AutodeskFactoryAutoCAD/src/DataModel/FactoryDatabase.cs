using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Core
{
    /// <summary>The factory side of a drawing's database: its stations and jobs, and the analysis (optimization) of their material flow.</summary>
    public sealed class FactoryDatabase
    {
        ResourceService m_resourceService;
        TransportationAnalysis m_analysisEngine;

        public FactoryDatabase(Database database) { NativeDatabase = database; }

        public Database NativeDatabase { get; }

        public ResourceService ResourceService => m_resourceService ?? (m_resourceService = new ResourceService(NativeDatabase));

        public TransportationAnalysis AnalysisEngine => m_analysisEngine ?? (m_analysisEngine = new TransportationAnalysis(this));

        /// <summary>Asked when distances are shown whether they are in feet and inches.</summary>
        public Func<bool> CheckEngineeringDistanceUnitFormat { get; set; }

        public bool IsOptimizationActive { get; private set; }

        public event EventHandler<ActiveChangeEventArgs> AnalysisEngineActiveChangedEvent = delegate { };

        public void StartOptimization() => SetOptimizationActive(true);

        public void SetOptimizationInactive() => SetOptimizationActive(false);

        /// <summary>Ends the analysis: it is made inactive and forgets its jobs and results.</summary>
        public void StopOptimization()
        {
            SetOptimizationInactive();
            m_analysisEngine?.ClearJobs();
        }

        void SetOptimizationActive(bool active)
        {
            if (IsOptimizationActive == active) return;
            IsOptimizationActive = active;
            AnalysisEngineActiveChangedEvent(this, new ActiveChangeEventArgs(active));
        }
    }
}

namespace Autodesk.Factory.AutoCAD.Core.Solvers
{
    /// <summary>
    /// The material flow of the jobs analysed: each job moves its part quantity along each link of its operations, from the
    /// station of one operation to the station of the next; a connection's intensity is the flow between its two stations.
    /// </summary>
    public sealed partial class TransportationAnalysis
    {
        readonly FactoryDatabase m_database;
        readonly List<ObjectId<Operation>> m_jobs = new List<ObjectId<Operation>>();
        readonly Dictionary<(ObjectId, ObjectId), double> m_flows = new Dictionary<(ObjectId, ObjectId), double>();

        internal TransportationAnalysis(FactoryDatabase database) { m_database = database; }

        public IEnumerable<ObjectId<Operation>> Jobs => m_jobs;

        public bool HaveEverDoneAnalyze { get; private set; }

        public void AddJobs(IEnumerable<ObjectId<Operation>> jobs) => m_jobs.AddRange(jobs.Except(m_jobs).ToList());

        public void ClearJobs()
        {
            m_jobs.Clear();
            m_flows.Clear();
            ClearStationData();
        }

        /// <summary>Forgets the flows found, until the next analysis.</summary>
        public void Initialize() => m_flows.Clear();

        public OptimizationResult Analyze()
        {
            m_flows.Clear();
            using (var tr = m_database.NativeDatabase.TransactionManager.StartTransaction())
            {
                foreach (var job in m_jobs.Where(j => j.IsValid && !j.IsErased))
                {
                    var quantity = job['r'].InputProduct.Quantity;
                    foreach (var op in new OperationInstance(job).Operations)
                    {
                        var key = Stations(op.ObjectId);
                        if (key.HasValue)
                            m_flows[key.Value] = (m_flows.TryGetValue(key.Value, out var flow) ? flow : 0) + quantity;
                    }
                }
                tr.Commit();
            }
            if (ResetInitialValue || m_flows.Count == 0)
                m_largestFlow = 0;
            if (m_flows.Count > 0)
                m_largestFlow = Math.Max(m_largestFlow, m_flows.Values.Max());
            CalculateStationData();
            HaveEverDoneAnalyze = true;
            return CalculateResult();
        }

        /// <summary>
        /// The parts moved along the operation's link to the next one; when normalized, relative to the busiest link since the
        /// analysis was last run with ResetInitialValue.
        /// </summary>
        public double ConnectionIntensity(ObjectId<Operation> operationId, bool normalized)
        {
            var key = Stations(operationId);
            if (!key.HasValue || !m_flows.TryGetValue(key.Value, out var flow)) return 0;
            return normalized ? flow / m_largestFlow : flow;
        }

        /// <summary>The stations an operation's link goes from and to; null when either end has none.</summary>
        static (ObjectId, ObjectId)? Stations(ObjectId<Operation> operationId)
        {
            if (operationId.IsNull || operationId.IsErased) return null;
            var from = operationId.Use(op => op.PrimaryResource);
            var next = operationId.Use(op => op.NextOperation.NextOperation);
            var to = next.IsNull || next.IsErased ? ObjectId<Resource>.Null : next.Use(op => op.PrimaryResource);
            return from.IsNull || to.IsNull ? ((ObjectId, ObjectId)?)null : (from.Id, to.Id);
        }
    }
}
