using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models.API;

namespace Autodesk.Factory.Models
{
    /// <summary>
    /// The changes of a drawing's model, reported by the members that make them. The handlers are kept per drawing, so
    /// every models container of the drawing (one is made again after an undo) reports to the same handlers.
    /// </summary>
    public sealed partial class ModelsContainer
    {
        sealed class Handlers
        {
            public EventHandler<ObjectModifiedEventArgs<FactoryObject>> FactoryObjectRenamed;
            public EventHandler<ObjectContainerModifiedEventArgs<OperationInstance>> OperationInstanceContainerModified;
            public EventHandler<ObjectModifiedEventArgs<OperationInstance>> OperationInstanceModified;
            public EventHandler<ObjectContainerModifiedEventArgs<ProductInstance>> ProductInstanceContainerModified;
            public EventHandler<ObjectContainerModifiedEventArgs<ResourceInstance>> ResourceInstanceContainerModified;
            public EventHandler<ObjectModifiedEventArgs<ResourceInstance>> ResourceInstanceModified;
            public EventHandler<ConnectionModifiedEventArgs<ResourceInstance>> ResourceConnectionModified;
        }

        static readonly ConditionalWeakTable<Database, Handlers> s_handlers = new ConditionalWeakTable<Database, Handlers>();

        static Handlers Of(Database database) => s_handlers.GetOrCreateValue(database);

        /// <summary>A factory object (station, job, operation, product) was given a new name.</summary>
        public event EventHandler<ObjectModifiedEventArgs<FactoryObject>> FactoryObjectRenamed
        {
            add { Of(Database).FactoryObjectRenamed += value; }
            remove { Of(Database).FactoryObjectRenamed -= value; }
        }

        /// <summary>A job or operation was made (Created, Posted), moved in its job (Repositioned) or taken out (Deleting, Erase, Deleted).</summary>
        public event EventHandler<ObjectContainerModifiedEventArgs<OperationInstance>> OperationInstanceContainerModified
        {
            add { Of(Database).OperationInstanceContainerModified += value; }
            remove { Of(Database).OperationInstanceContainerModified -= value; }
        }

        /// <summary>An operation's station, parts or links changed.</summary>
        public event EventHandler<ObjectModifiedEventArgs<OperationInstance>> OperationInstanceModified
        {
            add { Of(Database).OperationInstanceModified += value; }
            remove { Of(Database).OperationInstanceModified -= value; }
        }

        /// <summary>A product was made (Create) or taken out (Delete).</summary>
        public event EventHandler<ObjectContainerModifiedEventArgs<ProductInstance>> ProductInstanceContainerModified
        {
            add { Of(Database).ProductInstanceContainerModified += value; }
            remove { Of(Database).ProductInstanceContainerModified -= value; }
        }

        /// <summary>A station was made (Add) or taken out (Delete before, Deleted after, Erased once erased).</summary>
        public event EventHandler<ObjectContainerModifiedEventArgs<ResourceInstance>> ResourceInstanceContainerModified
        {
            add { Of(Database).ResourceInstanceContainerModified += value; }
            remove { Of(Database).ResourceInstanceContainerModified -= value; }
        }

        /// <summary>A station's values changed.</summary>
        public event EventHandler<ObjectModifiedEventArgs<ResourceInstance>> ResourceInstanceModified
        {
            add { Of(Database).ResourceInstanceModified += value; }
            remove { Of(Database).ResourceInstanceModified -= value; }
        }

        /// <summary>An operation at a station was linked or given the station.</summary>
        public event EventHandler<ConnectionModifiedEventArgs<ResourceInstance>> ResourceConnectionModified
        {
            add { Of(Database).ResourceConnectionModified += value; }
            remove { Of(Database).ResourceConnectionModified -= value; }
        }

        internal static void OnRenamed(FactoryObject renamed) =>
            Of(renamed.Id.Database).FactoryObjectRenamed?.Invoke(new ModelsContainer(renamed.Id.Database), new ObjectModifiedEventArgs<FactoryObject>(renamed, ModifyCode.Edit));

        internal static void OnContainerModified(OperationInstance operation, ModifyCode code) =>
            Of(operation.Id.Database).OperationInstanceContainerModified?.Invoke(new ModelsContainer(operation.Id.Database), new ObjectContainerModifiedEventArgs<OperationInstance>(operation, code));

        internal static void OnModified(OperationInstance operation, ModifyCode code) =>
            Of(operation.Id.Database).OperationInstanceModified?.Invoke(new ModelsContainer(operation.Id.Database), new ObjectModifiedEventArgs<OperationInstance>(operation, code));

        internal static void OnContainerModified(ProductInstance product, ModifyCode code) =>
            Of(product.Id.Database).ProductInstanceContainerModified?.Invoke(new ModelsContainer(product.Id.Database), new ObjectContainerModifiedEventArgs<ProductInstance>(product, code));

        internal static void OnContainerModified(ResourceInstance resource, ModifyCode code) =>
            Of(resource.Id.Database).ResourceInstanceContainerModified?.Invoke(new ModelsContainer(resource.Id.Database), new ObjectContainerModifiedEventArgs<ResourceInstance>(resource, code));

        internal static void OnModified(ResourceInstance resource, ModifyCode code) =>
            Of(resource.Id.Database).ResourceInstanceModified?.Invoke(new ModelsContainer(resource.Id.Database), new ObjectModifiedEventArgs<ResourceInstance>(resource, code));

        internal static void OnConnectionModified(ResourceInstance resource, ModifyCode code) =>
            Of(resource.Id.Database).ResourceConnectionModified?.Invoke(new ModelsContainer(resource.Id.Database), new ConnectionModifiedEventArgs<ResourceInstance>(resource, code));

        /// <summary>The drawing's models container, made when the drawing has none.</summary>
        public static ModelsContainer Create(Database database) => new ModelsContainer(database);

        /// <summary>The jobs of the drawing.</summary>
        public IEnumerable<OperationInstance> RootOperationInstances => OperationRoots.Select(id => new OperationInstance(id)).ToList();

        /// <summary>The station of a resource id or of an entity it is drawn with; null when it is none.</summary>
        public ResourceInstance FindResourceInstance(ObjectId id)
        {
            if (id.IsNull || !id.IsValid || id.IsErased) return null;
            if (id.ObjectClass.Name == "FactResource")
                return RootResourceInstance.ChildInstances.FirstOrDefault(r => r.Id == id);
            return AutoCAD.Core.DwgResources.DwgResourceUtilities.GetResourceInstanceFromGeometryId(this, id);
        }

        /// <summary>Takes a job out of the drawing's jobs and erases it with its operations.</summary>
        public void RemoveRootOperation(OperationInstance job)
        {
            OnContainerModified(job, ModifyCode.Deleting);
            var operations = job.Operations.ToList();
            ObjectId.UseForWrite(c => c.RemoveOperationRoot(job.ObjectId));
            foreach (var op in operations.Concat(new[] { job }).Where(o => !o.ObjectId.IsErased))
            {
                OnContainerModified(op, ModifyCode.Erase);
                op.ObjectId.ForWrite(o => o.Erase());
            }
            OnContainerModified(job, ModifyCode.Deleted);
        }

        /// <summary>Takes a top product out of the drawing's products and erases it.</summary>
        public void RemoveRootProductInstance(ProductInstance product)
        {
            OnContainerModified(product, ModifyCode.Delete);
            ObjectId.UseForWrite(c => c.RemoveProductRoot(product.ObjectId));
            if (!product.ObjectId.IsErased) product.ObjectId.ForWrite(p => p.Erase());
        }
    }
}
