using System.Collections.Generic;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Web.Storage.CaaS;

namespace Autodesk.Factory.Core.AssetPublish.Objects
{
    /// <summary>
    /// Where an asset is published to: a library, the gallery, the user's favourites, a folder of the user's own (the
    /// asset's folder holding its family as Family.xml), the online library (the publishing service), or nowhere chosen yet.
    /// </summary>
    public enum PublishTargetType { Library, Gallery, Favorites, LocalFileSystem, CLOUD, None }

    /// <summary>A 3D asset built from a block for publishing: the folder it was built in (its family's .xml and files) and the properties its instances get.</summary>
    public class Acad3dAssetPublishInformation
    {
        public string OutputAssetFullPath { get; set; }

        public FactoryAssetInstancePropertyModel InstanceProperties { get; set; } = FactoryAssetInstancePropertyModel.Create();
    }

    /// <summary>A property a published family carries: its name, value and evaluated result.</summary>
    public class FamilyProperty
    {
        public FamilyProperty(string name, string value, string expressionResult)
        {
            Name = name;
            Value = value;
            ExpressionResult = expressionResult;
        }

        public string Name { get; }
        public string Value { get; }
        public string ExpressionResult { get; }
    }

    /// <summary>What a family is published with to the gallery or the favourites: who sees it, the product versions it is for, its connector class and its properties (indexed ones searched on).</summary>
    public class PublishOptions
    {
        public CaasAvailabilityType Availability { get; set; }
        public IEnumerable<string> ProductVersions { get; set; }
        public string ConnectorClassPath { get; set; }
        public IEnumerable<FamilyProperty> IndexedProperties { get; set; }
        public IEnumerable<FamilyProperty> NonIndexedProperties { get; set; }
    }
}
