using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Factory.Core.Data.FactoryDataModel.Entities;

namespace Autodesk.Factory.Core.Data.FactoryDataModel
{
    /// <summary>A key parameter of an asset instance (one that sets its form) with the instance's value of it.</summary>
    public class AssetKeyParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public partial class FactoryAssetInstanceModel : FactoryEntity
    {
        /// <summary>The instance's own id (the id assigned to it in the drawing).</summary>
        public string EntityId { get; set; }

        /// <summary>Where the instance is placed: its position in the drawing, as "x,y,z".</summary>
        public string Position { get; set; }

        /// <summary>The instance's values of its asset's key parameters.</summary>
        public List<AssetKeyParameter> KeyParameterList { get; set; } = new List<AssetKeyParameter>();

        /// <summary>Whether the other instance has the same key parameters (names in any case) with the same values.</summary>
        public bool EqualKeyParameterList(FactoryAssetInstanceModel other) =>
            KeyParameterList.Count == other.KeyParameterList.Count &&
            KeyParameterList.All(p => other.KeyParameterList.Any(o => string.Equals(o.Name, p.Name, StringComparison.OrdinalIgnoreCase) && o.Value == p.Value));
    }

    public partial class RecipeDefinition
    {
        /// <summary>The version of the asset the instance was made from.</summary>
        public string Version { get; set; }
    }
}
