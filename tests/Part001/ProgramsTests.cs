/*
 * Tests for the add-in commands that show a point cloud's access points or hand work on to outside
 * programs, plus the help, web-page and trace commands. Most tests open a new drawing, wrap it
 * with FactoryDocument.Add, run commands on it through Run and close it without saving in a
 * finally block. WithProgram sets the Program value under the current user's Software\Factory key
 * for the length of one callback, so the same command can be checked with no program named, a
 * named file that does not exist, and a file that does. BesideTests finds files that sit next to
 * the test assembly, and text a command writes is checked through the string Output returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Interop.Installation;
using CadHost;
using Microsoft.Win32;
using Xunit;
using static Drawing;
using AA = Autodesk.Factory.AutoCAD.Addin.Properties.Resources;

namespace Tests.Part001
{
    /// <summary>Point clouds, the other design programs, help and web pages, tracing, begun behind the licence check.</summary>
    public class ProgramsTests
    {
        /// <summary>
        /// Makes a new, empty, randomly named folder under the temp path and returns its full path,
        /// so each call gets files no other test can see.
        /// </summary>
        static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>Runs the work with the user's registry naming the program (null: none) under Software\Factory\NAME; put back afterwards.</summary>
        internal static void WithProgram(string name, string program, Action work)
        {
            // The key lives under HKEY_CURRENT_USER, so only the running user's registry is
            // changed.
            var key = @"Software\Factory\" + name;
            // Null when either the key or its Program value is missing; the finally block treats
            // both cases the same way and deletes the whole key.
            var before = Registry.CurrentUser.OpenSubKey(key)?.GetValue("Program");
            try
            {
                // With program null, the key is removed so no program is named at all; the false
                // argument keeps DeleteSubKeyTree from throwing when the key is already absent.
                if (program == null) Registry.CurrentUser.DeleteSubKeyTree(key, false);
                else Registry.CurrentUser.CreateSubKey(key).SetValue("Program", program);
                // The work runs while the registry holds the chosen value, so command checks made
                // inside it read that value.
                work();
            }
            finally
            {
                // This runs even when an assertion inside the work fails, so one failing test does
                // not leave a changed registry for the tests after it.
                if (before == null) Registry.CurrentUser.DeleteSubKeyTree(key, false);
                else Registry.CurrentUser.CreateSubKey(key).SetValue("Program", before);
            }
        }

        /// <summary>
        /// CodeBase is a file URI rather than a path; Uri.LocalPath turns it into a path whose
        /// directory is the test assembly's folder.
        /// </summary>
        internal static string BesideTests(string file) => Path.Combine(Path.GetDirectoryName(new Uri(typeof(ProgramsTests).Assembly.CodeBase).LocalPath), file);

        /// <summary>What the drawing's access point transient draws now: (indicator drawn, label drawn).</summary>
        static (bool, bool) AccessPointsDrawn()
        {
            // Single throws unless exactly one access point transient is shown, so a second attach
            // or a transient left over from another drawing fails the test here.
            var drawn = Display.Draw(TransientManager.CurrentTransientManager.Shown.Keys.OfType<PointCloudAccessPointTransient>().Single()).Viewport.Geometry.Drawn;
            // Any primitive that is not text counts as the indicator; the label is text that
            // carries the scan file's name, "north", from the project written below.
            return (drawn.Any(d => d.Primitive != "Text"), drawn.Any(d => d.Primitive == "Text" && d.Args.Contains("north")));
        }

        /// <summary>POINTCLOUDATTACH hands on to the host's own command (its OnExecute does nothing; FACT_POINTCLOUDRV neither): the cloud is
        /// attached here through the host's calls, and its access points are shown, hidden and labelled by the four commands.</summary>
        [Fact]
        public void AnAttachedCloudsAccessPointsAreShownAndTheIndicatorAndLabelCommandsHideAndShowThem()
        {
            // The point cloud preferences file in the user's application data is saved first and
            // put back in the finally block, because the commands may write to it.
            var preferences = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Factory", "Preferences", "PointCloudPreferences.xml");
            // Null records that the file did not exist, so the finally block deletes it instead of
            // writing it back.
            var saved = File.Exists(preferences) ? File.ReadAllText(preferences) : null;
            var doc = Application.DocumentManager.Add(null);
            var dir = Folder();
            var project = Path.Combine(dir, "hall.rcp");
            // A one-line project whose record places a scan at 1,2,0 and names north.rcs in the
            // same folder; that file name is where the label's "north" comes from.
            File.WriteAllLines(project, new[] { "g1;Scan1;1,2,0;" + dir + "/north.rcs" });
            // An empty north.RCC file next to the scan, for the scan as the project names it.
            File.WriteAllText(Path.Combine(dir, "north.RCC"), "");
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                // Both preferences start on, so the first check expects both the indicator and the
                // label to be drawn.
                factoryDoc.PointCloudPreferences.ShowRealViewAccessPointIndicator = factoryDoc.PointCloudPreferences.ShowRealViewLabel = true;
                // Answers for the attach prompts, in order: the project file, then the insertion
                // point at the origin.
                CommandLine.Enqueue(project, "0,0,0");
                Host.Run("POINTCLOUDATTACH");
                Assert.Equal((true, true), AccessPointsDrawn());

                // The label command's prompt is answered OFF, which hides only the label; the
                // indicator stays drawn.
                CommandLine.Enqueue("OFF");
                Run(new PointCloudAccessPointLabelVisibilityCommand(), factoryDoc);
                Assert.Equal((true, false), AccessPointsDrawn());
                // A null answer gives the indicator command an empty reply, and the check below
                // shows that nothing changes.
                CommandLine.Enqueue(new string[] { null });
                Run(new PointCloudAccessPointVisibilityCommand(), factoryDoc);
                Assert.Equal((true, false), AccessPointsDrawn());
                // The ribbon variant takes no answer and switches the indicator from on to off, so
                // nothing is drawn afterwards.
                Run(new PointCloudAccessPointVisibilityRibbonCommand(), factoryDoc);
                Assert.Equal((false, false), AccessPointsDrawn());
                // ON brings the indicator back, and the label's ribbon command then switches the
                // label from off to on, so both are drawn again.
                CommandLine.Enqueue("ON");
                Run(new PointCloudAccessPointVisibilityCommand(), factoryDoc);
                Run(new PointCloudAccessPointLabelVisibilityRibbonCommand(), factoryDoc);
                Assert.Equal((true, true), AccessPointsDrawn());
            }
            finally
            {
                // Closing without saving drops the attached cloud before the preferences file is
                // put back.
                doc.CloseAndDiscard();
                if (saved == null) File.Delete(preferences); else File.WriteAllText(preferences, saved);
            }
        }

        /// <summary>FACT_PointCloudReCap starts the reality-capture program only where it is installed.</summary>
        [Fact]
        public void RealityCaptureStartsOnlyWhereTheUsersRegistryNamesAProgramThatIsThere()
        {
            var command = new PointCloudReCapCommand();
            // OnCanExecute is non-public, so the test calls it through reflection on the command's
            // own type.
            Func<bool> canExecute = () => (bool)command.GetType().GetMethod("OnCanExecute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(command, null);
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                // The named file sits in a new, empty folder and so does not exist: the command
                // cannot run, and Run is still expected to return without throwing.
                WithProgram("RealityCapture", Path.Combine(Folder(), "RealityCapture.exe"), () =>
                {
                    Assert.False(canExecute());
                    Run(command, factoryDoc);
                });
                // The same registry value pointing at a file next to the test assembly makes the
                // command available.
                WithProgram("RealityCapture", BesideTests("RealityCapture.exe"), () =>
                {
                    Assert.True(canExecute());
                    Run(command, factoryDoc);
                });
            }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>FACT_OpenInInventor and FACT_OpenInNavisworks can run (in model space of a new drawing, as the add-in's document
        /// manager marks it) where the user's registry names their programs, as the hand-over finds them; a named program that isn't
        /// there, or none, counts as missing for the commands and for FACT_OpenInInventor's install check in its OnExecute.</summary>
        [Fact]
        public void OpenInInventorAndOpenInNavisworksCanRunOnlyWhereTheUsersRegistryNamesAProgramThatIsThere()
        {
            var doc = Application.DocumentManager.Add(null);
            // The ribbon flag is saved and set to true so the commands treat the drawing as
            // outside an in-place block or xref edit; the finally block restores it.
            var outsideEdit = FactoryAddin.RibbonViewModel.NotInPlaceEditBlockOrXRef;
            FactoryAddin.RibbonViewModel.NotInPlaceEditBlockOrXRef = true;
            try
            {
                // Each case is a command, the registry key name its program is looked up under,
                // and the path of an existing program file.
                foreach (var (command, name, program) in new (AddinCommand, string, string)[] {
                    (new SendToInventorCommand(), "MechanicalDesign", typeof(MechanicalDesign.Application).Assembly.Location),
                    (new SendToNavisworksCommand(), "DesignReview", BesideTests("DesignReview.exe")) })
                {
                    Func<bool> canExecute = () => (bool)command.GetType().GetMethod("OnCanExecute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(command, null);
                    // ProductInstallation's IsInstalled is expected to agree with the command's
                    // check in all three registry states below.
                    Func<bool> installed = () => new ProductInstallation(command is SendToInventorCommand ? "Inventor" : "Navisworks").IsInstalled;
                    // With no program named, both checks report missing.
                    WithProgram(name, null, () => Assert.Equal((false, false), (canExecute(), installed())));
                    // Only the file name is kept and the folder is a new empty one, so the program
                    // is named but absent, and both checks still report missing.
                    WithProgram(name, Path.Combine(Folder(), Path.GetFileName(program)), () => Assert.Equal((false, false), (canExecute(), installed())));
                    // Only the path to the existing file makes both checks true.
                    WithProgram(name, program, () => Assert.Equal((true, true), (canExecute(), installed())));
                }
            }
            finally
            {
                FactoryAddin.RibbonViewModel.NotInPlaceEditBlockOrXRef = outsideEdit;
                doc.CloseAndDiscard();
            }
        }

        /// <summary>FACT_OpenInInventor's OnExecute names message boxes (WPF) and its layout's data file is written only for a managed
        /// layout (through the data-model handler, which can't load here): its hand-over to the program, ApplicationContainer, runs here.</summary>
        [Fact]
        public void ALayoutIsOpenedInTheMechanicalDesignProgramAndAModelComesBackAsADrawingAndAMissingProgramIsReported()
        {
            var dir = Folder();
            var layout = Path.Combine(dir, "Line1.dwg");
            // A new empty drawing saved to disk serves as the layout handed to the program.
            new Database(true, true).SaveAs(layout, DwgVersion.Current);
            var model = Path.Combine(dir, "Press.ipt");
            File.WriteAllText(model, "model");

            // With no program named, InventorToDwg returns null and writes the not-found message,
            // which Output's text must contain.
            WithProgram("MechanicalDesign", null, () =>
                Assert.Contains(Autodesk.Factory.Utils.Properties.Resources.Inventor_Not_Found_Message, Output(() => Assert.Null(ApplicationContainer.Instance.InventorToDwg(model)))));
            WithProgram("MechanicalDesign", typeof(MechanicalDesign.Application).Assembly.Location, () =>
            {
                // The path handed over by OpenLayout must be the latest one the program's
                // automation records.
                ApplicationContainer.Instance.OpenLayout(layout);
                Assert.Equal(layout, MechanicalDesign.FactoryAddInAutomation.OpenedLayouts.Last());

                var drawing = new Database(false, true);
                // InventorToDwg returns the path of a drawing made from the model; it is read into
                // a side database that is not shown in the editor.
                drawing.ReadDwgFile(ApplicationContainer.Instance.InventorToDwg(model), FileOpenMode.OpenForReadAndAllShare, true, null);
                using (var tr = drawing.TransactionManager.StartTransaction())
                    Assert.True(((BlockTable)tr.GetObject(drawing.BlockTableId, OpenMode.ForRead)).Has("Press"));
            });
        }

        /// <summary>FACT_EditAssetFromInventor goes on (on the UI thread) to AssetEditUtil.EditAsset, whose asset-chain dialog and message box
        /// are WPF; an asset edited in the program (TrytoEditAssetInInventor) is seen by the FileMonitor watching its model file.</summary>
        [Fact]
        public void EditAssetFromInventorTakesARequestForAFolderThatIsThereOnceAndAnEditedModelFileIsSeenByTheFileMonitor()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                // Each call stores one edit request: a FACT_ASSETEDIT_DIC dictionary in the named
                // objects dictionary, whose xdata (registered application FACT, group 1001, then
                // two strings, group 1000) names the asset folder.
                Func<string, ObjectId> request = folder =>
                {
                    using (var tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        var dict = new DBDictionary();
                        var id = ((DBDictionary)tr.GetObject(doc.Database.NamedObjectsDictionaryId, OpenMode.ForWrite)).SetAt("FACT_ASSETEDIT_DIC", dict);
                        tr.AddNewlyCreatedDBObject(dict, true);
                        dict.XData = new ResultBuffer(new TypedValue(1001, "FACT"), new TypedValue(1000, "FACT_ASSET_FOLDER"), new TypedValue(1000, folder));
                        tr.Commit();
                        return id;
                    }
                };
                // A random path that is never created, so this request names a folder that does
                // not exist.
                var missing = request(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
                Run(new EditAssetFromInventor(), factoryDoc);
                // A request for a missing folder is left in the drawing after the command runs.
                Assert.False(missing.IsErased);
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    // The leftover request is erased by hand, so the next request is stored on its
                    // own.
                    tr.GetObject(missing, OpenMode.ForWrite).Erase();
                    tr.Commit();
                }
                var asset = Folder();
                var there = request(asset);
                Run(new EditAssetFromInventor(), factoryDoc);
                // A request for a folder that exists is handled and its dictionary erased, so it
                // is taken once only.
                Assert.True(there.IsErased);

                var modelFile = Path.Combine(asset, "Press.ipt");
                File.WriteAllText(modelFile, "model");
                var monitor = new FileMonitor();
                // The monitor watches the model file, under the key of the drawing path beside it
                // in the asset folder.
                monitor.AddFile(Path.Combine(asset, "Press.dwg"), modelFile);
                // ActiveDoc is set to a document here, and the test expects it to be null again
                // once the edit in the program has been seen.
                FactoryAddin.RibbonViewModel.ActiveDoc = doc;
                WithProgram("MechanicalDesign", typeof(MechanicalDesign.Application).Assembly.Location, () => ApplicationContainer.Instance.TrytoEditAssetInInventor(asset));
                // Polls for at most 100 rounds of 100 ms, about ten seconds, stopping as soon as
                // ActiveDoc is null.
                for (int wait = 0; wait < 100 && FactoryAddin.RibbonViewModel.ActiveDoc != null; wait++) System.Threading.Thread.Sleep(100);
                // The watch is removed before the assertion, so a failed check does not leave the
                // monitor watching the temp folder.
                monitor.RemoveFile(Path.Combine(asset, "Press.dwg"));
                Assert.Null(FactoryAddin.RibbonViewModel.ActiveDoc);
            }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>FACT_OpenInNavisworks's OnExecute names message boxes (WPF); its check of the program and its hand-over of the saved
        /// layout run here.</summary>
        [Fact]
        public void ALayoutSentToTheDesignReviewProgramIsOpenedThereAndAMissingProgramOrFileIsReported()
        {
            var layout = Path.Combine(Folder(), "Line1.dwg");
            new Database(true, true).SaveAs(layout, DwgVersion.Current);
            // NWAutomation from a new command is the object that the check and the hand-over below
            // both use.
            var automation = new SendToNavisworksCommand().NWAutomation;
            WithProgram("DesignReview", null, () =>
                Assert.Contains(Autodesk.Factory.Utils.Properties.Resources.Navisworks_Not_Found_Message, Output(() => Assert.False(SyncNWUtility.PreCheckBeforeSync(automation)))));
            WithProgram("DesignReview", BesideTests("DesignReview.exe"), () =>
            {
                Assert.True(SyncNWUtility.PreCheckBeforeSync(automation));
                SyncNWUtility.DoSyncToNavisworks(automation, layout);
                // The program writes a .nwd beside the layout, and its first line must be the
                // layout path that was handed over.
                Assert.Equal(layout, File.ReadLines(Path.ChangeExtension(layout, ".nwd")).First());
                // A layout path that does not exist must end in InvalidOperationException rather
                // than an empty result.
                Assert.Throws<InvalidOperationException>(() => SyncNWUtility.DoSyncToNavisworks(automation, layout + ".missing"));
            });
        }

        /// <summary>
        /// Each command is expected to write "Help:", the help file's URI and its own topic id on
        /// one line; Trim removes the line break around it.
        /// </summary>
        [Fact]
        public void HelpAndWhatsNewOpenTheHelpInTheProductsLanguageAtTheirTopics()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            Assert.Equal($"Help: {FactoryHelp.HelpFileUri} FACT_AUTOCAD_HELP", Output(() => Run(new FactoryHelpCommand(), doc)).Trim());
            Assert.Equal($"Help: {FactoryHelp.HelpFileUri} HID_FACTORY_WHATSNEW", Output(() => Run(new FactoryWhatsnewCommand(), doc)).Trim());
        }

        /// <summary>Mono here has no program to open an address with (Process.Start of one fails): the address each command builds.</summary>
        [Fact]
        public void EachWebCommandHandsOnTheAddressOfItsOwnPage()
        {
            // GetUriFullPath is private and static on GettingStartedCommand, so it is called
            // through reflection with each command's UriType.
            var address = typeof(GettingStartedCommand).GetMethod("GetUriFullPath", BindingFlags.NonPublic | BindingFlags.Static);
            var pages = new GettingStartedCommand[] { new FacebookUriCommand(), new TwitterUriCommand(), new YoutubeUriCommand(), new IdeaStationUriCommand(), new OpenDiscussionForumCommand() }
                .Select(c => new Uri((string)address.Invoke(null, new object[] { c.UriType })));
            // Public sites are compared by host alone; for a host that contains "vendor" the path
            // is added too, so two pages on the same site stay apart.
            Assert.Equal(new[] { "www.facebook.com", "twitter.com", "www.youtube.com", "vendor.example/product_ideastation", "www.vendor.example/discussiongroup-product" },
                pages.Select(p => p.Host + (p.Host.Contains("vendor") ? p.AbsolutePath : "")));
        }

        [Fact]
        public void TraceOnWritesTracesToTheCommandLineOnceAndTraceOffStopsThemOrSaysNoneIsOn()
        {
            // TraceOn and TraceOff are called directly on one instance, so both calls of each act
            // on the same object.
            var trace = new TraceCommands();
            var output = Output(() =>
            {
                trace.TraceOn();
                // A second TraceOn must not add a second listener, or "traced" would appear twice
                // in the output.
                trace.TraceOn();
                System.Diagnostics.Trace.WriteLine("traced");
                trace.TraceOff();
                // Written after TraceOff, so it must not reach the command line.
                System.Diagnostics.Trace.WriteLine("untraced");
                // With no listener left, the second TraceOff writes the no-listener message
                // instead.
                trace.TraceOff();
            });
            // The output has the traced line, a "\n" line break, then the message, so any extra or
            // repeated line fails the check.
            Assert.Equal("traced\n" + AA.Trace_NoListener, output);
        }
    }
}
