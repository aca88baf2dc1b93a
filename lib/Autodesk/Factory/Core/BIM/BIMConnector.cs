using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Factory.Core.BIM
{
    /// <summary>A connection point of an asset to a building system (e.g. power, compressed air): its kind and named properties.</summary>
    public class BIMConnector
    {
        public string DefinitionType { get; set; }

        public List<BIMConnectorProperty> Properties { get; set; } = new List<BIMConnectorProperty>();

        public string DefinitionTypeText => DefinitionType;

        public IEnumerable<KeyValuePair<string, string>> ConnectorProperties() =>
            Properties.Select(p => new KeyValuePair<string, string>(p.Name, p.Value));
    }

    public class BIMConnectorProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
