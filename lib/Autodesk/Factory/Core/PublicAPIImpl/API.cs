/*
 * Turns a drawing's factory data model into the public layout objects and back, both ways through
 * the host's handler. GetLayoutModel copies each asset instance of the layout domain with its key
 * parameters and its property groups flattened into one list. UpdateLayout builds a fresh model
 * from a public layout and hands it to the handler. Only properties marked editable are written
 * back, into each instance's custom group.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.FDSAPI.Currency;
using Autodesk.Factory.PublicAPI;

namespace Autodesk.Factory.Core.PublicAPIImpl
{
    /// <summary>The product's public API: the object its callers reach it through.</summary>
    public static class API
    {
        /// <summary>
        /// One implementation object, made when API is first touched; it is typed as object, so
        /// callers cast it to the interface it implements.
        /// </summary>
        public static object Instance { get; } = new FactoryFDSAPI();
    }

    /// <summary>
    /// The layout API over the factory data model the host's add-in provides (Host.FactoryDataModelHandler): a drawing's
    /// layout read from it, and the drawing brought up to a layout through it. A property is editable by the user when it
    /// is one of the instance's custom properties; only those are written back.
    /// </summary>
    public class FactoryFDSAPI : IFactoryFDSAPI
    {
        /// <summary>
        /// Compared with == against each group's InvariantName, so the match is ordinal and
        /// case-sensitive.
        /// </summary>
        const string CustomGroupName = "Custom";

        public IFDSLayout GetLayoutModel(object cadDatabase)
        {
            FactoryLayoutModel layoutModel = Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(cadDatabase, DomainType.Layout).LayoutDomain;
            return new FDSLayout
            {
                AssetInstanceList = layoutModel.AssetInstanceList.Select(instance => (IFDSAssetInstance)new FDSAssetInstance
                {
                    // UpdateLayout writes this back as EntityId, so it is the key an instance
                    // keeps through a round trip.
                    InstanceID = instance.EntityId,
                    AssetID = instance.Recipe.AssetID,
                    AssetVersion = instance.Recipe.Version,
                    LayerName = instance.LayerName,
                    Position = instance.Position,
                    Visible = instance.Visible,
                    ParameterList = instance.KeyParameterList.Select(p => (IFDSAssetParameter)new FDSAssetParameter { Name = p.Name, Value = p.Value }).ToArray(),
                    InstancePropertyList = instance.InstanceProperties.InstancePropertyGroups.SelectMany(group => group.Properties.Select(p =>
                        (IFDSInstanceProperty)new FDSAssetInstanceProperty
                        {
                            // Groups are flattened: a property keeps its invariant name but not
                            // its group, and EditableByUser is the only trace of the group it came
                            // from.
                            Name = p.InvariantName,
                            Value = p.Value,
                            DataType = p.DataType,
                            Category = p.Category,
                            EditableByUser = group.InvariantName == CustomGroupName,
                        })).ToArray(),
                }).ToArray(),
            };
        }

        public void UpdateLayout(IFDSLayout layout, object cadDocument)
        {
            var model = new FactoryModel();
            foreach (IFDSAssetInstance instance in layout.AssetInstanceList)
            {
                // A null ParameterList counts as empty, so it yields an empty key parameter list
                // instead of failing.
                var instanceModel = new FactoryAssetInstanceModel
                {
                    EntityId = instance.InstanceID,
                    LayerName = instance.LayerName,
                    Position = instance.Position,
                    Visible = instance.Visible,
                    KeyParameterList = (instance.ParameterList ?? new IFDSAssetParameter[0]).Select(p => new AssetKeyParameter { Name = p.Name, Value = p.Value }).ToList(),
                };
                instanceModel.Recipe.AssetID = instance.AssetID;
                instanceModel.Recipe.Version = instance.AssetVersion;
                // On a layout from GetLayoutModel, only the custom group's properties pass this
                // filter; a null list counts as empty, and no custom group is made when nothing
                // passes.
                IEnumerable<IFDSInstanceProperty> editable = (instance.InstancePropertyList ?? new IFDSInstanceProperty[0]).Where(p => p.EditableByUser);
                if (editable.Any())
                {
                    PropertyGroup custom = instanceModel.InstanceProperties.CustomPropertiesGroup(true);
                    // Each value is written both as Value and as ExpressionResult.
                    foreach (IFDSInstanceProperty property in editable)
                        custom.AddProperty(new Property { InvariantName = property.Name, Value = property.Value, ExpressionResult = property.Value, DataType = property.DataType, Category = property.Category });
                }
                model.LayoutDomain.AssetInstanceList.Add(instanceModel);
            }
            // A Document is replaced by its Database; any other object, such as a database passed
            // directly, goes to the handler as it is.
            Host.FactoryDataModelHandler.UpdateFromDataModel(cadDocument is Document document ? document.Database : cadDocument, model);
        }
    }
}
