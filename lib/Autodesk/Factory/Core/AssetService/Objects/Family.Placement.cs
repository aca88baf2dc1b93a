using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.Core.AssetService.Objects
{
    /// <summary>A parameter of a family's component (its 3D model); key parameters set the form of each instance.</summary>
    public class InventorParameter
    {
        public string ParameterName { get; set; }
        public string ParameterValue { get; set; }
        public bool IsKey { get; set; }
    }

    public partial class Variant
    {
        /// <summary>The variant's values of the family's key parameters, by parameter name.</summary>
        [XmlIgnore]
        public Dictionary<string, AssetKeyParameter> Parameters { get; private set; } = new Dictionary<string, AssetKeyParameter>();

        /// <summary>The parameters as the library file keeps them.</summary>
        [XmlArray("Parameters")]
        public AssetKeyParameter[] ParameterList
        {
            get => Parameters.Values.ToArray();
            set => Parameters = (value ?? new AssetKeyParameter[0]).ToDictionary(p => p.Name, p => p);
        }
    }

    public partial class Family
    {
        /// <summary>The family's name: the name it is shown under.</summary>
        [XmlIgnore]
        public string Name => DisplayName;

        /// <summary>The parameters of the family's component, its key parameters among them, with their default values.</summary>
        public List<InventorParameter> FamilyParameters { get; set; } = new List<InventorParameter>();

        /// <summary>The layer the family's instances are put on when automatic layering is on; none when empty.</summary>
        public string LayerProperty { get; set; }

        public bool HasLayerProperty => !string.IsNullOrEmpty(LayerProperty);

        /// <summary>The folder of the family's component file (the family's own folder in the library).</summary>
        public string ComponentDirectoryPath => Path.GetDirectoryName(ComponentFilePath);

        /// <summary>For an asset chain, the id of the family its straight segments are made of.</summary>
        public Guid AssetChainStraightSegmentFamilyId { get; set; }

        /// <summary>The family an asset chain's straight segments are made of, from the library; null when it has none.</summary>
        [XmlIgnore]
        public Family AssetChainStraightSegmentFamily => FactoryCore.AssetDataService.SearchResult(AssetChainStraightSegmentFamilyId);

        /// <summary>The variant placed when none is chosen: the first (null for a family without variants).</summary>
        public Variant GetActiveVariant() => Variants.FirstOrDefault();

        /// <summary>
        /// Whether the family can be placed: an asset chain needs the family of its segments in the library, with its files
        /// there (downloaded); any other family is ready.
        /// </summary>
        public bool IsReadyToUse
        {
            get
            {
                if (!IsAssetChain) return true;
                var segmentFamily = AssetChainStraightSegmentFamily;
                var state = segmentFamily == null ? LiveState.NotDownloaded : LiveStateOf(segmentFamily);
                return state == LiveState.LocalDownloaded || state == LiveState.CloudFileDownloaded;
            }
        }

        /// <summary>Whether a family the asset chain refers to (the family of its segments) is in the state.</summary>
        public bool IsAnyReferencedFamilyInStatus(LiveState state)
        {
            var segmentFamily = IsAssetChain ? AssetChainStraightSegmentFamily : null;
            return segmentFamily != null && LiveStateOf(segmentFamily) == state;
        }

        /// <summary>A family of the online library is in the state its download gives it; a local one is there.</summary>
        static LiveState LiveStateOf(Family family) => family is ServerFamily serverFamily ? serverFamily.LiveState : LiveState.LocalDownloaded;
    }
}
