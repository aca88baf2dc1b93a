/*
 * Runs a prompt loop that builds a part's path through stations. Execute opens a transaction and a
 * connection line manager, then SelectPaths asks the user again and again to pick a resource. The
 * first pick, or an empty reply, creates a job operation that carries the part with the preferred
 * quantity and batch size, plus a root operation on the picked resource. Each later pick adds an
 * operation on that resource, connected from the previous one. The Path and Reuse keywords give
 * the latest connection an explicit path, either drawn point by point or picked. The loop ends
 * when no resource is picked and no preset station remains; all prompts and picks go through
 * delegates given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Models;
using ModelsContainer = Autodesk.Factory.Models.ModelsContainer;
using ProductInstance = Autodesk.Factory.Models.ProductInstance;
using Operation = Autodesk.Factory.AutoCAD.Models.Operation;

namespace Autodesk.Factory.AutoCAD.Runtime.Requests
{
    public sealed class CreatePartPathRequestArgs
    {
        /// <summary>
        /// A preset station used when nothing is picked; SelectPaths clears it after the first
        /// operation, so it serves at most once.
        /// </summary>
        public ResourceInstance Station { get; set; }
        /// <summary>
        /// Base display name for the job; a unique name is made from it with the document's job
        /// counter.
        /// </summary>
        public string CreatePartPath_Job { get; set; }
        public string DefaultOperationName { get; set; }
    }

    public sealed class CreatePartPathRequest
    {
        private readonly CreatePartPathRequestArgs Args;
        private readonly ProductInstance Part;
        /// <summary>
        /// Receives the current operation, which is null before the first operation exists, and
        /// returns the prompt text.
        /// </summary>
        private readonly Func<OperationInstance, string> GetPromptString;
        private readonly SelectResourceWithTooltipHandler SelectResourceWithTooltip;
        /// <summary>
        /// Returns the next path point, or null to stop adding points.
        /// </summary>
        private readonly Func<FactoryDocument, ObjectId<Polyline>, Point3d?> PickPathPoints;
        private readonly PickExistingPathHandler PickExistingPath;

        /// <summary>
        /// All six arguments are required, and each null throws ArgumentNullException.
        /// </summary>
        public CreatePartPathRequest(
            CreatePartPathRequestArgs args,
            ProductInstance part,
            Func<OperationInstance, string> getPromptString,
            SelectResourceWithTooltipHandler handler,
            Func<FactoryDocument, ObjectId<Polyline>, Point3d?> pickPathPointFun,
            PickExistingPathHandler pickExistingPath)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
            if(part == null)
            {
                throw new ArgumentNullException("part");
            }
            if (getPromptString == null)
            {
                throw new ArgumentNullException("getPromptString");
            }
            if(handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            if (pickPathPointFun == null)
            {
                throw new ArgumentNullException("pickPathPointFun");
            }
            if (pickExistingPath == null)
            {
                throw new ArgumentNullException("pickExistingPath");
            }
            Args = args;
            Part = part;
            GetPromptString = getPromptString;
            SelectResourceWithTooltip = handler;
            PickPathPoints = pickPathPointFun;
            PickExistingPath = pickExistingPath;
        }

        /// <summary>
        /// FactoryDocument and a fresh ConnectionLineManager are set before SelectPaths, which
        /// reads both. If the loop throws, the transaction is disposed without Commit and its
        /// changes are rolled back.
        /// </summary>
        public void Execute(FactoryDocument factoryDoc)
        {
            if (factoryDoc == null)
            {
                throw new ArgumentNullException("factoryDoc");
            }
            FactoryDocument = factoryDoc;
            using (var transaction = factoryDoc.Database.NativeDatabase.TransactionManager.StartTransaction())
            {
                ConnectionLineManager = new ConnectionLineManager(factoryDoc);

                SelectPaths();

                transaction.Commit();
                // ClearTransients is called only after a successful commit.
                ConnectionLineManager.ClearTransients();
            }
        }

        private FactoryDocument m_factoryDoc;
        internal FactoryDocument FactoryDocument
        {
            get { return m_factoryDoc;}
            set{m_factoryDoc = value;}
        }

        /// <summary>
        /// Valid only after Execute has set the document.
        /// </summary>
        internal Editor Editor
        {
            get { return m_factoryDoc.NativeDocument.Editor; }
        }

        private ConnectionLineManager m_connectionLineManager;

        internal ConnectionLineManager ConnectionLineManager
        {
            get { return m_connectionLineManager; }
            set { m_connectionLineManager = value; }
        }

        private void SelectPaths()
        {
            var pickedResources = new List<ResourceInstance>();
            // lastOperation holds the job, currentOperation the most recent operation in the path.
            OperationInstance lastOperation = null, currentOperation = null;
            // Both flags are passed to the selection prompt: isValidSelection turns true once a
            // connection exists, and isExplicitPath when existing explicit paths are found between
            // the last two stations.
            bool isExplicitPath = false;
            bool isValidSelection = false;
            // Candidate connections offered by the Reuse keyword, refreshed after each connected
            // operation.
            IList<ObjectId<Operation>> existedOps = new List<ObjectId<Operation>>();
            while (true)
            {
                var str = GetPromptString(currentOperation);
                PromptEntityResult entityResult;
                ResourceInstance resource = SelectResourceWithTooltip(Editor, str, isValidSelection, isExplicitPath, out entityResult);
                var modelsContainer = CreatePartPathUtility.GetModelsContainer(FactoryDocument);
                bool isJobCreated = false;
                if (lastOperation == null) // first
                {
                    // PromptStatus.None is an empty reply, so pressing Enter at the first prompt
                    // still creates the job and may then use the preset station.
                    if (entityResult.Status == PromptStatus.None || resource != null)
                    {
                        // The job counter is written back so the next job name continues the
                        // numbering.
                        int lastIndex = FactoryDocument.JobIndex;
                        var jobName = CreatePartPathUtility.GetUniqueDisplayName(modelsContainer, Args.CreatePartPath_Job, ref lastIndex);
                        FactoryDocument.JobIndex = lastIndex;
                        
                        lastOperation = new OperationInstance(modelsContainer, jobName);
                        lastOperation.AddInputPart(Part);
                        lastOperation.AddOutputPart(Part);
                        // The job's input product takes quantity and batch size from the
                        // document's operation preferences.
                        lastOperation.ObjectId.UseForWrite<Operation, double>(operation =>
                            operation.InputProduct.Quantity = FactoryDocument.OperationPreferences.PartQuantity);
                        lastOperation.ObjectId.UseForWrite<Operation, int>(operation =>
                            operation.InputProduct.BatchSize = FactoryDocument.OperationPreferences.BatchSize);
                        isJobCreated = true;
                    }
                }
                // Keywords are ignored on the pass that created the job. Path targets the
                // connection that ends at the current operation, through that connection's start
                // operation. It then re-prompts without adding an operation.
                if (!isJobCreated && entityResult.Status == PromptStatus.Keyword && entityResult.StringResult.Equals("Path", StringComparison.OrdinalIgnoreCase))
                {
                    isValidSelection = false;
                    CreatePartPathUtility.CreateExplicitPath(FactoryDocument, currentOperation.PreviousOperation.StartOperationInstance, resource, ConnectionLineManager, PickPathPoints);
                    continue;
                }
                // Reuse offers the connections found at the last station pair and clears both
                // flags before prompting again.
                if (!isJobCreated && entityResult.Status == PromptStatus.Keyword && entityResult.StringResult.Equals("Reuse", StringComparison.OrdinalIgnoreCase))
                {
                    isValidSelection = false;
                    isExplicitPath = false;
                    CreatePartPathUtility.PickExistingExplicitPath(FactoryDocument, currentOperation.PreviousOperation.StartOperationInstance, resource, ConnectionLineManager, PickExistingPath, existedOps);
                    continue;
                }

                // With no pick, the preset station is tried. Example: Enter at the first prompt
                // with a station set creates the job and a root operation on it and clears the
                // station. The next Enter finds no station and ends the loop.
                if (resource == null)
                {
                    resource = Args.Station;
                    if (resource == null || lastOperation == null)
                    {
                        break;
                    }
                }
                OperationInstance newOperation = null;
                int lastOpIndex = FactoryDocument.OperationIndex;
                var operationName = CreatePartPathUtility.GetUniqueDisplayName(modelsContainer, Args.DefaultOperationName, ref lastOpIndex);
                
                FactoryDocument.OperationIndex = lastOpIndex;
                // Later operations are connected from the current one, and then existing
                // explicit-path connections between the previous operation's primary resource and
                // the new resource are looked up.
                if (currentOperation != null)
                {
                    newOperation = CreatePartPathUtility.CreateOperation(FactoryDocument, currentOperation, operationName, resource, ConnectionLineManager, Part);
                    isValidSelection = true;
                    
                    existedOps = OperationUtils.GetExplicitPathConnnectionhBetween2Stations(modelsContainer, 
                        currentOperation.ObjectId.Use(op => op.PrimaryResource),
                        resource.ObjectId
                        );

                    isExplicitPath = existedOps.Any();
                }
                else
                {
                    // The first operation is created as the job's root rather than connected from
                    // another operation.
                    newOperation = lastOperation.CreateRootOperation(operationName);
                    CreatePartPathUtility.AssignResourceAndPart(newOperation, resource, Part);
                }
                newOperation.AddInputPart(Part);
                newOperation.AddOutputPart(Part);
                currentOperation = newOperation;
                pickedResources.Add(resource);
                Args.Station = null;
            }
        }
    }
}
