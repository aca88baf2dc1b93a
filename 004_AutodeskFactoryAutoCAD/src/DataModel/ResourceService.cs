using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Core.DwgResources
{
    /// <summary>
    /// Makes, changes and removes the stations of a drawing: a resource among the children of the resource root, its
    /// entities marked (FACT_RESOURCE extended data) as its geometry, and a base point where its connections meet.
    /// </summary>
    public sealed class ResourceService
    {
        public ResourceService(Database database)
        {
            Database = database;
            FactoryModel = new DrawingModel(database);
        }

        public Database Database { get; }

        public DrawingModel FactoryModel { get; }

        /// <summary>A new station made of the given entities (the first is its primary one), with a base point when one is given.</summary>
        public ResourceInstance CreateResourceInstance(DwgResourceEntityArgs args, string displayName)
        {
            var instance = new ResourceInstance(NewResource(FactoryModel.ModelsContainer, displayName, r => r.PercentUptime = 100));
            UpdateResourceInstance(args, instance, displayName);
            ModelsContainer.OnContainerModified(instance, ModifyCode.Add);
            return instance;
        }

        /// <summary>
        /// Names the station and makes it of the given entities: entities it no longer has lose their mark; a base point given
        /// moves its base point (made when it has none).
        /// </summary>
        public void UpdateResourceInstance(DwgResourceEntityArgs args, ResourceInstance instance, string displayName)
        {
            instance.DisplayName = displayName;
            var basePointId = instance.BasePointId;
            var entityIds = args.EntityIds.Where(id => id != basePointId.Id).Distinct().ToList();
            foreach (var id in instance.Representation2DData.ObjectIds.Where(id => id != basePointId.Id && !entityIds.Contains(id)))
                id.RemoveResourceIdentifier();
            if (args.BasePoint.HasValue)
            {
                if (basePointId.IsNull || basePointId.IsErased)
                    basePointId = NewBasePoint(args.Database, instance, args.BasePoint.Value);
                else
                    basePointId.ForWrite(p => p.Position = args.BasePoint.Value);
            }
            var isPrimary = true;
            foreach (var id in entityIds)
            {
                id.SetResource(instance, isPrimary);
                isPrimary = false;
            }
            var handles = entityIds.Select(id => id.Handle.Value);
            instance.Representation2DData.EntityHandles = basePointId.IsNull || basePointId.IsErased ? handles : new[] { basePointId.Id.Handle.Value }.Concat(handles);
        }

        /// <summary>Takes the station out of the drawing: its entities lose their mark, its base point and resource are erased.</summary>
        public void RemoveResourceInstance(ResourceInstance instance)
        {
            if (instance == null || instance.ObjectId.IsErased) return;
            var basePointId = instance.BasePointId;
            foreach (var id in instance.Representation2DData.ObjectIds.Where(id => id != basePointId.Id))
                id.RemoveResourceIdentifier();
            if (!basePointId.IsNull && !basePointId.IsErased)
                basePointId.ForWrite(p => p.Erase());
            FactoryModel.ModelsContainer.RootResourceInstance.RemoveChild(instance);
        }

        /// <summary>The handle of the station's base point; 0 when the station or its base point is missing.</summary>
        public static long GetBasePointHandle(ObjectId<Resource> resourceId)
        {
            if (resourceId.IsNull || resourceId.IsErased) return 0;
            var basePointId = resourceId.Use(r => r.BasePointId);
            return basePointId.IsNull || basePointId.IsErased ? 0 : basePointId.Id.Handle.Value;
        }

        /// <summary>The handle of the base point among a station's entities; 0 when it has none.</summary>
        public static long GetBasePointHandle(Representation2DData data) => GetBasePointId(data)?.Id.Handle.Value ?? 0;

        /// <summary>The base point among a station's entities; null when it has none.</summary>
        public static ObjectId<BasePoint>? GetBasePointId(Representation2DData data)
        {
            var id = data.ObjectIds.FirstOrDefault(e => e.ObjectClass.Name == "FactBasePoint");
            return id.IsNull ? (ObjectId<BasePoint>?)null : new ObjectId<BasePoint>(id);
        }

        /// <summary>A new resource among the children of the drawing's resource root.</summary>
        internal static ObjectId<Resource> NewResource(ModelsContainer modelsContainer, string displayName, Action<Resource> initialize)
        {
            var resource = ModelsContainer.NewObject<Resource>("FactResource");
            resource.DisplayName = displayName;
            initialize(resource);
            var id = modelsContainer.Add(resource);
            modelsContainer.ResourceRootId.UseForWrite(root => root.AddChild(id['w']));
            return id;
        }

        /// <summary>A base point in model space, marked as the station's primary geometry and as its base point.</summary>
        static ObjectId<BasePoint> NewBasePoint(Database database, ResourceInstance instance, Point3d position)
        {
            var point = ModelsContainer.NewObject<BasePoint>("FactBasePoint");
            point.Position = position;
            ObjectId id;
            using (var tr = database.TransactionManager.StartTransaction())
            {
                id = ((BlockTableRecord)tr.GetObject(database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(point);
                tr.AddNewlyCreatedDBObject(point, true);
                tr.Commit();
            }
            id.SetResource(instance, true);
            DwgResourceIdentifier.AddBasePointIdentifier(id, false);
            return new ObjectId<BasePoint>(id);
        }
    }

    /// <summary>Finds the station an entity is geometry of, and marks entities as a station's geometry.</summary>
    public static class DwgResourceUtilities
    {
        const int HandleCode = 1005;

        public static ResourceInstance GetResourceInstanceFromGeometryId(ModelsContainer modelsContainer, ObjectId id)
        {
            if (id.IsNull || !id.IsValid || id.IsErased) return null;
            using (var tr = id.Database.TransactionManager.StartTransaction())
                return GetResourceInstanceFromGeometry(modelsContainer, tr.GetObject(id, OpenMode.ForRead));
        }

        /// <summary>The station whose geometry the object is (read from the object itself, so an erased one is found too); null when none.</summary>
        public static ResourceInstance GetResourceInstanceFromGeometry(ModelsContainer modelsContainer, DBObject dbObject)
        {
            var handle = dbObject.GetXDataForApplication(DwgResourceIdentifier.ApplicationName)?.AsArray()
                .Where(v => v.TypeCode == HandleCode).Select(v => (string)v.Value).FirstOrDefault();
            ObjectId<Resource> resourceId;
            if (handle != null)
                resourceId = new ObjectId<Resource>(dbObject.Database.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0));
            else
                resourceId = modelsContainer.ResourceRootId.Use(r => r.Children)
                    .FirstOrDefault(r => !r.IsErased && r.Use(s => s.BasePointId).Id == dbObject.ObjectId);
            return resourceId.IsNull || !resourceId.IsValid || resourceId.IsErased || !(resourceId.Id.ObjectClass.Name == "FactResource")
                ? null : new ResourceInstance(resourceId);
        }

        /// <summary>Marks the entity as geometry of the station.</summary>
        public static void SetResource(this ObjectId entityId, ResourceInstance instance, bool isPrimary) =>
            DwgResourceIdentifier.AddResourceIdentifier(entityId, instance.Id, isPrimary);

        /// <summary>The station's entities in the drawing (its base point first).</summary>
        public static IEnumerable<ObjectId> GetAllGeometries(this ResourceInstance instance, Database database) =>
            instance.Representation2DData.ObjectIds.Where(id => id.Database == database);
    }

    /// <summary>A station as entities of a drawing.</summary>
    public sealed class DwgResourceEntity
    {
        public DwgResourceEntity(ResourceInstance resourceInstance, Database database)
        {
            ResourceInstance = resourceInstance;
            Database = database;
        }

        public ResourceInstance ResourceInstance { get; }

        public Database Database { get; }

        /// <summary>The entities a station is drawn with that are still in the drawing (its base point first).</summary>
        public static IEnumerable<ObjectId> GetObjectIdsFromRepresentationData(Representation2DData data) => data.ObjectIds;
    }
}
