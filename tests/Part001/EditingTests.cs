/*
 * Runs the inner steps of the commands that edit placed assets and jobs, skipping the dialogs they
 * would show, and checks the drawing, the view models and the command parameter pool afterwards.
 * Helpers build stations, blocks with an optional asset-data version, block references tagged with
 * a family id, and a throwaway asset library. Call and Set reach non-public methods and fields by
 * reflection, so a command can be given the state it would normally gather itself. Documents are
 * discarded, and the library folder and the data-model handler are restored, in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.AssetUpdate.ViewModels;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Models;
using CadHost;
using Xunit;
using static Drawing;

namespace Tests.Part001
{
    /// <summary>Editing placed assets and jobs: FACT_ReplaceWithAsset, FACT_AssetProperties, FACT_MoveAsset, FACT_CopyAsset,
    /// FACT_InsertGroup, FACT_UpdateAssets, Fact_RedefinePath.</summary>
    public class EditingTests
    {
        /// <summary>
        /// Makes a resource instance from a single point on the X axis and names it after its x
        /// value, so Station(doc, 10) is "S10" at 10,0,0.
        /// </summary>
        static ResourceInstance Station(FactoryDocument factoryDoc, double x) =>
            factoryDoc.ResourceService.CreateResourceInstance(new DwgResourceEntityArgs(factoryDoc.NativeDatabase,
                new[] { Append(factoryDoc.NativeDatabase, new DBPoint(new Point3d(x, 0, 0))) }, new Point3d(x, 0, 0)), "S" + x);

        /// <summary>
        /// Matches entries by exact runtime class, so only entities whose class is T itself count,
        /// not classes derived from it. Erased entries are skipped.
        /// </summary>
        static ObjectId[] InModelSpace<T>(Database db) where T : Entity
        {
            using (var tr = db.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead)).Cast<ObjectId>()
                    .Where(id => !id.IsErased && id.ObjectClass == Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(T))).ToArray();
        }

        /// <summary>
        /// The method is found by name alone, so it must not be overloaded on the target's type. An
        /// exception thrown inside it reaches the test wrapped in TargetInvocationException.
        /// </summary>
        static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        /// <summary>
        /// Sets a private instance field found on the object's own runtime type, standing in for
        /// the state a command would normally set up while it runs.
        /// </summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

        /// <summary>Fact_RedefinePath finds its operation in the process browser, whose nodes (FactoryNodeViewModel) name WPF
        /// images: from the operation on, its own steps run here (the mode asked, the points picked, the path redefined).</summary>
        [Fact]
        public void RedefinePathLaysTheLinkThroughThePointsPickedAndDirectTakesThePathAway()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                var container = factoryDoc.ResourceService.FactoryModel.ModelsContainer;
                // A job whose root operation A stands at station 0 and connects to operation B at
                // station 10. The path between them runs from 0,0,0 to 10,0,0.
                var first = new OperationInstance(container, "Job").CreateRootOperation("A");
                first.PrimaryResourceInstance = Station(factoryDoc, 0);
                first.ConnectTo("B", false).EndOperationInstance.PrimaryResourceInstance = Station(factoryDoc, 10);

                // Builds the command with the fields it would normally set itself, pointing it at
                // the connection from A to B. It then asks for the mode from the queued answers. A
                // null mode returns before any request is made, leaving the drawing as it was.
                Action<string[]> redefine = answers =>
                {
                    var command = new RedefinePathCommand();
                    Set(command, "m_factDoc", factoryDoc);
                    Set(command, "m_editor", doc.Editor);
                    Set(command, "m_connectionLineMgr", new ConnectionLineManager(factoryDoc));
                    Set(command, "m_connection", first.ObjectId.Use((Operation op) => op.NextOperation));
                    CommandLine.Enqueue(answers);
                    var mode = (ConnectionMode?)Call(command, "SelectConnectionMode");
                    if (mode == null) return;
                    // Only the Path mode picks points. Any other mode redefines the link with an
                    // empty point list.
                    var points = mode == ConnectionMode.Path ? (System.Collections.Generic.IList<Point3d>)Call(command, "PickPathPoint", first) : new Point3d[0];
                    new RedefinePartPathRequest(first, mode.Value, points).Execute(factoryDoc);
                };
                // Path mode with one picked point at 5,5 and an empty answer that ends the picking
                // gives the vertices 0,0,0, 5,5,0 and 10,0,0.
                redefine(new[] { "Path", "5,5", "" });
                var path = first.NextOperation.ExplicitPath;
                Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(5, 5, 0), new Point3d(10, 0, 0) },
                    path.Use(pl => Enumerable.Range(0, pl.NumberOfVertices).Select(pl.GetPoint3dAt).ToArray()));
                Assert.Single(InModelSpace<Polyline>(doc.Database));
                // A null answer cancels the mode question, so the polyline that was laid stays in
                // the drawing.
                redefine(new string[] { null });
                Assert.False(path.IsErased);
                // An empty answer takes the default mode, which is Direct, and that erases the
                // explicit path.
                redefine(new[] { "" });
                Assert.True(path.IsErased);
                Assert.Equal(ConnectionPathMode.Direct, first.NextOperation.ConnectionPathMode);
            }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>A block named in the drawing, with the entities given and (when version isn't null) asset data of that version.</summary>
        static ObjectId Block(Database db, string name, string version, params Entity[] entities)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var block = new BlockTableRecord { Name = name };
                ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite)).Add(block);
                tr.AddNewlyCreatedDBObject(block, true);
                foreach (var entity in entities) block.AppendEntity(entity);
                // The version is stored as the asset data record's single text value, with type
                // code 1.
                if (version != null) DwgAssetIdentifier.GetAssetDataXrecord(block, true).Data = new ResultBuffer(new TypedValue(1, version));
                tr.Commit();
                return block.ObjectId;
            }
        }

        /// <summary>A reference to the block; an asset instance of the family when it is given.</summary>
        static ObjectId Instance(Database db, ObjectId block, Guid? family)
        {
            var id = Append(db, new BlockReference(Point3d.Origin, block));
            if (family != null)
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // Tags the reference with its family id and the name "Press" as two text
                    // values in its asset data.
                    DwgAssetIdentifier.GetAssetDataXrecord(tr.GetObject(id, OpenMode.ForWrite), true).Data =
                        new ResultBuffer(new TypedValue(1, family.ToString()), new TypedValue(1, "Press"));
                    tr.Commit();
                }
            return id;
        }

        /// <summary>Runs the work with the asset library in a folder of its own holding a family whose drawing has the asset
        /// block "Press" (a point at 1,2 in it, asset data version 2); the library's folder is put back afterwards.</summary>
        static void WithLibrary(Action<Family> work)
        {
            var service = Autodesk.Factory.Core.Main.FactoryCore.AssetDataService;
            // The current library folder is kept here so the finally block can restore it.
            var folder = service.LibraryFolder;
            // A new folder named by a fresh GUID under the temp path means the library holds only
            // the family written below.
            service.LibraryFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(service.LibraryFolder);
            try
            {
                var familyDrawing = new Database(true, true);
                Block(familyDrawing, "Press", "2", new DBPoint(new Point3d(1, 2, 0)));
                // The family's drawing holds "Press" at version 2, against which drawings with a
                // version-1 "Press" count as out of date.
                familyDrawing.SaveAs(Path.Combine(service.LibraryFolder, "press.dwg"), DwgVersion.Current);
                // The drawing path is the bare file name, matching the only drawing saved into the
                // library folder.
                var family = new Family { Id = Guid.NewGuid(), DisplayName = "Press", DwgFilePath = "press.dwg" };
                File.WriteAllText(Path.Combine(service.LibraryFolder, family.Id + ".xml"), Autodesk.Factory.Utils.SerializableUtil.SerializeToString(family));
                // The family is passed on as the service finds it by id, not as the object built
                // above.
                work(service.SearchResult(family.Id));
            }
            finally
            {
                // The folder and everything in it is removed before the service is pointed back at
                // its old library.
                Directory.Delete(service.LibraryFolder, true);
                service.LibraryFolder = folder;
            }
        }

        /// <summary>FACT_UpdateAssets names message boxes (WPF) in OnExecute and DoUpdate; the view model they drive (the
        /// data-model handler set as the add-in's start sets it) lists and updates the instances out of date here.</summary>
        [Fact]
        public void UpdateAssetsListsAnInstanceOutOfDateWithTheLibraryAndRedefinesItsBlockLeavingAssetsNotInTheLibrary()
        {
            // The data-model handler is swapped for the AutoCAD one, as the add-in's start sets
            // it, and put back in the finally block.
            var handler = Autodesk.Factory.FactoryHost.Host.FactoryDataModelHandler;
            Autodesk.Factory.FactoryHost.Host.FactoryDataModelHandler = new Autodesk.Factory.AutoCAD.Addin.Objects.AutoCADFactoryDataModelUtility();
            try
            {
                WithLibrary(family =>
                {
                    var db = new Database(true, true);
                    // A version-1 "Press" block that has no entities, whose reference below is
                    // tagged with the library family's id.
                    var press = Block(db, "Press", "1");
                    var instance = Instance(db, press, family.Id);
                    // This reference is tagged with a random family id that the library does not
                    // hold, so it must not appear in the list.
                    Instance(db, Block(db, "Lathe", "1"), Guid.NewGuid());
                    var update = new RefreshAssetsViewModel(db);
                    var listed = update.AssetFamilies.Single();
                    // The single family listed is the library's family. Its single instance's path
                    // and native object are the reference to "Press".
                    Assert.Equal((family.Id, instance, (object)instance), (listed.Family.Id, (ObjectId)listed.Instances.Single().Path.Single(), listed.Instances.Single().InstanceModel.NativeObject));

                    update.OnExecute();
                    Assert.Equal(RefreshAssetsViewModel.StatusEnum.Success, update.Status);
                    Assert.True(listed.Instances.Single().IsUpdateSuccessful);
                    using (var tr = db.TransactionManager.StartTransaction())
                        Assert.Equal(new Point3d(1, 2, 0), ((DBPoint)tr.GetObject(((BlockTableRecord)tr.GetObject(press, OpenMode.ForRead)).Cast<ObjectId>().Single(), OpenMode.ForRead)).Position);
                    // A new view model finds nothing out of date once the block has been
                    // redefined.
                    Assert.True(new RefreshAssetsViewModel(db).IsUpToDate());
                });
            }
            finally { Autodesk.Factory.FactoryHost.Host.FactoryDataModelHandler = handler; }
        }

        /// <summary>FACT_ReplaceWithAsset shows its family dialog (WPF) in OnExecute, and the replace itself
        /// (AssetUtils.ReplaceAssetInstance/ReplaceBlockInstance) names the block's Rect3D and Matrix3D; what it replaces and
        /// the key parameter values it gives run here.</summary>
        [Fact]
        public void ReplaceWithAssetTakesTheBlockReferencesPickedAndTheKeyValuesOfTheFamilyItsFirstVariantAndTheInstance()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var command = new ReplaceWithAssetCommand();
                // Without any selection the command finds nothing to replace.
                Assert.False((bool)Call(command, "CreateObjectList", doc));
                var reference = Instance(doc.Database, Block(doc.Database, "Press", null), null);
                // A selection holding only a polyline still gives no block reference, so the
                // result stays false.
                doc.Editor.SetImpliedSelection(new[] { Append(doc.Database, new Polyline()) });
                Assert.False((bool)Call(command, "CreateObjectList", doc));
                // With a point and a block reference selected, the list keeps only the reference.
                doc.Editor.SetImpliedSelection(new[] { Append(doc.Database, new DBPoint()), reference });
                Assert.True((bool)Call(command, "CreateObjectList", doc));
                Assert.Equal(new[] { reference }, command.GetType().GetField("objectIdList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command));

                // The family has two variants and three parameters. Width and Height are key
                // parameters, while Colour is not.
                var family = new Family { Variants = { new Variant(), new Variant() } };
                family.FamilyParameters.AddRange(new[] { ("Width", "1", true), ("Height", "2", true), ("Colour", "Red", false) }
                    .Select(p => new InventorParameter { ParameterName = p.Item1, ParameterValue = p.Item2, IsKey = p.Item3 }));
                family.Variants[0].Parameters["Width"] = new AssetKeyParameter { Name = "Width", Value = "3" };
                var instance = new FactoryAssetInstanceModel();
                instance.KeyParameterList.Add(new AssetKeyParameter { Name = "HEIGHT", Value = "5" });
                // Without an instance, Width takes 3 from the first variant in place of the
                // family's 1, Height keeps the family's 2, and Colour is left out because it is
                // not a key parameter.
                Assert.Equal(new[] { "Width=3", "Height=2" }, ((System.Collections.Generic.Dictionary<string, string>)Call(command, "ParameterDictionary", family, null)).Select(p => p.Key + "=" + p.Value));
                // The instance's "HEIGHT" replaces Height's value with 5 even though its case
                // differs, so key names match regardless of case.
                Assert.Equal(new[] { "Width=3", "Height=5" }, ((System.Collections.Generic.Dictionary<string, string>)Call(command, "ParameterDictionary", family, instance)).Select(p => p.Key + "=" + p.Value));
            }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>FACT_AssetProperties opens its view (WPF) in OnExecute; the block's view model it builds and saves runs here.</summary>
        [Fact]
        public void AssetPropertiesSavesTheNamedBlocksAssetDataAndRefusesAnAnonymousOrAssetInstanceBlock()
        {
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var command = new AssetPropertiesCommand();
                var press = Block(doc.Database, "Press", null);
                // The view model is built for a named block that has no asset data yet, and it
                // shows the block's name as the asset name.
                var properties = (AssetBlockViewModel)Call(command, "CreateBlockViewModel", doc.Database, press);
                Assert.Equal("Press", properties.AssetName);
                properties.AssetName = "Press P-1";
                // The height is written in the current culture, so it parses to 2.5 whatever
                // decimal separator the culture uses.
                properties.ExtrusionHeight = 2.5.ToString(System.Globalization.CultureInfo.CurrentCulture);
                properties.Save();
                var saved = ACADAssetPublishUtils.GetAssetDataFromBlockId(press);
                Assert.Equal(("Press P-1", 2.5), (saved.Name, saved.ExtrusionHeight));

                // An anonymous block, whose name starts with "*", gets no view model.
                Assert.Null(Call(command, "CreateBlockViewModel", doc.Database, Block(doc.Database, "*U1", null)));
                // A block that already carries asset data also gets no view model.
                Assert.Null(Call(command, "CreateBlockViewModel", doc.Database, Block(doc.Database, "Lathe", "1")));
            }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>FACT_InsertGroup names a message box in GetFileName and Matrix3D in OnExecute (WPF); the group file's check
        /// and the placing jig it runs work here.</summary>
        [Fact]
        public void InsertGroupTakesOnlyADrawingWithAssetsAndPlacesEachCopyAtThePointAndAngleGivenUntilCancelled()
        {
            var file = new Database(true, true);
            Instance(file, Block(file, "Plain", null), null);
            // A drawing whose only reference carries no asset data is not accepted as a group
            // file.
            Assert.False(InsertAssetGroupUtils.ValidateSelectedFile(file));
            Instance(file, Block(file, "Press", "1"), Guid.NewGuid());
            // Adding one reference tagged with a family makes the same drawing acceptable.
            Assert.True(InsertAssetGroupUtils.ValidateSelectedFile(file));

            var doc = Application.DocumentManager.Add(null);
            try
            {
                var group = Block(doc.Database, "Group", null);
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    var reference = new BlockReference(Point3d.Origin, group);
                    AssetUtils.AddBlockReference(doc.Database, reference, tr);
                    // The third argument is the jig's out parameter. Reflection writes it back
                    // into args, where the asserts read it.
                    var args = new object[] { doc.Editor, reference, null };
                    var jig = typeof(PlaceGroupCommand).GetMethod("JigGroup", BindingFlags.NonPublic | BindingFlags.Instance);
                    // Placing the copy at 5,5 with an angle of 90 degrees rotates the point 1,0,0
                    // to 0,1,0 and moves it to 5,6,0.
                    CommandLine.Enqueue("5,5", "90");
                    jig.Invoke(new PlaceGroupCommand(), args);
                    Assert.Equal((false, new Point3d(5, 5, 0)), ((bool)args[2], reference.Position));
                    Assert.True(new Point3d(5, 6, 0).IsEqualTo(new Point3d(1, 0, 0).TransformBy(reference.BlockTransform)));
                    // A null answer at the angle cancels the placement, so the out parameter comes
                    // back true.
                    CommandLine.Enqueue("1,1", null);
                    jig.Invoke(new PlaceGroupCommand(), args);
                    Assert.True((bool)args[2]);
                }
            }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>FACT_MoveAsset and FACT_CopyAsset ask for the folder in a modal WinForms dialog that the host's command line
        /// can't answer; how each takes the asset left for it in the parameter pool runs here.</summary>
        [Fact]
        public void MoveAndCopyAssetEachTakeTheirOwnEntryOfTheParameterPoolOnceAndDoNothingWithoutAnAsset()
        {
            // The move and copy commands each read their asset from their own key in the shared
            // parameter pool.
            const string move = FactoryCommandParameterPool.PARAMETER_COMMAND_MOVEASSET_ASSETINFO, copy = FactoryCommandParameterPool.PARAMETER_COMMAND_COPYASSET_ASSETINFO;
            FactoryCommandParameterPool.SetCommandParameter(move, "no asset");
            FactoryCommandParameterPool.SetCommandParameter(copy, "no asset");
            // The move command takes and clears only its own entry, which here holds a string
            // rather than an asset. The copy entry is still there afterwards.
            CommandEntryPoints.FactShowMoveAssetDialog();
            Assert.Equal((null, "no asset"), (FactoryCommandParameterPool.GetCommandParameter(move), FactoryCommandParameterPool.GetCommandParameter(copy)));
            CommandEntryPoints.FactShowCopyAssetDialog();
            Assert.Null(FactoryCommandParameterPool.GetCommandParameter(copy));
        }
    }
}
