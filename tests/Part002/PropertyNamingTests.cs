/*
 * Checks that GetUniqueDisplayName skips names already taken, whatever their letter case, and
 * moves the index on.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Models;
using Xunit;

namespace Tests.Part002
{
    public class PropertyNamingTests
    {
        class Named : FactoryObject
        {
            public Named(string name) { DisplayName = name; }
            public override ObjectId Id => ObjectId.Null;
            public override string DisplayName { get; set; }
        }

        [Fact]
        public void DisplayNamesTakenInAnyCaseAreSkippedAndTheIndexMovesOn()
        {
            var items = new FactoryObject[] { new Named("Station 1"), new Named("station 2") };
            int index = 1;
            // Index 1 gives "Station 1", which is taken; 2 matches "station 2" despite the case; 3
            // is free, and the index then points at 4.
            Assert.Equal("Station 3", PropertyNaming.GetUniqueDisplayName(items, "Station {0}", ref index));
            Assert.Equal(4, index);
        }
    }
}
