/*
 * Reads every public static property of the runtime Resources class except Culture. It fails with
 * the names of any whose value is null, so each of those members must resolve to an entry in the
 * embedded resx.
 */
using System.Linq;
using System.Reflection;
using Autodesk.Factory.AutoCAD.Runtime.Properties;
using Xunit;

namespace Tests.Part002
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryResourceMemberReadsAValueFromTheEmbeddedResx()
        {
            var missing = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.Name != nameof(Resources.Culture) && p.GetValue(null) == null)
                .Select(p => p.Name).ToList();
            Assert.Empty(missing);
        }
    }
}
