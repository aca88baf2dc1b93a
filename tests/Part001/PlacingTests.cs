/*
 * Places library assets into drawings and drives the commands that act on placed asset references:
 * variant choice, selecting the same asset or configuration, refreshing tag displays, instance
 * search, the variant context menu and block editing. Helpers build the pieces directly: a
 * temporary asset library with one block per variant, named blocks, and block references carrying
 * an asset data xrecord of text values. Commands run on a new drawing that is discarded
 * afterwards. Results are read from the pickfirst selection, model space, attributes, document
 * values and the command-line queue. Tests that go through the data-model handler swap it in and
 * put the earlier one back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Entities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.AssetBrowser.Properties;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Utils;
using CadHost;
using Xunit;
using static Drawing;

namespace Tests.Part001
{
    /// <summary>Placing assets and the commands on placed ones, begun behind the licence check.</summary>
    public class PlacingTests
    {
        /// <summary>The command's own OnExecute: a factory command's on the drawing's factory document (its base's, which
        /// hides the optimization indicators, names a WPF window and can't run under Mono).</summary>
        static void InNewDrawing(Action<Document> work)
        {
            // The drawing is closed without saving even when the work throws.
            var doc = Application.DocumentManager.Add(null);
            try { work(doc); }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>A family "Press" of the asset library (a folder of its own, the user's put back afterwards) whose drawing holds a block per variant.</summary>
        static void WithLibraryFamily(Action<Family> work, params string[] variantNames)
        {
            var service = FactoryCore.AssetDataService;
            var userFolder = service.LibraryFolder;
            // The library folder is pointed at a new folder named by a Guid, so only this family
            // is found.
            service.LibraryFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                var family = new Family { Id = Guid.NewGuid(), DisplayName = "Press", DwgFilePath = "Press.dwg",
                    Variants = variantNames.Select(name => new Variant { VariantName = name, ID = Guid.NewGuid() }).ToList() };
                var drawing = new Database(true, true);
                foreach (var variant in family.Variants)
                    Block(drawing, "Press_" + variant.ID, new DBPoint(new Point3d(2, 1, 0)));
                drawing.SaveAs(Path.Combine(service.LibraryFolder, "Press.dwg"), DwgVersion.Current);
                File.WriteAllText(Path.Combine(service.LibraryFolder, family.Id + ".xml"), SerializableUtil.SerializeToString(family));
                // The work gets the family as the library service finds it by id from the written
                // files.
                work(service.SearchResult(family.Id));
            }
            finally
            {
                // The temporary library is deleted before the user's folder setting is put back.
                Directory.Delete(service.LibraryFolder, true);
                service.LibraryFolder = userFolder;
            }
        }

        /// <summary>
        /// Creates a named block definition holding the given entities and returns its id once the
        /// transaction is committed.
        /// </summary>
        static ObjectId Block(Database db, string name, params Entity[] entities)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var block = new BlockTableRecord { Name = name };
                ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite)).Add(block);
                tr.AddNewlyCreatedDBObject(block, true);
                foreach (var entity in entities) block.AppendEntity(entity);
                tr.Commit();
                return block.ObjectId;
            }
        }

        /// <summary>A reference of the block carrying the asset data values (family id, name, tag, tag ext, assigned id, properties, key parameters).</summary>
        static ObjectId Asset(Database db, ObjectId block, params string[] assetData)
        {
            ObjectId id;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // The reference is placed at the origin through the add-in's helper.
                id = AssetUtils.AddBlockReference(db, new BlockReference(Point3d.Origin, block), tr);
                // The asset data xrecord is created on the reference (true) and filled in order.
                // Each value is stored as a text entry (code 1), so the key parameters go in the
                // seventh place.
                DwgAssetIdentifier.GetAssetDataXrecord(tr.GetObject(id, OpenMode.ForWrite), true).Data =
                    new ResultBuffer(assetData.Select(v => new TypedValue(1, v)).ToArray());
                tr.Commit();
            }
            return id;
        }

        /// <summary>
        /// Counts every entity in model space, to show that a refused placing added nothing.
        /// </summary>
        static int ModelSpaceCount(Database db)
        {
            using (var tr = db.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead)).Cast<ObjectId>().Count();
        }

        [Fact]
        public void TheBlockOfTheChosenVariantOfALibraryFamilyComesIntoTheDrawing()
        {
            WithLibraryFamily(family => InNewDrawing(doc =>
            {
                // The variant is chosen by name, so "Large", the second variant, must map to the
                // second block.
                var asset = new AssetInstance(doc, family.DwgFilePath) { AssetContext = new AssetInstanceContext { AssetFamily = family, ActiveAssetVariant = "Large" } };
                var block = asset.GetAssetBlockId();
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                    Assert.Equal("Press_" + family.Variants[1].ID, ((BlockTableRecord)tr.GetObject(block, OpenMode.ForRead)).Name);
            }), "Small", "Large");
        }

        [Fact]
        public void PlacingAddsNothingWithoutAPickedAssetOrForAFamilyWhoseDrawingIsMissing()
        {
            InNewDrawing(doc =>
            {
                // The first run has no asset context stored and adds nothing.
                var command = new AssetInstanceCommand();
                var factoryDoc = FactoryDocument.Add(doc);
                Run(command, factoryDoc);
                // The stored context names a family whose drawing path points to a file that
                // doesn't exist.
                doc.SetValue<object>("FACT_AssetContext", new AssetVariantContext(
                    new Family { Id = Guid.NewGuid(), DwgFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg") }, null));
                Assert.Contains(BrowserResources.AssetMissingMessage_Caption, Output(() => Run(command, factoryDoc)));
                // The refused run left model space empty.
                Assert.Equal(0, ModelSpaceCount(doc.Database));
            });
        }

        static ObjectId[] SelectedAfter(AddinCommand command, FactoryDocument doc, params ObjectId[] picked)
        {
            // The picked ids go in as the pickfirst selection the command reads.
            doc.NativeDocument.Editor.SetImpliedSelection(picked);
            Run(command, doc);
            var selection = doc.NativeDocument.Editor.SelectImplied();
            // A selection that isn't OK, such as an empty one, counts as none.
            return selection.Status == PromptStatus.OK ? selection.Value.GetObjectIds() : new ObjectId[0];
        }

        /// <summary>Runs the work with the drawing's data-model handler set as the add-in's start sets it (the one before put back).</summary>
        internal static void WithDataModelHandler(Action work)
        {
            // The handler is swapped in for the work and restored even when the work throws.
            var before = Autodesk.Factory.FactoryHost.Host.FactoryDataModelHandler;
            Autodesk.Factory.FactoryHost.Host.FactoryDataModelHandler = new AutoCADFactoryDataModelUtility();
            try { work(); }
            finally { Autodesk.Factory.FactoryHost.Host.FactoryDataModelHandler = before; }
        }

        [Fact]
        public void SelectingTheSameAssetSelectsTheReferencesOfThePickedInstancesFamilyAndNeedsExactlyOnePickedAssetInstance()
        {
            WithDataModelHandler(() => InNewDrawing(doc =>
            {
                var factoryDoc = FactoryDocument.Add(doc);
                var db = doc.Database;
                var block = Block(db, "Press", new DBPoint(Point3d.Origin));
                var family = Guid.NewGuid().ToString();
                // Two references share one family id, one reference has another family, and one
                // reference carries no asset data.
                var first = Asset(db, block, family, "Press");
                var second = Asset(db, block, family, "Press");
                Asset(db, block, Guid.NewGuid().ToString(), "Press");
                var plain = Append(db, new BlockReference(Point3d.Origin, block));

                // Nothing picked leaves nothing selected.
                Assert.Empty(SelectedAfter(new SelectSameAssetCommand(), factoryDoc));
                // Two picked items, or an item that isn't an asset instance, leave the selection
                // as it was.
                Assert.Equal(new[] { second, plain }, SelectedAfter(new SelectSameAssetCommand(), factoryDoc, second, plain));
                Assert.Equal(new[] { plain }, SelectedAfter(new SelectSameAssetCommand(), factoryDoc, plain));
                // One picked asset instance selects every reference of its family, including
                // itself, but not the other family's asset or the plain reference.
                Assert.Equal(new[] { first, second }, SelectedAfter(new SelectSameAssetCommand(), factoryDoc, second));
            }));
        }

        [Fact]
        public void SelectingTheSameConfigurationSelectsTheFamilysReferencesWithTheSameKeyParameterValuesOnly()
        {
            WithDataModelHandler(() => InNewDrawing(doc =>
            {
                var db = doc.Database;
                var block = Block(db, "Press", new DBPoint(Point3d.Origin));
                var family = Guid.NewGuid().ToString();
                // The key parameter list is stored serialized as text.
                string Width(string name, string value) =>
                    SerializableUtil.SerializeToString(new List<AssetKeyParameter> { new AssetKeyParameter { Name = name, Value = value } });
                // Four blank values fill the tag, tag ext, assigned id and property places before
                // the key parameters.
                var first = Asset(db, block, family, "Press", "", "", "", "", Width("Width", "1"));
                Asset(db, block, family, "Press", "", "", "", "", Width("Width", "2"));
                // A parameter name that differs only in case counts as the same.
                var third = Asset(db, block, family, "Press", "", "", "", "", Width("WIDTH", "1"));
                Asset(db, block, Guid.NewGuid().ToString(), "Press", "", "", "", "", Width("Width", "1"));
                // Picking the third reference selects the first and third: Width 2 and the other
                // family's reference are left out.
                Assert.Equal(new[] { first, third }, SelectedAfter(new SelectSameConfigurationCommand(), FactoryDocument.Add(doc), third));
            }));
        }

        [Fact]
        public void UpdatingAllDisplaysShowsEachAssetInstancesTagResultsInItsAnnotationAttributes()
        {
            WithDataModelHandler(() => InNewDrawing(doc =>
            {
                var db = doc.Database;
                // A block with two points, which gives it an extent for the annotation.
                var block = Block(db, "Press", new DBPoint(Point3d.Origin), new DBPoint(new Point3d(4, 2, 0)));
                var tagged = Asset(db, block, Guid.NewGuid().ToString(), "Press", "P-01", "Line 2");
                Asset(db, block, Guid.NewGuid().ToString(), "Press", "P-02", "Line 3");
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // Adds the annotation attributes to the tagged reference only.
                    AnnotationUtils.AddAnnotationAttributes(db, tr, (BlockReference)tr.GetObject(tagged, OpenMode.ForWrite), "Press", "", "Arial", 1, true, true);
                    tr.Commit();
                }
                // The instances keep their tag texts as those made before instance properties: the handler makes their property models.
                Autodesk.Factory.FactoryHost.Host.FactoryDataModelHandler.EnsureLayoutDocumentFactoryDataModelSchemaIsUpToDate(db);
                Run(new UpdateAllDisplayInCADCommand(), doc);
                using (var tr = db.TransactionManager.StartTransaction())
                    Assert.Equal(new[] { "P-01", "Line 2" }, ((BlockReference)tr.GetObject(tagged, OpenMode.ForRead)).AttributeCollection.Cast<ObjectId>()
                        .Select(id => ((AttributeReference)tr.GetObject(id, OpenMode.ForRead)).TextString));
            }));
        }

        /// <summary>FACT_InstanceSearch shows the palette from the palettes made at the start (PaletteContainer.InitPaletteSets),
        /// which can't be made here: the resource browser's holds WPF controls. The palette's own search box and list run here.</summary>
        [Fact]
        public void TheInstanceSearchListsTheInstancesWhoseNameOrPropertiesHoldTheTextAndSelectsThoseChosen()
        {
            InNewDrawing(doc =>
            {
                var db = doc.Database;
                // One block serves every reference; the search tells them apart by asset name and
                // properties.
                var block = Block(db, "Press", new DBPoint(Point3d.Origin));
                var press = Asset(db, block, Guid.NewGuid().ToString(), "Press");
                var lathe = Asset(db, block, Guid.NewGuid().ToString(), "Lathe");
                // A reference without asset data, which the list leaves out.
                Append(db, new BlockReference(Point3d.Origin, block));
                new AutoCADFactoryDataModelUtility().AddAssetInstanceProperty(lathe, "Custom",
                    new Property { InvariantName = "Owner", Value = "Line 7", ExpressionResult = "Line 7" });

                var palette = new AssetInstanceSearchPalette();
                // The palette's non-public factory method builds its panel with the search box and
                // list.
                var panel = (System.Windows.Forms.Control)palette.GetType().GetMethod("CreateDefaultPaletteControl", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(palette, null);
                // Refreshing with the document fills the list from the drawing.
                palette.GetType().GetMethod("OnRefresh", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(palette, new object[] { doc });
                var search = panel.Controls.OfType<System.Windows.Forms.TextBox>().Single();
                var found = panel.Controls.OfType<System.Windows.Forms.ListBox>().Single();
                // With no search text both asset instances are listed, and the plain reference is
                // not.
                Assert.Equal(2, found.Items.Count);
                // Matches the property value regardless of case.
                search.Text = "line 7";
                // Each item shows the asset name and the reference's handle in brackets.
                Assert.Equal("Lathe [" + lathe.Handle + "]", found.Items.Cast<object>().Single().ToString());
                search.Text = "PRESS";
                // Selecting the single "Press" match sets the drawing's pickfirst selection to
                // that reference.
                found.SetSelected(0, true);
                Assert.Equal(new[] { press }, doc.Editor.SelectImplied().Value.GetObjectIds());
                search.Text = "Drill";
                // Text that matches nothing leaves the list empty.
                Assert.Empty(found.Items);
            });
        }

        [Fact]
        public void TheVariantChosenInTheBlockReferenceMenuIsStoredWhereTheReplacementCommandReadsItAndTheCommandIsSent()
        {
            WithLibraryFamily(family => InNewDrawing(doc =>
            {
                // The placed reference uses the Small variant's block, so Small is its current
                // variant.
                var small = family.Variants[0];
                var asset = Asset(doc.Database, Block(doc.Database, "Press_" + small.ID, new DBPoint(Point3d.Origin)), family.Id.ToString(), "Press");
                // The replacement command runs once with nothing chosen; passing needs only that
                // it does not throw.
                Run(new AssetReplaceVariantCommand(), doc);

                FactoryBlockReferenceContextMenu.Attach();
                // Attaching registers the menu on the BlockReference class, where it is found.
                var menu = UserInterface.ObjectContextMenus.Single(m => m.Class == RXObject.GetClass(typeof(BlockReference))).Menu;
                try
                {
                    doc.Editor.SetImpliedSelection(new[] { asset });
                    // Opening the menu with the asset picked builds its items.
                    menu.OpenMenu();
                    var variants = menu.MenuItems.Single().MenuItems.Single(i => i.Text == Resources.Asset_Variant_Context_Menu_Title).MenuItems;
                    // Variants are listed in library order, and the reference's current variant is
                    // checked.
                    Assert.Equal(new[] { ("Small", true), ("Large", false) }, variants.Select(i => (i.Text, i.Checked)));
                    variants[0].PerformClick();
                    // Choosing the current variant sends no command.
                    Assert.False(CommandLine.HasQueued);

                    variants[1].PerformClick();
                    // The choice is stored on the document under the command's name, where the
                    // replacement command reads it.
                    var context = doc.GetValue<AssetVariantsReplacementContext>(AssetReplaceVariantCommand.COMMAND_STRING);
                    Assert.Equal(("Press_" + small.ID, "Large", asset, family.Id),
                        (context.ReplacingVariantName, context.NewVariantName, (ObjectId)context.OriginalAssetId, context.AssetFamily.Id));
                    var sent = new List<string>();
                    while (CommandLine.HasQueued) sent.Add(CommandLine.Prompt(""));
                    // The command goes out with a leading underscore, among whatever else was
                    // queued.
                    Assert.Contains("_" + AssetReplaceVariantCommand.COMMAND_STRING, sent);
                }
                finally { FactoryBlockReferenceContextMenu.Detach(); }
            }), "Small", "Large");
        }

        [Fact]
        public void EditBlockRunsOnlyInTheAssetBuilderWhereItFinishesItBeforeOpeningTheBlockEditor()
        {
            InNewDrawing(doc =>
            {
                var factoryDoc = FactoryDocument.Add(doc);
                var command = new EditBlockCommand();
                // Outside the asset builder the command only prints a warning.
                Assert.Contains(Resources.WarningMsg_WhenExecuteABCommandOutOfAB, Output(command.ACADEntryPoint));

                factoryDoc.NewAssetBuilderContext();
                var context = factoryDoc.AssetBuilderContext;
                context.SelectedBlockID = Block(doc.Database, "Press", new DBPoint(Point3d.Origin));
                // Set before the run, so its change to false shows the command cleared it.
                context.NeedCloseDocument = true;
                // Each command run is named in the output: by the host when it doesn't know it, else as it starts.
                doc.CommandWillStart += (sender, e) => Console.Write(e.GlobalCommandName);
                var output = Output(() => Run(command, factoryDoc)).ToUpperInvariant();
                // FACT_FINISHASSETBUILDER must come before BEDIT. If BEDIT is absent its index is
                // -1, and the range can't hold.
                Assert.InRange(output.IndexOf("FACT_FINISHASSETBUILDER"), 0, output.IndexOf("BEDIT") - 1);
                Assert.Equal((false, true), (context.NeedCloseDocument, context.EnterBlockEditorThroughAssetBuilder));
            });
        }
    }
}
