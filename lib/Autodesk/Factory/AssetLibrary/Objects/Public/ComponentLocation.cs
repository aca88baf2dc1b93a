using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Factory.AssetLibrary.Objects.Public
{
    /// <summary>Where a component sits: its origin and its three axes (identity when new). Two locations are equal when all agree.</summary>
    public class ComponentLocation
    {
        public double[] Origin { get; set; } = { 0, 0, 0 };
        public double[] XAxis { get; set; } = { 1, 0, 0 };
        public double[] YAxis { get; set; } = { 0, 1, 0 };
        public double[] ZAxis { get; set; } = { 0, 0, 1 };

        double[] Values => Origin.Concat(XAxis).Concat(YAxis).Concat(ZAxis).ToArray();

        public override bool Equals(object obj) => obj is ComponentLocation other && Values.SequenceEqual(other.Values);

        public override int GetHashCode() => Values.Aggregate(17, (hash, value) => hash * 31 + value.GetHashCode());
    }

    /// <summary>The kind of file a representation of an asset is (its name).</summary>
    public interface IRepresentationFormat
    {
        string Name { get; }
    }

    /// <summary>A representation of an asset: a file in a format, with named properties by category.</summary>
    public class SimpleRepresentationDefinition
    {
        public SimpleRepresentationDefinition(string filePath, IRepresentationFormat format)
        {
            FilePath = filePath;
            Format = format;
        }

        public string FilePath { get; }
        public IRepresentationFormat Format { get; }

        /// <summary>The properties: category, name and value; setting one again replaces its value.</summary>
        public List<(string Category, string Name, string Value)> Properties { get; } = new List<(string Category, string Name, string Value)>();

        public void SetProperty(string category, string name, string value)
        {
            Properties.RemoveAll(p => p.Category == category && p.Name == name);
            Properties.Add((category, name, value));
        }
    }
}
