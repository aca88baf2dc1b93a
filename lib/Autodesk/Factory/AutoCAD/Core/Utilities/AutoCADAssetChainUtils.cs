using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.AssetChaining;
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

        static string Route(Transaction tr, DBObject polyline)
        {
            if (polyline.ExtensionDictionary.IsNull) return null;
            var dictionary = (DBDictionary)tr.GetObject(polyline.ExtensionDictionary, OpenMode.ForRead);
            return dictionary.Contains(RouteKey) ? ((Xrecord)tr.GetObject(dictionary.GetAt(RouteKey), OpenMode.ForRead)).Data.AsArray()[0].Value as string : null;
        }
    }
}
