using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.AssetChaining;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    /// <summary>The route of an asset chain kept on its polyline: an xrecord FACT_ROUTE in the polyline's extension dictionary holding the route (XML).</summary>
    public static class AutoCADAssetChainUtils
    {
        public const string RouteKey = "FACT_ROUTE";

        public static void AddRouteIntelligenceToPolyline(ObjectId polylineId, ChainRouteDescriptor route)
        {
            using (var tr = polylineId.Database.TransactionManager.StartTransaction())
            {
                var polyline = tr.GetObject(polylineId, OpenMode.ForWrite);
                if (polyline.ExtensionDictionary.IsNull) polyline.CreateExtensionDictionary();
                var dictionary = (DBDictionary)tr.GetObject(polyline.ExtensionDictionary, OpenMode.ForWrite);
                var data = new ResultBuffer(new TypedValue(1, SerializableUtil.SerializeToString(route)));
                if (dictionary.Contains(RouteKey))
                    ((Xrecord)tr.GetObject(dictionary.GetAt(RouteKey), OpenMode.ForWrite)).Data = data;
                else
                {
                    var record = new Xrecord { Data = data };
                    dictionary.SetAt(RouteKey, record);
                    tr.AddNewlyCreatedDBObject(record, true);
                }
                tr.Commit();
            }
        }

        public static bool HasRouteIntelligence(this ObjectId id)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
                return Route(tr, tr.GetObject(id, OpenMode.ForRead)) != null;
        }

        /// <summary>The route of an asset chain polyline; null for a polyline that is none.</summary>
        public static ChainRouteDescriptor GetRouteIntelligence(Polyline polyline)
        {
            using (var tr = polyline.Database.TransactionManager.StartTransaction())
            {
                var text = Route(tr, polyline);
                return text == null ? null : SerializableUtil.DeserializeFromString<ChainRouteDescriptor>(text);
            }
        }

        /// <summary>Closes the asset chain polyline (its last vertex joined to its first).</summary>
        public static void CloseAssetChain(ObjectId polylineId)
        {
            using (var tr = polylineId.Database.TransactionManager.StartTransaction())
            {
                ((Polyline)tr.GetObject(polylineId, OpenMode.ForWrite)).Closed = true;
                tr.Commit();
            }
        }

        /// <summary>The asset chains of the drawing's model space.</summary>
        public static Collection<ObjectId> GetAllAssetChains(Database database)
        {
            using (var tr = database.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
                return new Collection<ObjectId>(modelSpace.Cast<ObjectId>()
                    .Where(id => tr.GetObject(id, OpenMode.ForRead) is Polyline polyline && Route(tr, polyline) != null).ToList());
            }
        }

        /// <summary>Converts all the asset chains of the drawing (<see cref="ConvertAssetChains(Database, IEnumerable{ObjectId}, out IList{string})"/>).</summary>
        public static bool ConvertAssetChains(Database database) => ConvertAssetChains(database, GetAllAssetChains(database), out _);

        /// <summary>
        /// Turns the asset chains into plain polylines: each loses its route. A chain whose families (its chain family and
        /// those of its segment variants) the library no longer holds is left as it is, and its name is among the missing
        /// ones. Whether every chain was converted.
        /// </summary>
        public static bool ConvertAssetChains(Database database, IEnumerable<ObjectId> assetChainIds, out IList<string> missingEquipTags)
        {
            var missing = new List<string>();
            using (var tr = database.TransactionManager.StartTransaction())
            {
                foreach (var id in assetChainIds)
                {
                    var polyline = tr.GetObject(id, OpenMode.ForRead);
                    var text = Route(tr, polyline);
                    if (text == null) continue;
                    var route = SerializableUtil.DeserializeFromString<ChainRouteDescriptor>(text);
                    var familyIds = new[] { route.AssetChainFamilyId }.Concat(route.AssetVariants.Select(v => v.FamilyId));
                    if (familyIds.Any(familyId => FactoryCore.AssetDataService.SearchResult(familyId) == null))
                    {
                        missing.Add(route.Name);
                        continue;
                    }
                    var dictionary = (DBDictionary)tr.GetObject(polyline.ExtensionDictionary, OpenMode.ForWrite);
                    tr.GetObject(dictionary.Remove(RouteKey), OpenMode.ForWrite).Erase();
                }
                tr.Commit();
            }
            missingEquipTags = missing.Distinct().ToList();
            return missing.Count == 0;
        }

        static string Route(Transaction tr, DBObject polyline)
        {
            if (polyline.ExtensionDictionary.IsNull) return null;
            var dictionary = (DBDictionary)tr.GetObject(polyline.ExtensionDictionary, OpenMode.ForRead);
            return dictionary.Contains(RouteKey) ? ((Xrecord)tr.GetObject(dictionary.GetAt(RouteKey), OpenMode.ForRead)).Data.AsArray()[0].Value as string : null;
        }
    }
}
