/*
 * Checks the shared container and messenger: a registered instance resolves to the same object,
 * and notifications reach only the handlers registered under their name, in the order sent, with a
 * typed handler getting the payload.
 */
using System.Collections.Generic;
using Autodesk.Factory.Core.Main;
using Xunit;

public class FactoryCoreTests
{
    /// <summary>
    /// These types are local to the test, so the registration uses a type that only this test
    /// knows.
    /// </summary>
    interface IEditContext { }
    class EditContext : IEditContext { }

    [Fact]
    public void SingletonsResolveToTheRegisteredInstanceAndMessagesReachTheirColleagues()
    {
        var context = new EditContext();
        FactoryCore.UnityContainer.RegisterInstance<IEditContext>(context);
        Assert.Same(context, FactoryCore.UnityContainer.Resolve<IEditContext>());

        var heard = new List<string>();
        FactoryCore.Messenger.Register("TestStationEdited", () => heard.Add("edited"));
        FactoryCore.Messenger.Register<string>("TestNameChanged", name => heard.Add(name));
        FactoryCore.Messenger.NotifyColleagues("TestStationEdited");
        // The middle argument is null; the third is the string the typed handler receives.
        FactoryCore.Messenger.NotifyColleagues("TestNameChanged", null, "Press 2");
        // A message with no handler must not throw and adds nothing.
        FactoryCore.Messenger.NotifyColleagues("TestNobodyListens");
        Assert.Equal(new[] { "edited", "Press 2" }, heard);
    }
}
