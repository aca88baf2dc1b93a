/*
 * Checks that each static string property of the listed resource classes returns a non-empty
 * value, naming the property on failure.
 */
using System.Linq;
using Xunit;

public class LibResourcesTests
{
    [Theory]
    [InlineData(typeof(Autodesk.Factory.Models.Properties.Resources))]
    [InlineData(typeof(Autodesk.Factory.Utils.Properties.Resources))]
    [InlineData(typeof(Autodesk.Factory.Core.Properties.Resource))]
    public void EveryStringIsInTheEmbeddedResx(System.Type resources)
    {
        // GetValue(null) reads static properties; only properties of type string are checked.
        foreach (var p in resources.GetProperties().Where(p => p.PropertyType == typeof(string)))
            Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name);
    }
}
