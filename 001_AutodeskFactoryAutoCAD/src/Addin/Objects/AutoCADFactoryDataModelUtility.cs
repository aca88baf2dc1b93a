/*
 * Every public method works inside its own transaction on the drawing's database, taken from the
 * layout cast to Database or from the instance's object id, and commits it at the end. Reading
 * goes through the layer and asset instance handlers, which turn records into models. Updating
 * writes the named layers first and then the asset instances, in one transaction, so they are kept
 * or lost together. GetObjectId lets callers pass either an ObjectId or a BlockReference.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.DataModel;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.FactoryHost;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// The factory data model of the host's drawings: a drawing's layers and the asset instances of its model space
    /// as a factory model, and back. An asset instance is given as its object id or its block reference.
    /// </summary>
    public partial class AutoCADFactoryDataModelUtility : IFactoryDataModelUtility
    {
        /// <summary>
        /// One handler of each kind is made with the utility and used by all its calls.
        /// </summary>
        private readonly LayerHandler m_layerHandler = new LayerHandler();
        private readonly AssetInstanceHandler m_assetInstanceHandler = new AssetInstanceHandler();

        public FactoryModel GetFactoryModelFromCADLayout(object cadLayout, DomainType domain)
        {
            // A layout that is not a Database throws InvalidCastException here.
            var database = (Database)cadLayout;
            var model = new FactoryModel();
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead);
                // Every record of the layer table becomes a layer model, in table order, whether
                // or not any entity uses it.
                foreach (ObjectId layerId in layers)
                    model.LayoutDomain.FactoryLayerList.Add(m_layerHandler.GetLayerModel((LayerTableRecord)transaction.GetObject(layerId, OpenMode.ForRead)));

                var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
                foreach (ObjectId entityId in modelSpace)
                {
                    var reference = transaction.GetObject(entityId, OpenMode.ForRead) as BlockReference;
                    // Entities that are not block references, and references the handler turns
                    // down (it returns null), are left out of the model.
                    FactoryAssetInstanceModel assetInstance = reference == null ? null : m_assetInstanceHandler.GetAssetInstanceModel(transaction, reference);
                    if (assetInstance != null)
                        model.LayoutDomain.AssetInstanceList.Add(assetInstance);
                }
                // Nothing was changed, so committing only ends the read transaction.
                transaction.Commit();
            }
            return model;
        }

        /// <summary>The asset instance's model; null when the reference is no asset instance.</summary>
        public FactoryAssetInstanceModel GetAssetInstanceModel(object assetReference)
        {
            ObjectId id = GetObjectId(assetReference);
            using (Transaction transaction = id.Database.TransactionManager.StartTransaction())
            {
                // The cast with as gives null, not an exception, for an id that is no block
                // reference, so the method returns null for it.
                var reference = transaction.GetObject(id, OpenMode.ForRead) as BlockReference;
                FactoryAssetInstanceModel model = reference == null ? null : m_assetInstanceHandler.GetAssetInstanceModel(transaction, reference);
                transaction.Commit();
                // The model is built before the return, so disposing the transaction afterwards
                // does not affect it.
                return model;
            }
        }

        /// <summary>Brings the drawing's layers (found by name) and asset instances (found by id, else placed) to the model's.</summary>
        public void UpdateFromDataModel(object cadLayout, FactoryModel model)
        {
            var database = (Database)cadLayout;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead);
                foreach (FactoryLayerModel layerModel in model.LayoutDomain.FactoryLayerList)
                {
                    // Layers that have no name, or that the drawing lacks, are skipped and never
                    // created, unlike asset instances, which are placed when missing.
                    if (!string.IsNullOrEmpty(layerModel.LayerName) && layers.Has(layerModel.LayerName))
                        m_layerHandler.UpdateLayer((LayerTableRecord)transaction.GetObject(layers[layerModel.LayerName], OpenMode.ForWrite), layerModel);
                }
                // If this throws (for example, for an asset not in the library), Commit is never
                // reached and disposing the transaction rolls back the layer changes above as
                // well.
                UpdateAssetInstances(transaction, database, model.LayoutDomain);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Shows the asset instance's descriptor and asset tag results (and their extended forms) in its annotation
        /// attributes; an instance without such attributes, or anything that is no asset instance, is left alone.
        /// </summary>
        public void UpdatePropertyDisplayInCAD(object assetReference)
        {
            ObjectId id = GetObjectId(assetReference);
            using (Transaction transaction = id.Database.TransactionManager.StartTransaction())
            {
                var reference = transaction.GetObject(id, OpenMode.ForRead) as BlockReference;
                FactoryAssetInstanceModel model = reference == null ? null : m_assetInstanceHandler.GetAssetInstanceModel(transaction, reference);
                if (model != null)
                {
                    // The attributes are opened for write so that SetText can change them; any of
                    // the four may come back null when the block has no such attribute.
                    AnnotationUtils.GetAnnotationAttributes(transaction, reference, OpenMode.ForWrite,
                        out AttributeReference assetTag, out AttributeReference assetTagExt, out AttributeReference ownerLabel, out AttributeReference ownerLabelExt);
                    FactoryAssetInstancePropertyModel properties = model.InstanceProperties;
                    SetText(ownerLabel, properties.DescriptorResult);
                    SetText(ownerLabelExt, properties.DescriptorExtResult);
                    SetText(assetTag, properties.AssetTagResult);
                    SetText(assetTagExt, properties.AssetTagExtResult);
                }
                transaction.Commit();
            }
        }

        private static void SetText(AttributeReference attribute, string text)
        {
            // A null result clears the attribute's text, so old text is not left showing; a
            // missing attribute is skipped.
            if (attribute != null)
                attribute.TextString = text ?? string.Empty;
        }

        private static ObjectId GetObjectId(object assetReference)
        {
            var reference = assetReference as BlockReference;
            // Anything else is unboxed as an ObjectId, and a value that is neither throws
            // InvalidCastException.
            return reference != null ? reference.ObjectId : (ObjectId)assetReference;
        }
    }
}
