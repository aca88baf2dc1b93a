using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;

namespace Autodesk.Factory.Models
{
    /// <summary>An object of the model seen through its id: equal to any other view of the same object.</summary>
    public abstract class FactoryObject<T> : FactoryObject where T : AutoCAD.Models.Object
    {
        protected FactoryObject(ObjectId<T> id) { ObjectId = id; }

        public new ObjectId<T> ObjectId { get; }

        public override ObjectId Id => ObjectId.Id;

        public override string DisplayName
        {
            get { return ObjectId.Use(o => o.DisplayName); }
            set
            {
                ObjectId.UseForWrite(o => o.DisplayName = value);
                ModelsContainer.OnRenamed(this);
            }
        }

        /// <summary>Equal to a view of the same object, and to the object's id.</summary>
        public override bool Equals(object obj) =>
            obj is FactoryObject<T> other ? other.ObjectId == ObjectId : obj is ObjectId<T> id && id == ObjectId;

        public override int GetHashCode() => ObjectId.GetHashCode();
    }

    /// <summary>A station: a resource with the entities it is drawn with and its base point.</summary>
    public sealed partial class ResourceInstance : FactoryObject<Resource>
    {
        public ResourceInstance(ObjectId<Resource> id) : base(id) { }

        /// <summary>A copy of a station (its rates) under a new name, added to the drawing's stations; it has no geometry yet.</summary>
        public ResourceInstance(ModelsContainer modelsContainer, ResourceInstance source, string displayName)
            : this(ResourceService.NewResource(modelsContainer, displayName, r => source.ObjectId.Use(s =>
            {
                r.SetupCostRate = s.SetupCostRate;
                r.ProcessingCostRate = s.ProcessingCostRate;
                r.IdleCostRate = s.IdleCostRate;
                r.EnergyConsumptionRate = s.EnergyConsumptionRate;
                r.PercentUptime = s.PercentUptime;
            })))
        {
        }

        public string Identifier
        {
            get { return ObjectId.Use(r => r.Identifier); }
            set { ObjectId.UseForWrite(r => r.Identifier = value); }
        }

        /// <summary>The class of the resource's object.</summary>
        public RXClass Class => Id.ObjectClass;

        public double SetupCostRate
        {
            get { return ObjectId.Use(r => r.SetupCostRate); }
            set { Modify(r => r.SetupCostRate = value); }
        }

        public double ProcessingCostRate
        {
            get { return ObjectId.Use(r => r.ProcessingCostRate); }
            set { Modify(r => r.ProcessingCostRate = value); }
        }

        public double EnergyConsumptionRate
        {
            get { return ObjectId.Use(r => r.EnergyConsumptionRate); }
            set { Modify(r => r.EnergyConsumptionRate = value); }
        }

        public double PercentUptime
        {
            get { return ObjectId.Use(r => r.PercentUptime); }
            set { Modify(r => r.PercentUptime = value); }
        }

        public ObjectId<BasePoint> BasePointId => ObjectId.Use(r => r.BasePointId);

        /// <summary>Where the station's connections start and end; null without a base point.</summary>
        public Point3d? BasePoint => BasePointId.GetNullableBasePoint();

        public Representation2DData Representation2DData => new Representation2DData(ObjectId);

        public IEnumerable<ResourceInstance> ChildInstances => ObjectId.Use(r => r.Children).Select(id => new ResourceInstance(id)).ToList();

        /// <summary>Takes a station out of the drawing's stations and erases its resource; nothing for a station taken out already.</summary>
        public void RemoveChild(ResourceInstance child)
        {
            if (!ObjectId.Use(r => r.Children).Contains(child.ObjectId)) return;
            ModelsContainer.OnContainerModified(child, ModifyCode.Delete);
            if (!ObjectId.UseForWrite(r => r.RemoveChild(child.ObjectId)) || child.ObjectId.IsErased) return;
            ModelsContainer.OnContainerModified(child, ModifyCode.Deleted);
            child.ObjectId.ForWrite(r => r.Erase());
            ModelsContainer.OnContainerModified(child, ModifyCode.Erased);
        }
    }

    /// <summary>The entities a station is drawn with (its base point first), kept by their handles.</summary>
    public sealed class Representation2DData
    {
        readonly ObjectId<Resource> m_resource;

        public Representation2DData(ObjectId<Resource> resource) { m_resource = resource; }

        /// <summary>The handle of the station's base point; 0 when it has none.</summary>
        public long BasePointHandle => ResourceService.GetBasePointHandle(this);

        public IEnumerable<ObjectId> ObjectIds => m_resource.Use(r => r.Entities).Where(id => id.IsValid && !id.IsErased).ToList();

        public IEnumerable<long> EntityHandles
        {
            get { return m_resource.Use(r => r.Entities).Select(id => id.Handle.Value).ToList(); }
            set
            {
                var db = m_resource.Database;
                m_resource.UseForWrite(r => r.Entities = value.Select(h => db.GetObjectId(false, new Handle(h), 0)).ToArray());
            }
        }
    }

    /// <summary>A product (part) of the drawing.</summary>
    public sealed partial class ProductInstance : FactoryObject<Product>
    {
        public ProductInstance(ModelsContainer modelsContainer, ObjectId<Product> id) : base(id) { }
    }

    /// <summary>
    /// A job (an operation kept among the container's operation roots, with the parts it makes) or one of its operations: a
    /// job's first operation is its root operation, each operation links to the next one.
    /// </summary>
    public sealed partial class OperationInstance : FactoryObject<Operation>
    {
        public OperationInstance(ObjectId<Operation> id) : base(id) { }

        /// <summary>A new job of the drawing.</summary>
        public OperationInstance(ModelsContainer modelsContainer, string displayName) : base(New(modelsContainer, displayName))
        {
            modelsContainer.ObjectId.UseForWrite(c => c.AddOperationRoot(ObjectId['w']));
            ModelsContainer.OnContainerModified(this, ModifyCode.Created);
        }

        /// <summary>The link to the next operation; null when the operation was not linked.</summary>
        public OperationConnection NextOperation => ObjectId.Use(op => op.NextOperation.NextOperation.IsNull ? null : op.NextOperation);

        /// <summary>The link that leads to this operation; null for a job and a job's first operation.</summary>
        public OperationConnection PreviousOperation
        {
            get
            {
                var previous = ObjectId.Use(op => op.PreviousOperation);
                return previous.IsNull ? null : previous.Use(op => op.NextOperation);
            }
        }

        public ResourceInstance PrimaryResourceInstance
        {
            get
            {
                var id = ObjectId.Use(op => op.PrimaryResource);
                return id.IsNull || id.IsErased ? null : new ResourceInstance(id);
            }
            set
            {
                ObjectId.UseForWrite(op => op.PrimaryResource = value?.ObjectId ?? ObjectId<Resource>.Null);
                ModelsContainer.OnModified(this, ModifyCode.Edit);
                if (value != null) ModelsContainer.OnConnectionModified(value, ModifyCode.Edit);
            }
        }

        /// <summary>A job's operations in the order the parts go through them.</summary>
        public IEnumerable<OperationInstance> Operations
        {
            get
            {
                for (var id = ObjectId.Use(op => op.RootOperation); !id.IsNull && !id.IsErased; id = id.Use(op => op.NextOperation.NextOperation))
                    yield return new OperationInstance(id);
            }
        }

        public void AddInputPart(ProductInstance part) => ObjectId.UseForWrite(op => op.AddInputPart(part.ObjectId));

        public void AddOutputPart(ProductInstance part) => ObjectId.UseForWrite(op => op.AddOutputPart(part.ObjectId));

        /// <summary>Makes the first operation of this job.</summary>
        public OperationInstance CreateRootOperation(string displayName)
        {
            var root = new OperationInstance(New(new ModelsContainer(ObjectId.Database), displayName));
            ObjectId.UseForWrite(op => op.RootOperation = root.ObjectId);
            ModelsContainer.OnContainerModified(root, ModifyCode.Posted);
            return root;
        }

        /// <summary>
        /// Makes a new operation that this one links to; an operation this one linked to before now follows the new one
        /// (with the old link's path).
        /// </summary>
        public OperationConnection ConnectTo(string displayName, bool isBidirectional)
        {
            var added = New(new ModelsContainer(ObjectId.Database), displayName);
            ObjectId.UseForWrite(op =>
            {
                var link = op.NextOperation;
                var next = added['w'];
                if (!link.NextOperation.IsNull)
                {
                    next.NextOperation.NextOperation = link.NextOperation;
                    next.NextOperation.PathMode = link.PathMode;
                    next.NextOperation.ExplicitPath = link.ExplicitPath;
                    link.NextOperation['w'].PreviousOperation = added;
                }
                next.PreviousOperation = ObjectId;
                link.NextOperation = added;
                link.PathMode = ConnectionMode.Direct;
                link.ExplicitPath = ObjectId<Polyline>.Null;
                link.IsBidirectional = isBidirectional;
            });
            var operation = new OperationInstance(added);
            ModelsContainer.OnContainerModified(operation, ModifyCode.Posted);
            ModelsContainer.OnModified(operation, ModifyCode.Edit);
            return NextOperation;
        }

        static ObjectId<Operation> New(ModelsContainer modelsContainer, string displayName)
        {
            var operation = ModelsContainer.NewObject<Operation>("FactOperation");
            operation.DisplayName = displayName;
            return modelsContainer.Add(operation);
        }
    }
}
