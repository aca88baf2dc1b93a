using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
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

        /// <summary>Writes the stations (with their identifiers and rates) and the jobs with their operations to an XML file.</summary>
        public void SaveModel(string fileName)
        {
            var container = ModelsContainer;
            using (var tr = m_database.TransactionManager.StartTransaction())
            {
                var stations = container.RootResourceInstance.ChildInstances.Select(s => new XElement("Station",
                    new XElement("Identifier", s.Identifier), new XElement("Name", s.DisplayName),
                    new XElement("SetupCostRate", s.SetupCostRate), new XElement("ProcessingCostRate", s.ProcessingCostRate),
                    new XElement("EnergyConsumptionRate", s.EnergyConsumptionRate), new XElement("PercentUptime", s.PercentUptime)));
                // A job is its root operation (IsRoot by default), followed by its operations, each linked from the one before.
                var jobs = container.OperationRoots.SelectMany(job => new[] { new XElement("Operation", new XElement("Name", job['r'].DisplayName)) }.Concat(
                    new OperationInstance(job).Operations.Select(op => new XElement("Operation", new XElement("Name", op.DisplayName),
                        new XElement("IsRoot", false), new XElement("Station", op.PrimaryResourceInstance?.Identifier ?? "")))));
                new XDocument(new XElement("FactoryModel", new XElement("Stations", stations), new XElement("Jobs", jobs))).Save(fileName);
                tr.Commit();
            }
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
