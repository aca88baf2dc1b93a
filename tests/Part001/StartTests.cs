/*
 * Drives the add-in through a command-line CAD host: the add-in is loaded once, commands are typed
 * and the host's console output is captured and compared. The tests also check how the document
 * events are wired, what the block reference context menu shows, and how the connector snap
 * settings are read and saved. Tests that change the snap preferences run inside a helper that
 * records the preference file and both snap values first and puts them back afterwards. Handlers
 * and menus that a test attaches are removed, and drawings it creates are discarded, in finally
 * blocks, so later tests do not see them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.FileManagementSystem.Common;
using CadHost;
using Xunit;
using static Drawing;

namespace Tests.Part001
{
    public class StartTests
    {
        /// <summary>
        /// Runs the commands through the host in the given order and returns all the text written
        /// to Console.Out meanwhile.
        /// </summary>
        static string Typed(params string[] commands)
        {
            var output = new StringWriter();
            var before = Console.Out;
            // The previous writer is restored in finally, so a command that throws cannot leave
            // later console output going into this buffer.
            Console.SetOut(output);
            try { foreach (var command in commands) Host.Run(command); }
            finally { Console.SetOut(before); }
            return output.ToString();
        }

        /// <summary>Runs the work with the user's preferences file put back as it was afterwards.</summary>
        static void KeepingUserPreferences(Action work)
        {
            var file = Path.Combine(HostApplicationServices.Current.RoamableRootFolder, "FactoryPreferences.xml");
            // A null here records that no file existed before, so the finally block deletes
            // whatever file the work saved instead of rewriting one.
            var text = File.Exists(file) ? File.ReadAllText(file) : null;
            var snap = FactoryApplication.AppPreferences.SnapToConnector;
            var tolerance = FactoryApplication.AppPreferences.SnapTolerance;
            try { work(); }
            finally
            {
                // The in-memory preferences are restored apart from the file, because the work can
                // change them without saving.
                FactoryApplication.AppPreferences.SnapToConnector = snap;
                FactoryApplication.AppPreferences.SnapTolerance = tolerance;
                if (text == null) File.Delete(file); else File.WriteAllText(file, text);
            }
        }

        /// <summary>What the host wrote when it loaded the add-in: once, for the tests that type its commands.</summary>
        internal static readonly Lazy<string> Loaded = new Lazy<string>(() => Output(() => Host.Load(typeof(ExtensionApplication).Assembly.Location)));

        [Fact]
        public void TheHostLoadsTheAddinWithItsCommandsAndALicensedCommandStopsAtTheRefusedLicence()
        {
            // Under Mono the start stops at the palette theme's brushes: reported, the commands stay registered. The ribbon's
            // gizmo commands define FACT_Move3D and FACT_Rotate3D a second time: refused, and reported.
            Assert.Contains("; error: Could not load type", Loaded.Value);
            Assert.Contains("; error: command FACT_MOVE3D is defined already; Autodesk.Factory.AutoCAD.Addin.Commands.Gizmo_MoveCommand", Loaded.Value);

            // A command that is registered but not implemented must print exactly the
            // CommandNotImplemented text and nothing more.
            Assert.Equal(Resources.CommandNotImplemented, Typed("FACT_NotImplemented"));
            KeepingUserPreferences(() =>
            {
                // Snapping is switched off first so the next assertion can tell whether the
                // command turned it on.
                FactoryApplication.AppPreferences.SnapToConnector = false;
                var recorded = Analytics.AnalyticsService.Events.Count;
                // The command is typed both plainly and with the underscore prefix, and neither
                // form may be unknown to the host, yet it must leave snapping off and add no
                // analytics event.
                Assert.DoesNotContain("Unknown command", Typed("FACT_CONNECTORON", "_FACT_CONNECTORON"));
                Assert.False(FactoryApplication.AppPreferences.SnapToConnector);
                Assert.Equal(recorded, Analytics.AnalyticsService.Events.Count);
            });
            // An unregistered name does reach the host's unknown-command message, which shows that
            // the names typed above were registered commands.
            Assert.Contains("Unknown command", Typed("FACT_NoSuchCommand"));
        }

        /// <summary>
        /// Reads the private field that holds the event's delegate by reflection, treats a null
        /// field as no handlers, and keeps only the handlers whose method is declared by
        /// AddinDocumentManager, so handlers added by other code are not counted.
        /// </summary>
        static Delegate[] FromAddin(object source, string eventName) =>
            (((Delegate)source.GetType().GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source))?.GetInvocationList() ?? new Delegate[0])
                .Where(d => d.Method.DeclaringType == typeof(AddinDocumentManager)).ToArray();

        [Fact]
        public void DocumentEventsAreAddedOnceAndRemovedAndAVaultCheckInIsOneFileStep()
        {
            var documents = Application.DocumentManager;
            var doc = documents.MdiActiveDocument;
            AddinDocumentManager.AddDocumentEvents();
            // The second call is deliberate: the Single assertions below require that adding the
            // events again does not subscribe the handlers twice.
            AddinDocumentManager.AddDocumentEvents();
            try
            {
                Assert.Single(FromAddin(documents, "DocumentDestroyed"));
                Assert.Single(FromAddin(FactoryApplication.DocumentManager, "DocumentCreated"));
                // The add-in's own handler is taken from the invocation list and called directly
                // with DynamicInvoke, so the lock change can be simulated without locking the
                // document.
                var willChange = FromAddin(documents, "DocumentLockModeWillChange").Single();
                // A change into exclusive write under the VLTCHECKIN command must start a file
                // management action that does not interact with the user.
                willChange.DynamicInvoke(documents, new DocumentLockModeWillChangeEventArgs(doc, DocumentLockMode.NotLocked, DocumentLockMode.ExclusiveWrite, "VLTCHECKIN"));
                Assert.False(FactoryFileManagementSystem.CurrentActionSettings.Interactable);
                // The change back, reported under the command name with a leading '#', must end
                // the action and leave no current action settings.
                willChange.DynamicInvoke(documents, new DocumentLockModeWillChangeEventArgs(doc, DocumentLockMode.ExclusiveWrite, DocumentLockMode.NotLocked, "#VLTCHECKIN"));
                Assert.Null(FactoryFileManagementSystem.CurrentActionSettings);
            }
            finally { AddinDocumentManager.RemoveDocumentEvents(); }
            // After RemoveDocumentEvents no add-in handler may stay on either manager.
            Assert.Empty(FromAddin(documents, "DocumentDestroyed"));
            Assert.Empty(FromAddin(FactoryApplication.DocumentManager, "DocumentCreated"));
        }

        [Fact]
        public void TheBlockReferenceMenuOffersTheFactoryGroupForAnAssetOnlyWhileAttached()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                ObjectId plain, asset;
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    // One block definition with two identical references at the origin, so the
                    // only difference between plain and asset is the data written in the next
                    // transaction.
                    var block = new BlockTableRecord { Name = "Press" };
                    ((BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForWrite)).Add(block);
                    tr.AddNewlyCreatedDBObject(block, true);
                    tr.Commit();
                    plain = Append(doc.Database, new BlockReference(Point3d.Origin, block.ObjectId));
                    asset = Append(doc.Database, new BlockReference(Point3d.Origin, block.ObjectId));
                }
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    // Only the second reference is marked as an asset: a fresh GUID string and the
                    // block name are written, both as group code 1 values, into the xrecord that
                    // GetAssetDataXrecord returns for it.
                    DwgAssetIdentifier.GetAssetDataXrecord(tr.GetObject(asset, OpenMode.ForWrite), true).Data =
                        new ResultBuffer(new TypedValue(1, Guid.NewGuid().ToString()), new TypedValue(1, "Press"));
                    tr.Commit();
                }

                FactoryBlockReferenceContextMenu.Attach();
                // The menu that Attach registered is found by the runtime class of BlockReference.
                var menu = UserInterface.ObjectContextMenus.Single(m => m.Class == RXObject.GetClass(typeof(BlockReference))).Menu;
                try
                {
                    menu.OpenMenu();
                    // With nothing selected, opening the menu must add no items at all.
                    Assert.Empty(menu.MenuItems);
                    doc.Editor.SetImpliedSelection(new[] { asset });
                    menu.OpenMenu();
                    // With the asset selected the menu holds one Factory group, and its four
                    // entries must appear in exactly this order.
                    Assert.Equal(Resources.FactoryGroup_Context_Menu_Title, menu.MenuItems.Single().Text);
                    Assert.Equal(new[] { Resources.CommandProperty_ResourcePropertyPaletteCommand_Name, Resources.ContextMenu_FindInLibrary, Resources.ContextMenu_Select, Resources.ContextMenu_ReplaceWithAsset },
                        menu.MenuItems.Single().MenuItems.Select(i => i.Text));
                    doc.Editor.SetImpliedSelection(new[] { plain });
                    menu.OpenMenu();
                    // For the plain reference the Find in Library entry must not appear in any
                    // group.
                    Assert.DoesNotContain(menu.MenuItems.SelectMany(i => i.MenuItems), i => i.Text == Resources.ContextMenu_FindInLibrary);
                }
                finally { FactoryBlockReferenceContextMenu.Detach(); }
                // Detach must unregister the menu as well as stop it adding items.
                Assert.DoesNotContain(UserInterface.ObjectContextMenus, m => m.Menu == menu);
            }
            finally { doc.CloseAndDiscard(); }
        }

        [Fact]
        public void TheConnectorSettingsOfTheContentTabReadAndSaveThePreferencesAndRefuseAToleranceOutOfRange()
        {
            KeepingUserPreferences(() =>
            {
                FactoryApplication.AppPreferences.SnapToConnector = false;
                FactoryApplication.AppPreferences.SnapTolerance = 10;
                // A new view model reads the current preferences, so it shows snapping off and a
                // tolerance of 10.
                var settings = new ConnectorSettingViewModel();
                Assert.Equal((false, (int?)10), (settings.SnapConnectorEnabled, settings.SnapTolerance));

                settings.SnapTolerance = 0;
                settings.SnapConnectorEnabled = true;
                // A tolerance of 0 is out of range: the indexer, asked for the SnapTolerance
                // column, returns a non-empty error text.
                Assert.False(string.IsNullOrEmpty(settings["SnapTolerance"]));
                // While the tolerance is invalid, submitting saves nothing, not even the valid
                // change to the enabled flag, so both preferences stay at false and 10.
                settings.SubmitChanges();
                Assert.Equal((false, 10), (FactoryApplication.AppPreferences.SnapToConnector, FactoryApplication.AppPreferences.SnapTolerance));

                settings.SnapTolerance = 25;
                // 25 is in range, so the error text is empty and the next submit saves both the
                // flag and the tolerance.
                Assert.True(string.IsNullOrEmpty(settings["SnapTolerance"]));
                settings.SubmitChanges();
                Assert.Equal((true, 25), (FactoryApplication.AppPreferences.SnapToConnector, FactoryApplication.AppPreferences.SnapTolerance));
            });
        }
    }
}
