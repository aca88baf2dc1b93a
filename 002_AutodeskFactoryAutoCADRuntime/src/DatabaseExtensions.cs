/*
 * Lets a drawing database or an object id reach the ResourceService of the document that owns it.
 * Object ids, plain or typed, can also reach the factory resource instance their geometry belongs
 * to.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.DwgResources;

namespace Autodesk.Factory.AutoCAD.Runtime
{
	public static class DatabaseExtensions
	{
		public static ResourceService ResourceService(this Database database)
		{
			if (database == null)
			{
				throw new ArgumentNullException("database");
			}
			
			// A database that is not open as a document has no document here, and
			// InvalidOperationException follows.
			Document doc = Application.DocumentManager.GetDocument(database);
			if (doc == null)
			{
				throw new InvalidOperationException();
			}
			
			return doc.ResourceService();
		}
		
		public static ResourceService ResourceService(this ObjectId id)
		{
			if (id.IsNull)
			{
				throw new ArgumentNullException("id");
			}
			
			return id.Database.ResourceService();
		}

		public static Autodesk.Factory.Models.ResourceInstance ResourceInstance(this ObjectId id)
		{
			var service = id.ResourceService();
			// Searches the models container for the instance whose geometry has this id.
			return DwgResourceUtilities.GetResourceInstanceFromGeometryId(service.FactoryModel.ModelsContainer, id);
		}
		
		public static Autodesk.Factory.Models.ResourceInstance ResourceInstance<TDBObject>(this Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<TDBObject> id) where TDBObject : DBObject
		{
			return id.Id.ResourceInstance();
		}
	}
}
