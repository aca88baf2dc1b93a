using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;

namespace Autodesk.Factory.Models
{
    public sealed partial class ResourceInstance
    {
        public double IdleCostRate
        {
            get { return ObjectId.Use(r => r.IdleCostRate); }
            set { Modify(r => r.IdleCostRate = value); }
        }

        /// <summary>
        /// The resource the station was added to (the drawing's resource root); still known once the station is taken out of it,
        /// and erased with it. Null for the root.
        /// </summary>
        public ResourceInstance ParentInstance
        {
            get
            {
                using (var tr = ObjectId.Database.TransactionManager.StartTransaction())
                {
                    var parent = ((Resource)tr.GetObject(ObjectId, OpenMode.ForRead, true)).Parent;
                    tr.Commit();
                    return parent.IsNull ? null : new ResourceInstance(parent);
                }
            }
        }

        void Modify(Action<Resource> change)
        {
            ObjectId.UseForWrite(change);
            ModelsContainer.OnModified(this, ModifyCode.Edit);
        }
    }

    public sealed partial class ProductInstance
    {
        public string Identifier
        {
            get { return ObjectId.Use(p => ProcessTypes.GetIdentifier(p)); }
            set { ObjectId.UseForWrite(p => ProcessTypes.SetIdentifier(p, value)); }
        }

        public ObjectId<Product>[] Children => ObjectId.Use(p => p.Children);

        public IEnumerable<ProductInstance> ChildInstances => Children.Where(id => !id.IsErased).Select(id => new ProductInstance(null, id)).ToList();

        /// <summary>The product this one is a part of; null for a top product.</summary>
        public ProductInstance ParentInstance
        {
            get
            {
                foreach (var root in new ModelsContainer(ObjectId.Database).ProductRoots.Where(id => !id.IsErased))
                {
                    var found = FindParent(new ProductInstance(null, root));
                    if (found != null) return found;
                }
                return null;
            }
        }

        /// <summary>Takes a part out of this product and erases it.</summary>
        public void RemoveChild(ProductInstance child)
        {
            ModelsContainer.OnContainerModified(child, ModifyCode.Delete);
            if (ObjectId.UseForWrite(p => ProcessTypes.RemoveChild(p, child.ObjectId)) && !child.ObjectId.IsErased)
                child.ObjectId.ForWrite(p => p.Erase());
        }

        ProductInstance FindParent(ProductInstance parent)
        {
            foreach (var child in parent.ChildInstances)
            {
                if (child.Equals(this)) return parent;
                var found = FindParent(child);
                if (found != null) return found;
            }
            return null;
        }
    }

    public sealed partial class OperationInstance
    {
        public double ProcessingTime
        {
            get { return ObjectId.Use(op => op.ProcessingTime); }
            set { ObjectId.UseForWrite(op => op.ProcessingTime = value); }
        }

        public double SetupTime
        {
            get { return ObjectId.Use(op => op.SetupTime); }
            set { ObjectId.UseForWrite(op => op.SetupTime = value); }
        }

        /// <summary>The production rate wanted, in parts per day; null when none is set.</summary>
        public double? DesiredProductionRateUnitPerDay
        {
            get { return Rate(ObjectId.Use(op => op.DesiredProductionRateUnitPerDay)); }
            set { ObjectId.UseForWrite(op => op.DesiredProductionRateUnitPerDay = value ?? 0); }
        }

        /// <summary>The production rate wanted, in parts per minute; null when none is set.</summary>
        public double? DesiredProductionRateUnitPerMin
        {
            get { return Rate(ObjectId.Use(op => op.DesiredProductionRateUnitPerMin)); }
            set { ObjectId.UseForWrite(op => op.DesiredProductionRateUnitPerMin = value ?? 0); }
        }

        /// <summary>The id of the operation's type in the drawing's operation preferences.</summary>
        public Guid OperationType
        {
            get { return ObjectId.Use(op => op.OperationType); }
            set { ObjectId.UseForWrite(op => op.OperationType = value); }
        }

        /// <summary>The name of the operation's type; setting a name no type has leaves the type as it is.</summary>
        public string OperationTypeName
        {
            get { return ProcessTypes.Preferences(ObjectId.Database).Operations.FirstOrDefault(o => o.OperationID == OperationType)?.Name ?? string.Empty; }
            set
            {
                var type = ProcessTypes.Preferences(ObjectId.Database).Operations.FirstOrDefault(o => o.Name == value);
                if (type != null) OperationType = type.OperationID;
            }
        }

        /// <summary>The station the operation runs at, as its resource id.</summary>
        public ObjectId<Resource> PrimaryResource => ObjectId.Use(op => op.PrimaryResource);

        /// <summary>The product entry of the operation: its part, quantity and batch size.</summary>
        public OperationProduct InputPart => ObjectId.Use(op => op.InputProduct);

        /// <summary>A job's first operation; null for an operation or a job without operations.</summary>
        public OperationInstance RootOperationInstance
        {
            get
            {
                var id = ObjectId.Use(op => op.RootOperation);
                return id.IsNull || id.IsErased ? null : new OperationInstance(id);
            }
        }

        /// <summary>The job an operation belongs to; null for a job.</summary>
        public OperationInstance ParentOperationInstance =>
            new ModelsContainer(ObjectId.Database).RootOperationInstances.FirstOrDefault(job => job.Operations.Contains(this));

        /// <summary>
        /// Takes an operation out of this job: the operation before it links on to the one after it (with the link of the
        /// one taken out), and the operation is erased.
        /// </summary>
        public void RemoveChildOperation(OperationInstance child)
        {
            ModelsContainer.OnContainerModified(child, ModifyCode.Deleting);
            var previous = child.ObjectId.Use(op => op.PreviousOperation);
            var next = child.ObjectId.Use(op => op.NextOperation.NextOperation);
            if (previous.IsNull)
                ObjectId.UseForWrite(op => op.RootOperation = next);
            else
                previous.UseForWrite(op => op.NextOperation.NextOperation = next);
            if (!next.IsNull && !next.IsErased)
                next.UseForWrite(op => op.PreviousOperation = previous);
            ModelsContainer.OnContainerModified(child, ModifyCode.Erase);
            child.ObjectId.ForWrite(op => op.Erase());
            ModelsContainer.OnContainerModified(child, ModifyCode.Deleted);
        }

        static double? Rate(double value) => value > 0 ? value : (double?)null;
    }
}
