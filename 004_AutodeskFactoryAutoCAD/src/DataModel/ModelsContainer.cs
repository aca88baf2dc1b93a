using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Models.RealDWG.Core;
using Operation = Autodesk.Factory.AutoCAD.Models.Operation;
using CadHost;

namespace Autodesk.Factory.Models
{
    /// <summary>How parts travel along a link: straight, along the network, or along a polyline of their own.</summary>
    public enum ConnectionPathMode { Direct, Path, Network, Polyline, ExplicitPath }

    /// <summary>The factory model of a drawing: its models container, made when first asked for.</summary>
    public sealed class DrawingModel
    {
        readonly Database m_database;
        ModelsContainer m_container;

        public DrawingModel(Database database) { m_database = database; }

        public ModelsContainer ModelsContainer
        {
            get
            {
                // A container whose making was undone (or erased) is made again.
                if (m_container == null || !m_container.ObjectId.IsValid || m_container.ObjectId.IsErased)
                    m_container = new ModelsContainer(m_database);
                return m_container;
            }
        }

        public ObjectId<Container> ContainerId => ModelsContainer.ObjectId;

        /// <summary>
        /// Writes the model as FACT_ImportData reads it (Factory.xsd): the stations with their identifiers, rates, base points and
        /// sizes; the products, each after its parent; the jobs, each followed by its operations, each operation with the values
        /// of the link that leaves it.
        /// </summary>
        public void SaveModel(string fileName)
        {
            var container = ModelsContainer;
            using (var tr = m_database.TransactionManager.StartTransaction())
            {
                var stations = container.RootResourceInstance.ChildInstances.Select(s => new XElement("Station",
                    new XElement("Identifier", s.Identifier), new XElement("Name", s.DisplayName),
                    new XElement("SetupCostRate", s.SetupCostRate), new XElement("ProcessingCostRate", s.ProcessingCostRate),
                    new XElement("IdleCostRate", s.IdleCostRate), new XElement("EnergyConsumptionRate", s.EnergyConsumptionRate),
                    new XElement("PercentUptime", s.PercentUptime),
                    s.BasePoint is Point3d p ? new XElement("BasePoint", Join(",", p.X, p.Y, p.Z)) : null, Size(s)));
                var products = container.ProductRoots.SelectMany(id => WithParts(new ProductInstance(container, id))).Select(p => new XElement("Product",
                    new XElement("Name", p.DisplayName), new XElement("Identifier", p.Identifier),
                    p.ParentInstance is ProductInstance parent ? new XElement("Parent", parent.DisplayName) : null));
                var jobs = container.OperationRoots.Select(id => new OperationInstance(id))
                    .SelectMany(job => new[] { Element(job, true) }.Concat(job.Operations.Select(op => Element(op, false))));
                new XDocument(new XElement("FactoryModel", new XElement("Stations", stations), new XElement("Products", products),
                    new XElement("Jobs", jobs))).Save(fileName);
                tr.Commit();
            }
        }

        static string Join(string separator, params double[] values) => string.Join(separator, values.Select(XmlConvert.ToString));

        static IEnumerable<ProductInstance> WithParts(ProductInstance product) => new[] { product }.Concat(product.ChildInstances.SelectMany(WithParts));

        /// <summary>The station's size, length x width x height of the box around its entities other than its base point; null without them.</summary>
        static XElement Size(ResourceInstance station)
        {
            var corners = station.Representation2DData.ObjectIds.Where(id => id != station.BasePointId.Id)
                .Select(id => ((Entity)id.GetObject(OpenMode.ForRead)).Bounds).Where(b => b.HasValue).SelectMany(b => new[] { b.Value.MinPoint, b.Value.MaxPoint }).ToList();
            if (corners.Count == 0) return null;
            return new XElement("Size", Join("x", corners.Max(c => c.X) - corners.Min(c => c.X), corners.Max(c => c.Y) - corners.Min(c => c.Y),
                corners.Max(c => c.Z) - corners.Min(c => c.Z)));
        }

        /// <summary>A job or operation: its part, times, rates, type and station, and the link to the next operation when it has one.</summary>
        static XElement Element(OperationInstance op, bool isJob)
        {
            var input = op.InputPart;
            var link = op.NextOperation;
            return new XElement("Operation", new XElement("Name", op.DisplayName), new XElement("IsRoot", isJob),
                input.Part is ProductInstance part ? new XElement("Part", part.PathName) : null,
                new XElement("Quantity", (int)input.Quantity), new XElement("BatchSize", input.BatchSize),
                op.DesiredProductionRateUnitPerMin is double perMinute ? new XElement("DesiredProductionRateUnitPerMin", perMinute) : null,
                op.DesiredProductionRateUnitPerDay is double perDay ? new XElement("DesiredProductionRateUnitPerDay", perDay) : null,
                new XElement("Station", op.PrimaryResourceInstance?.Identifier ?? ""), new XElement("OperationType", op.OperationTypeName),
                new XElement("ProcessingTime", op.ProcessingTime), new XElement("SetupTime", op.SetupTime),
                link == null ? null : new[] { new XElement("TransportationType", link.TransportationTypeName), new XElement("Speed", link.Speed),
                    new XElement("CostRate", link.CostRate), new XElement("LoadTime", link.LoadTime), new XElement("UnloadTime", link.UnloadTime),
                    new XElement("IsBidirectional", link.IsBidirectional), new XElement("IsContinuous", link.IsContinuous) });
        }
    }

    /// <summary>
    /// The drawing's container of the factory model, kept in the named objects dictionary under FACT_MODELS_CONTAINER; the
    /// objects of the model (stations, jobs, operations, products) are kept in its extension dictionary.
    /// </summary>
    public sealed partial class ModelsContainer
    {
        ResourcePreferences m_resourcePreferences;
        OperationPreferences m_operationPreferences;

        public ModelsContainer(Database database)
        {
            Database = database;
            using (var tr = database.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                if (FactoryDWGModel.HasModelsContainer(database))
                    ObjectId = new ObjectId<Container>(nod.GetAt(FactoryDWGModel.ModelsContainerKey));
                else
                {
                    var container = NewObject<Container>("FactContainer");
                    nod.UpgradeOpen();
                    ObjectId = new ObjectId<Container>(nod.SetAt(FactoryDWGModel.ModelsContainerKey, container));
                    tr.AddNewlyCreatedDBObject(container, true);
                    container.Initialize();
                    container.ResourceRootId = Add(NewObject<Resource>("FactResource"));
                }
                tr.Commit();
            }
        }

        public Database Database { get; }

        public ObjectId<Container> ObjectId { get; }

        public ObjectId<Resource> ResourceRootId => ObjectId.Use(c => c.ResourceRootId);

        public ResourceInstance RootResourceInstance => new ResourceInstance(ResourceRootId);

        public ObjectId<Operation>[] OperationRoots => ObjectId.Use(c => c.OperationRoots);

        public ObjectId<Product>[] ProductRoots => ObjectId.Use(c => c.ProductRoots);

        /// <summary>The jobs, each followed by its operations in the order the parts go through them.</summary>
        public IEnumerable<OperationInstance> OperationInstanceList =>
            OperationRoots.Select(id => new OperationInstance(id)).SelectMany(job => new[] { job }.Concat(job.Operations)).ToList();

        public ResourcePreferences ResourcePreferences
        {
            get { return m_resourcePreferences ?? (m_resourcePreferences = FactoryPreferences.CreateInstance<ResourcePreferences>(Database)); }
            set { m_resourcePreferences = value; value.Save(); }
        }

        public OperationPreferences OperationPreferences
        {
            get { return m_operationPreferences ?? (m_operationPreferences = FactoryPreferences.CreateInstance<OperationPreferences>(Database)); }
            set { m_operationPreferences = value; value.Save(); }
        }

        /// <summary>Drops the preferences read, so the next use reads what is now saved in the drawing.</summary>
        public void UpdateFactoryPreferences()
        {
            m_resourcePreferences = null;
            m_operationPreferences = null;
        }

        /// <summary>A new object of a native class of part 004, not yet in a database.</summary>
        internal static T NewObject<T>(string className) where T : DBObject =>
            (T)RXObject.Create(NativeObjects.Add(NativeObjects.Create(className)), true);

        /// <summary>Makes a new object of the model database-resident, kept by the container.</summary>
        internal ObjectId<T> Add<T>(T obj) where T : DBObject
        {
            using (var tr = Database.TransactionManager.StartTransaction())
            {
                var container = (Container)tr.GetObject(ObjectId, OpenMode.ForRead);
                if (container.ExtensionDictionary.IsNull)
                {
                    container.UpgradeOpen();
                    container.CreateExtensionDictionary();
                }
                var objects = (DBDictionary)tr.GetObject(container.ExtensionDictionary, OpenMode.ForWrite);
                var id = objects.SetAt(Guid.NewGuid().ToString("N"), obj);
                tr.AddNewlyCreatedDBObject(obj, true);
                tr.Commit();
                return new ObjectId<T>(id);
            }
        }
    }
}
