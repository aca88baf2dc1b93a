/*
 * Tests that publish drawing blocks as families of the asset library, one at a time through the
 * builder and the publish dialog's view model, and in batches from folders of drawings.
 * WithLibrary points the asset data service at a temp library for one callback and puts the user's
 * folder back afterwards; the tests nest InTheBuilder inside it, so the library is already swapped
 * when the drawing and its builder block are made. PublishDialog prepares the view model, and
 * setting IsValidated is what runs the publish. BatchPublish repeats the batch dialog's publish
 * steps on block view models from BatchPublishFolderViewModel. The later tests drive the host
 * console's 3D view script and the proxy explode check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.DwgUtils;
using Xunit;
using static Drawing;

namespace Tests.Part001
{
    /// <summary>Publishing assets, begun behind the licence check. FACT_PublishAsset's and FACT_BatchPublish's
    /// commands hold their progress window (a WPF Window field) and can't load here, nor can the batch dialog's view model (an
    /// ImageSource field); FACT_BatchExplode's OnExecute names WPF's MessageBoxButton. Their steps up to the publisher and the
    /// explode run here. The host's console is looked for beside Mono, so the publisher publishes without the 3D view.</summary>
    public class PublishingTests
    {
        /// <summary>
        /// Adds a block definition with the given name and entities to the database's block table
        /// and returns its id; the definition is added to the transaction before the entities are
        /// appended.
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

        /// <summary>
        /// A fresh folder named by a new GUID, so every call gets its own empty directory.
        /// </summary>
        static string TempFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        /// <summary>Runs the work with the asset library in a folder of its own; the user's is put back afterwards.</summary>
        static void WithLibrary(Action<string> work)
        {
            var service = FactoryCore.AssetDataService;
            // The user's library folder is kept so the finally block can put it back after the
            // temp library is deleted.
            var userFolder = service.LibraryFolder;
            service.LibraryFolder = TempFolder();
            try { work(service.LibraryFolder); }
            finally
            {
                // The temp library and everything published into it are deleted before the service
                // points at the user's folder again.
                Directory.Delete(service.LibraryFolder, true);
                service.LibraryFolder = userFolder;
                // The service is refreshed once the user's folder is back in place.
                service.Refresh(DataSourceType.None);
            }
        }

        /// <summary>A drawing in the asset builder on the block "Press".</summary>
        static void InTheBuilder(Action<FactoryDocument> work)
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                // NewAssetBuilderContext must run before SelectedBlockID is set, because the ID is
                // stored on the context it creates.
                factoryDoc.NewAssetBuilderContext();
                // The builder's block is "Press", holding a single point at 4,2,0.
                factoryDoc.AssetBuilderContext.SelectedBlockID = Block(doc.Database, "Press", new DBPoint(new Point3d(4, 2, 0)));
                work(factoryDoc);
            }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>PublishAssetCommand.OnExecute up to its dialog (to the library, the dialog's first destination), then the
        /// dialog's OK as far as its checks (PublishAssetView.OnOK); setting IsValidated publishes.</summary>
        static PublishAssetViewModel PublishDialog(FactoryDocument doc)
        {
            // The pivot transform is set on the builder's block before the view models read it.
            AssetBuilderUtil.SetImport3DModelPivotTransform(doc);
            var blocks = new CreateAssetViewModel(doc.AssetBuilderContext.SelectedBlockID);
            // The block is marked as an asset and saved only if that marking changed it, so the
            // second and later publishes of one block do not save it again.
            blocks.SelectedBlock.IsAsset = true;
            if (blocks.SelectedBlock.IsModified) blocks.SelectedBlock.Save();
            var publish = new PublishAssetViewModel(blocks) { PublishContext = new ACADPublishContext { AssetBuilderContext = doc.AssetBuilderContext } };
            // Every block in the dialog is selected, then ApplyChanges is called, so setting
            // IsValidated publishes all of them.
            publish.SelectAllBlocks(true);
            publish.ApplyChanges();
            return publish;
        }

        /// <summary>
        /// Null when the library holds no family with that display name; SingleOrDefault throws if
        /// two families share the name.
        /// </summary>
        static Family LibraryFamily(string name) => FactoryCore.AssetDataService.AssetDataSources.Values.SingleOrDefault(f => f.DisplayName == name);

        static string[] BlockNames(string drawing)
        {
            using (var db = new Database(false, true))
            {
                // The published drawing is read into a side database; the using block disposes of
                // it once the names are taken.
                db.ReadDwgFile(drawing, FileOpenMode.OpenForReadAndAllShare, true, null);
                using (var tr = db.TransactionManager.StartTransaction())
                    return ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead)).Cast<ObjectId>()
                        .Select(id => ((BlockTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name).ToArray();
            }
        }

        [Fact]
        public void PublishAssetPublishesTheBuildersBlockAsAFamilyOfTheLibraryWithAWarningWhereTheConsoleIsMissing()
        {
            WithLibrary(library => InTheBuilder(doc =>
            {
                var publish = PublishDialog(doc);
                // A first publish into an empty library has no folder collisions, republished
                // assets or duplicates.
                Assert.Empty(publish.GetAssetsWithFolderNameCollisions().Concat(publish.GetRepublishedAssets()).Concat(publish.GetDuplicateAssets()));
                publish.IsValidated = true;

                var family = LibraryFamily("Press");
                // The family's drawing is written to a folder named after the asset inside the
                // library.
                Assert.Equal(Path.Combine(library, "Press", "Press.dwg"), family.DwgFilePath);
                // Inside the family drawing, the block is renamed to the asset name joined by an
                // underscore to the variant's ID.
                Assert.Contains("Press_" + family.Variants.Single().ID, BlockNames(family.DwgFilePath));
                // The host console is not found, so no 3D view file is written; this matches
                // Has3dPublishWarning being true below.
                Assert.False(File.Exists(family.DwfFilePath));
                // A missing 3D view is only a warning: the context has no error and the single
                // asset still succeeded.
                Assert.Equal((false, true, true), (publish.PublishContext.HasError, publish.PublishContext.Has3dPublishWarning, publish.PublishContext.Assets.Single().Succeeded));
                // The asset data read back from the builder's block carries the published name.
                Assert.Equal("Press", ACADAssetPublishUtils.GetAssetDataFromBlockId(doc.AssetBuilderContext.SelectedBlockID).Name);
            }));
        }

        [Fact]
        public void PublishingAgainMakesANewVersionOfTheFamilyFoundThereAndANewAssetsFolderTakenAlreadyCollides()
        {
            WithLibrary(library => InTheBuilder(doc =>
            {
                // A folder already named Press in the library makes the new asset collide before
                // anything has been published.
                Directory.CreateDirectory(Path.Combine(library, "Press"));
                Assert.Equal(new[] { "Press" }, PublishDialog(doc).GetAssetsWithFolderNameCollisions());
                // With the folder gone, the first publish goes through.
                Directory.Delete(Path.Combine(library, "Press"));
                PublishDialog(doc).IsValidated = true;
                var first = LibraryFamily("Press");

                var again = PublishDialog(doc);
                // Once published, the same block is reported as republished rather than as a
                // collision with its own folder.
                Assert.Equal(new[] { "Press" }, again.GetRepublishedAssets());
                Assert.Empty(again.GetAssetsWithFolderNameCollisions());
                again.IsValidated = true;
                var republished = LibraryFamily("Press");
                // Republishing keeps the family's ID, its first variant's ID and its drawing path.
                Assert.Equal((first.Id, first.Variants[0].ID, first.DwgFilePath), (republished.Id, republished.Variants[0].ID, republished.DwgFilePath));
            }));
        }

        /// <summary>The command's PublishStarted handler gives the context the token its progress window's Cancel sets.</summary>
        [Fact]
        public void APublishCancelledBeforeItsFirstAssetPublishesNothingAndIsMarkedCancelled()
        {
            WithLibrary(library => InTheBuilder(doc =>
            {
                var publish = PublishDialog(doc);
                // The handler swaps in a token that is already cancelled, so the publish stops
                // before its first asset.
                publish.PublishStarted += (sender, e) => publish.PublishContext.CancelToken = new CancellationToken(true);
                // The cancellation comes out of the IsValidated setter as an exception, and
                // Canceled stays true afterwards.
                Assert.Throws<OperationCanceledException>(() => publish.IsValidated = true);
                Assert.True(publish.Canceled);
                // Nothing at all is written to the library, not even the asset's folder.
                Assert.Empty(Directory.GetFileSystemEntries(library));
            }));
        }

        /// <summary>BatchPublishViewModel.OkExecute's publish to the library (the view model can't load here): each block read
        /// from its drawing (a model space made a block of its own first), saved as an asset and published.</summary>
        static ACADPublishContext BatchPublish(IEnumerable<BatchPublishBlockViewModel> blocks)
        {
            // The destination view model picks the library as the target, and its data source and
            // category path are copied into the context.
            var destination = new PublishDestinationViewModel(new PublishContext()) { PublishTarget = PublishTargetType.Library };
            var context = new ACADPublishContext { PublishTargetType = destination.PublishTarget, TargetDataSource = destination.TargetDataSource, TargetCategoryPath = destination.TargetCategoryPath };
            var databases = new List<Database>();
            foreach (var block in blocks)
            {
                // A model space entry is first turned into a block in a temp file, so PathName and
                // Name name a drawing and block that can be read below.
                if (block.IsModelSpace) block.ConvertModelSpaceToBlockInTempFile();
                var db = new Database(false, true);
                db.ReadDwgFile(block.PathName, FileOpenMode.OpenForReadAndAllShare, true, null);
                // Each database stays open until PublishAssets returns, because the asset view
                // models are built on block definitions read from it; they are disposed only
                // afterwards.
                databases.Add(db);
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var blockDef = (BlockTableRecord)((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead))[block.Name].GetObject(OpenMode.ForRead);
                    // ExtrusionHeight is given as the string "0", and the asset name comes from
                    // the batch entry rather than the block's own name.
                    var asset = new AssetBlockViewModel(blockDef) { AssetName = block.AssetName, ExtrusionHeight = "0", IsAsset = true };
                    asset.Save();
                    context.Assets.Add(new ACADAssetPublishData(asset));
                    tr.Commit();
                }
            }
            // All assets are published in one call on the filled context, which records per-asset
            // success and the overall error.
            new ACADAssetPublisher(context).PublishAssets();
            databases.ForEach(db => db.Dispose());
            return context;
        }

        static string SaveDrawing(string folder, string name, Action<Database> make)
        {
            var db = new Database(true, true);
            make(db);
            // Creates the folder, including parents, before saving, so SaveDrawing can write into
            // a subfolder that does not exist yet.
            var file = Path.Combine(Directory.CreateDirectory(folder).FullName, name + ".dwg");
            db.SaveAs(file, DwgVersion.Current);
            return file;
        }

        /// <summary>The batch dialog's tree of the folder chosen, its list of blocks to exclude told of each change (as the view
        /// model joins them), and what OK publishes: the blocks shown and marked.</summary>
        [Fact]
        public void BatchPublishOffersTheNamedBlocksOfEachDrawingOrItsModelSpaceAndPublishesThemLeavingOutTheExcluded()
        {
            var folder = TempFolder();
            try
            {
                // "Title" is on the exclusion list and "*U1" is an anonymous block name, so only
                // Press and Lathe are offered from this drawing.
                SaveDrawing(folder, "plant", db => { foreach (var name in new[] { "Press", "Lathe", "Title", "*U1" }) Block(db, name, new DBPoint(Point3d.Origin)); });
                // A drawing with no named blocks, only a point in model space, is offered as its
                // model space under the drawing's name.
                SaveDrawing(folder, "site", db => Append(db, new DBPoint(new Point3d(1, 1, 0))));
                // A subfolder whose drawing has neither blocks nor model space content does not
                // appear in the tree, so the cast to file view models below does not throw.
                SaveDrawing(Path.Combine(folder, "empty"), "blank", db => { });
                // The exclusion text is split into the block list; "title" still leaves out
                // "Title", so the match ignores case.
                var excluded = new ExcludedBlocksViewModel("title; ");
                var tree = new BatchPublishFolderViewModel(folder, excluded.BlockList, false);
                // Hooks the exclusion list's changes to the tree's filter, as the dialog's view
                // model joins them.
                excluded.ListChanged = () => tree.ApplyFilters(excluded.BlockList);

                var files = tree.Children.Cast<BatchPublishFileViewModel>().ToArray();
                Assert.Equal(new[] { "plant.dwg", "site.dwg" }, files.Select(f => f.Name));
                Assert.Equal(new[] { "Press", "Lathe" }, files[0].Blocks.Select(b => b.Name));
                Assert.Equal(("site", true), (files[1].Blocks.Single().AssetName, files[1].Blocks.Single().IsModelSpace));
                // Adding to the list fires ListChanged, and the tree drops Lathe at once.
                excluded.BlockList.Add("Lathe");
                Assert.Equal(new[] { "Press" }, files[0].Blocks.Select(b => b.Name));

                WithLibrary(library =>
                {
                    // Only entries still shown and marked to publish are passed on, so Lathe,
                    // excluded above, is not published.
                    var context = BatchPublish(files.SelectMany(f => f.Blocks).Where(b => b.ShouldPublish));
                    Assert.False(context.HasError);
                    // One family from the named block and one from the site drawing's model space,
                    // ordered by name.
                    Assert.Equal(new[] { "Press", "site" }, FactoryCore.AssetDataService.AssetDataSources.Values.Select(f => f.DisplayName).OrderBy(n => n));
                    // The model space block published from site is renamed the same way as a named
                    // block: its asset name and variant ID.
                    Assert.Contains("site_" + LibraryFamily("site").Variants[0].ID, BlockNames(LibraryFamily("site").DwgFilePath));
                    // Deletes the temp drawing made when the model space was converted to a block.
                    File.Delete(files[1].Blocks.Single().PathName);
                });
            }
            finally { Directory.Delete(folder, true); }
        }

        [Fact]
        public void ABlockWhoseFolderInTheLibraryCantBeMadeFailsAloneAndTheOthersArePublished()
        {
            var folder = TempFolder();
            try
            {
                SaveDrawing(folder, "plant", db => { Block(db, "Lathe", new DBPoint(Point3d.Origin)); Block(db, "Press", new DBPoint(Point3d.Origin)); });
                WithLibrary(library =>
                {
                    // A file named Lathe takes the place of the folder that block's family needs,
                    // so only that asset fails.
                    File.WriteAllText(Path.Combine(library, "Lathe"), "");
                    // A null exclusion list leaves every named block in, so both Lathe and Press
                    // are published.
                    var context = BatchPublish(new BatchPublishFolderViewModel(folder, null, false).Children.Cast<BatchPublishFileViewModel>().Single().Blocks);
                    // Assets keep the order of the drawing's block entries; the failure is
                    // recorded on Lathe alone while Press still succeeds.
                    Assert.Equal(new[] { ("Lathe", false), ("Press", true) }, context.Assets.Select(a => (a.AssetBlockVM.AssetName, a.Succeeded)));
                    // One failed asset is enough to set HasError for the whole batch.
                    Assert.True(context.HasError);
                    Assert.Equal(new[] { "Press" }, FactoryCore.AssetDataService.AssetDataSources.Values.Select(f => f.DisplayName));
                });
            }
            finally { Directory.Delete(folder, true); }
        }

        /// <summary>The publisher makes the 3D view with the host's console (ACADAssetPublishUtils.CreateAssetDwf, which looks
        /// for it beside the running program): the sheet list from the shipped template and the script, run by the console's stand-in.</summary>
        [Fact]
        public void TheConsoleWritesTheAssetsViewFileFromTheSheetListAndScriptThePublisherMakes()
        {
            var folder = TempFolder();
            try
            {
                var dwg = SaveDrawing(folder, "Press", db => Append(db, new DBPoint(new Point3d(4, 2, 0))));
                var dwf = Path.ChangeExtension(dwg, ".dwf");
                // Calls a private static method of ACADAssetPublishUtils by name and returns its
                // string result, the path of the file it wrote.
                Func<string, object[], string> call = (name, args) => (string)typeof(ACADAssetPublishUtils).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
                // The sheet list is made from the drawing and the view file path, and the script
                // is made from that sheet list.
                var script = call("CreateScriptFile", new object[] { call("CreateDSDFile", new object[] { dwg, dwf }) });
                // The console is found from the test assembly's folder by climbing four folders
                // and going into the stubs build output.
                var console = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PublishingTests).Assembly.CodeBase).LocalPath), "../../../../stubs/CadHost/bin/Debug/net48/accoreconsole.exe");
                // Exit code 0 means the console ran the script on the drawing to the end.
                Assert.Equal(0, ACADAssetPublishUtils.SpawnProcess(console, $"/i \"{dwg}\" /s \"{script}\"", folder));
                var view = File.ReadAllLines(dwf);
                // The view has a sheet line for the drawing's model layout, named after the
                // drawing, with the drawing path.
                Assert.Contains("sheet Press-Model " + dwg, view);
                // The point at 4,2,0 appears as a DBPoint entity whose line ends with both corners
                // of its extents.
                Assert.Contains(view, line => line.StartsWith("entity DBPoint ") && line.EndsWith(" 4,2,0 4,2,0"));
            }
            finally { Directory.Delete(folder, true); }
        }

        [Fact]
        public void BatchExplodeIsNeededForProxiesInModelSpaceOnlyAndReplacesThemLeavingTheRest()
        {
            var db = new Database(true, true);
            var point = Append(db, new DBPoint(Point3d.Origin));
            Block(db, "Holder", new ProxyEntity());
            // A proxy inside a block definition does not make the drawing need exploding; only a
            // proxy in model space does.
            Assert.False(db.NeedsExploding());
            var proxy = Append(db, new ProxyEntity());
            Assert.True(db.NeedsExploding());
            // BatchExplode erases the model space proxy and leaves the point, after which the
            // drawing no longer needs exploding.
            db.BatchExplode();
            Assert.Equal((true, false), (proxy.IsErased, point.IsErased));
            Assert.False(db.NeedsExploding());
        }
    }
}
