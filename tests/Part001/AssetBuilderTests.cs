/*
 * Drives the add-in's asset builder and connector commands inside a hosted drawing and checks what
 * they leave behind. InTheBuilder opens a new document, gives it a builder context holding a
 * selected block and an imported model reference, runs the test's work, and then discards the
 * document even if the work throws. Commands run either through Run, which reaches their
 * non-public OnExecute by reflection, or through Host.Run, and Sent collects what they queued on
 * the command line. Assertions read block transforms, model space, asset data and preferences back
 * from the drawing. The last two tests check the snap overrule registration and the KD tree on
 * their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using CadHost;
using Xunit;
using static Drawing;

namespace Tests.Part001
{
    /// <summary>The asset builder and connectors, begun behind the licence check. Entering and finishing
    /// the builder show the block browser (BlockBrowserControl) and a message box, associating and validating the 3D model
    /// their dialogs, and a connector carries a WPF colour: those run as far as their own steps do here.</summary>
    public class AssetBuilderTests
    {
        /// <summary>
        /// Looks up a non-public instance OnExecute whose single parameter type is the document's
        /// runtime type and invokes it. The TargetInvocationException that reflection wraps around
        /// any failure is unwrapped, so Assert.Throws sees the command's own exception type, such
        /// as the FileNotFoundException expected in the landing-plane test.
        /// </summary>
        static void Run(AddinCommand command, object document)
        {
            try
            {
                command.GetType().GetMethod("OnExecute", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { document.GetType() }, null)
                    .Invoke(command, new[] { document });
            }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>
        /// Collects every entry still queued on the command line by prompting with an empty message
        /// until none remain, trimming each one. The queue is empty afterwards, so a later check of
        /// Sent only sees what was queued after this call.
        /// </summary>
        static List<string> Sent()
        {
            var sent = new List<string>();
            while (CommandLine.HasQueued) sent.Add(CommandLine.Prompt("").Trim());
            return sent;
        }

        /// <summary>
        /// The record is added to the block table and registered with the transaction before the
        /// entities are appended, so the entities join the database through it. The transaction is
        /// committed before the id is returned.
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

        /// <summary>A drawing in the asset builder on the block "Press" (points spanning 0,0,0 to 4,2,1), with an imported 3D
        /// model: a reference of a block holding a 2 by 2 region at height 3.</summary>
        static void InTheBuilder(Action<FactoryDocument, AssetBuilderContext> work)
        {
            // A new document per call keeps each test's blocks and handles apart, and the finally
            // block discards it without saving.
            var doc = Application.DocumentManager.Add(null);
            try
            {
                var factoryDoc = FactoryDocument.Add(doc);
                // The context only exists after NewAssetBuilderContext, so it is read back from
                // the document afterwards rather than kept from before.
                factoryDoc.NewAssetBuilderContext();
                var context = factoryDoc.AssetBuilderContext;
                // The two points make the block's extents run from 0,0,0 to 4,2,1. GetBlockExtents
                // on the next line can only read them once the block has been committed here.
                context.SelectedBlockID = Block(doc.Database, "Press", new DBPoint(Point3d.Origin), new DBPoint(new Point3d(4, 2, 1)));
                context.SelectedBlockName = "Press";
                context.SelectedBlockExtents = AssetBuilderUtil.GetBlockExtents(context.SelectedBlockID);
                var square = new Polyline { Closed = true, Elevation = 3 };
                // Each vertex is inserted at the current vertex count, so the four corners stay in
                // the order given and close into a 2 by 2 square at elevation 3.
                foreach (var (x, y) in new[] { (0, 0), (2, 0), (2, 2), (0, 2) }) square.AddVertexAt(square.NumberOfVertices, new Point2d(x, y), 0, 0, 0);
                // CreateFromCurves returns a collection of regions, and the one square gives the
                // single region taken at index 0.
                var face = (Entity)Region.CreateFromCurves(new DBObjectCollection { square })[0];
                // The reference sits at the origin with no rotation or scale, so its
                // BlockTransform starts as the identity, which the landing-plane test checks
                // first.
                context.Import3DModelID = Append(doc.Database, new BlockReference(Point3d.Origin, Block(doc.Database, "Model", face)));
                work(factoryDoc, context);
            }
            finally { doc.CloseAndDiscard(); }
        }

        /// <summary>
        /// Used to compare axis directions after a transform, where an exact flip or non-flip of Z
        /// is expected.
        /// </summary>
        static readonly Tolerance Exact = new Tolerance(1e-9, 1e-9);

        /// <summary>
        /// Reads the imported model reference's current BlockTransform. The transaction is only
        /// read from and is disposed without a commit.
        /// </summary>
        static Matrix3d ModelTransform(AssetBuilderContext context)
        {
            using (var tr = context.Import3DModelID.Database.TransactionManager.StartTransaction())
                return ((BlockReference)tr.GetObject(context.Import3DModelID, OpenMode.ForRead)).BlockTransform;
        }

        [Fact]
        public void TheLandingPlaneSetsTheModelOnThePickedFaceFlipsItOnYesAndPutsItBackOnEscape()
        {
            InTheBuilder((factoryDoc, context) =>
            {
                // The face is picked among the model's exploded pieces, each time the next object the drawing makes.
                var next = context.Import3DModelID.Handle.Value;
                // Each call queues the next handle as the face to pick, followed by the answer to
                // the command's question. The command then runs until the ribbon refresh throws.
                // If the model's handle is h, the three calls pick h+1, h+2 and h+3 in turn.
                Action<string> land = answer =>
                {
                    CommandLine.Enqueue(new Handle(++next).ToString(), answer);
                    // Its last step, the ribbon's refresh (RibbonUtil.UpdateRibbons), names WPF's CommandManager.
                    Assert.Throws<FileNotFoundException>(() => Run(new DefineLandingPlaneCommand(), factoryDoc));
                };
                // A null answer ends the question without a choice, and the model's transform must
                // still be the identity afterwards.
                land(null);
                Assert.Equal(Matrix3d.Identity, ModelTransform(context));
                // An empty answer places the model. The face's centre at 1,1,3 lands on 2,1,0,
                // which is the middle of the block's 0..4 by 0..2 extents at its lowest height 0,
                // and the model's Z axis ends up pointing down.
                land("");
                var placed = ModelTransform(context);
                Assert.True(new Point3d(2, 1, 0).IsEqualTo(new Point3d(1, 1, 3).TransformBy(placed)));
                Assert.True(Vector3d.ZAxis.Negate().IsEqualTo(Vector3d.ZAxis.TransformBy(placed), Exact));
                // The exploded pieces went with the aborted pick: only the model stands.
                Assert.Equal(new[] { context.Import3DModelID }, ModelSpace(factoryDoc));

                // Applying the inverse of the placement returns the model to the identity, so the
                // "Yes" run starts from the same pose as the first one.
                AssetBuilderUtil.TransformBlockReference(factoryDoc.NativeDocument, context.Import3DModelID, placed.Inverse());
                // With "Yes" the face centre again lands on 2,1,0, but this time Z stays pointing
                // up.
                land("Yes");
                Assert.True(new Point3d(2, 1, 0).IsEqualTo(new Point3d(1, 1, 3).TransformBy(ModelTransform(context))));
                Assert.True(Vector3d.ZAxis.IsEqualTo(Vector3d.ZAxis.TransformBy(ModelTransform(context)), Exact));
            });
        }

        /// <summary>
        /// Lists the model space entries that are not erased, in the order the record enumerates
        /// them.
        /// </summary>
        static ObjectId[] ModelSpace(FactoryDocument doc)
        {
            using (var tr = doc.NativeDatabase.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(doc.NativeDatabase), OpenMode.ForRead)).Cast<ObjectId>().Where(id => !id.IsErased).ToArray();
        }

        /// <summary>FACT_EnterAssetBuilder and FACT_FinishAssetBuilder record entering and leaving in the block's asset
        /// data, and leaving saves the associated model and where it was moved to: what the next entry reads back.</summary>
        [Fact]
        public void LeavingTheBuilderWritesTheAssociatedModelAndItsPlaceBackIntoTheAssetBlock()
        {
            InTheBuilder((factoryDoc, context) =>
            {
                context.Associated3DModelPath = Path.Combine(Path.GetTempPath(), "press.stp");
                // Recording the entry into the builder sets the flag in the selected block's asset
                // data, which the next line reads back.
                AssetBuilderUtil.SaveEnterLeaveAB(factoryDoc, true);
                Assert.True(ACADAssetPublishUtils.GetAssetDataFromBlockId(context.SelectedBlockID, true).IsUnderAssetBuilderEnvironment);
                // A displacement of 1 along X gives the model a pivot transform that is not the
                // identity, and the check at the end depends on this.
                AssetBuilderUtil.TransformBlockReference(factoryDoc.NativeDocument, context.Import3DModelID, Matrix3d.Displacement(new Vector3d(1, 0, 0)));

                // PreLeaveAssetBuilderEnvironment's steps before the block browser (whose control is WPF's).
                AssetBuilderUtil.SaveAssociate3DInformation(factoryDoc);
                // The imported model is removed after its information is saved and before leaving
                // is recorded, which is the order the leave steps follow.
                AssetBuilderUtil.RemoveImport3dModel(factoryDoc);
                AssetBuilderUtil.SaveEnterLeaveAB(factoryDoc, false);
                var saved = ACADAssetPublishUtils.GetAssetDataFromBlockId(context.SelectedBlockID, true);
                Assert.Equal(("Press", context.Associated3DModelPath, false), (saved.Name, saved.Associate3DPath, saved.IsUnderAssetBuilderEnvironment));
                // A fresh context holding only the block id stands for the next entry into the
                // builder. Everything else it shows comes from reading back what was saved.
                factoryDoc.NewAssetBuilderContext();
                factoryDoc.AssetBuilderContext.SelectedBlockID = context.SelectedBlockID;
                AssetBuilderUtil.ReadAssociate3DModelInformation(factoryDoc, true);
                Assert.Equal((context.Associated3DModelPath, false), (factoryDoc.AssetBuilderContext.Associated3DModelPath, factoryDoc.AssetBuilderContext.IsUnderAssetBuilderEnvironment));
                Assert.NotEqual(Matrix3d.Identity, factoryDoc.AssetBuilderContext.Associated3DModelPivotTransform);
            });
        }

        /// <summary>Typed in the asset builder (the host keeps CommandEntryPoints' FACT_Move3D and FACT_Rotate3D, and refuses the ribbon
        /// commands' later definitions), the gizmos select the imported model and send the host's move and rotate; the ribbon's gizmo
        /// buttons are available while the builder holds that model.</summary>
        [Fact]
        public void TypedGizmosSelectTheImportedModelAndSendTheHostsMoveAndRotateWhileTheBuilderHoldsTheModel()
        {
            // The host's load output has to record the refused redefinition, so the typed names
            // resolve to the CommandEntryPoints versions.
            Assert.Contains("; error: command FACT_ROTATE3D is defined already", StartTests.Loaded.Value);
            InTheBuilder((factoryDoc, context) =>
            {
                Host.Run("FACT_Move3D");
                // After the move gizmo runs, the implied selection holds exactly the imported
                // model.
                Assert.Equal(new[] { context.Import3DModelID }, factoryDoc.NativeDocument.Editor.SelectImplied().Value.GetObjectIds());
                Assert.Contains("_3dmove", Sent());
                Host.Run("FACT_Rotate3D");
                Assert.Contains("_3drotate", Sent());
                // The flag follows the context's imported model id: it is true while the id is set
                // and false once it is cleared to ObjectId.Null.
                Assert.True(Autodesk.Factory.AutoCAD.Addin.Ribbon.SendStringToExecuteCommandHandler.IsValidating3dModel);
                context.Import3DModelID = ObjectId.Null;
                Assert.False(Autodesk.Factory.AutoCAD.Addin.Ribbon.SendStringToExecuteCommandHandler.IsValidating3dModel);
            });
        }

        /// <summary>FACT_Associate3D's dialog is WPF: its view model, built as the command builds it (from the block's record once the
        /// command's transaction has ended), shows the block's values, and the choices the command saves from it are shown next time.</summary>
        [Fact]
        public void TheAssociate3dViewModelShowsTheBlocksValuesAndTheChoicesSavedFromIt()
        {
            InTheBuilder((factoryDoc, context) =>
            {
                // Opens the block's record in an open-close transaction that is committed and
                // ended before the view model is built from it, the same way the command builds
                // it.
                Func<Autodesk.Factory.AutoCAD.Addin.ViewModels.Associate3dViewModel> viewModel = () =>
                {
                    BlockTableRecord record;
                    using (var tr = factoryDoc.NativeDatabase.TransactionManager.StartOpenCloseTransaction())
                    {
                        record = (BlockTableRecord)tr.GetObject(context.SelectedBlockID, OpenMode.ForRead);
                        tr.Commit();
                    }
                    return new Autodesk.Factory.AutoCAD.Addin.ViewModels.Associate3dViewModel(record, true);
                };
                // The saved unit is millimetres, which the view model shows as "mm". The height
                // appears as 12.5 formatted in the current culture.
                ACADAssetPublishUtils.SetAssetDataToBlock(context.SelectedBlockID, new Autodesk.Factory.Core.AssetPublish.Objects.ACADAssetData
                    { Associate3DPath = "press.stp", EnableExtrusion = true, ExtrusionHeight = 12.5, KeepOriginal3D = true, Unit = Autodesk.Factory.Core.Utilities.LengthUnit.Millimeter });
                var shown = viewModel();
                Assert.Equal(("press.stp", true, 12.5.ToString(), "mm", true), (shown.Associated3dPath, shown.IsExtrude3d, shown.ExtrusionHeight, shown.Unit, shown.IsKeepOriginal3D));

                (shown.IsExtrude3d, shown.ExtrusionHeight, shown.Unit, shown.IsKeepOriginal3D) = (false, "3", "cm", false);
                (context.EnableExtrusion, context.Extrude3DHeight, context.Extrude3DUnit, context.KeepOriginal3D) =
                    (shown.IsExtrude3d, Convert.ToDouble(shown.ExtrusionHeight), shown.Unit, shown.IsKeepOriginal3D);
                // Saving writes the context's extrusion choices into the block's asset data, and
                // the new view model on the next line reads them back from there.
                AssetBuilderUtil.SaveExtrude3DHeightInformation(factoryDoc);
                var again = viewModel();
                Assert.Equal((false, "3", "cm", false), (again.IsExtrude3d, again.ExtrusionHeight, again.Unit, again.IsKeepOriginal3D));
            });
        }

        [Fact]
        public void BuilderCommandsRunOutsideTheBuilderOnlyWarn()
        {
            // The document gets a FactoryDocument but no builder context, so every builder command
            // sees that it is outside the builder.
            var doc = Application.DocumentManager.Add(null);
            try
            {
                FactoryDocument.Add(doc);
                // Each of the six entry points must produce exactly the warning text and nothing
                // else.
                foreach (Action command in new Action[] { CommandEntryPoints.FactMove3D, CommandEntryPoints.FactRotate3D, new CloseAssetBuilderCommand().ACADEntryPoint,
                    new DefineLandingPlaneCommand().ACADEntryPoint, new Associate3dCommand().ACADEntryPoint, new Gizmo_MoveCommand().ACADEntryPoint })
                    Assert.Equal(Resources.WarningMsg_WhenExecuteABCommandOutOfAB, Output(command));
                // None of the commands queued anything on the command line, so none of them went
                // on to send the host's move or rotate.
                Assert.Empty(Sent());
            }
            finally { doc.CloseAndDiscard(); }
        }

        [Fact]
        public void ConnectorSnappingIsSwitchedOnAndOffSavedAndAskedWithTheCurrentSettingAsDefault()
        {
            // The preferences file is saved as text beforehand. When it does not exist, text stays
            // null and the finally block deletes whatever file the commands created.
            var file = Path.Combine(HostApplicationServices.Current.RoamableRootFolder, "FactoryPreferences.xml");
            var text = File.Exists(file) ? File.ReadAllText(file) : null;
            var snap = FactoryApplication.AppPreferences.SnapToConnector;
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                // Starting from false means the On command has to change the setting, and the file
                // must then hold true.
                FactoryApplication.AppPreferences.SnapToConnector = false;
                Run(new SnapToConnectorOnCommand(), doc);
                Assert.True(FactoryApplication.AppPreferences.SnapToConnector);
                Assert.Contains("<SnapToConnector>true</SnapToConnector>", File.ReadAllText(file));
                Run(new SnapToConnectorOffCommand(), doc);
                Assert.Contains("<SnapToConnector>false</SnapToConnector>", File.ReadAllText(file));

                // Answering "ON" turns snapping on. The empty answer that follows accepts the
                // current setting as the default, so snapping stays on. "OFF" then turns it off.
                CommandLine.Enqueue("ON");
                Run(new ConnectorSettingCommand(), doc);
                Assert.True(FactoryApplication.AppPreferences.SnapToConnector);
                CommandLine.Enqueue("");
                Run(new ConnectorSettingCommand(), doc);
                Assert.True(FactoryApplication.AppPreferences.SnapToConnector);
                CommandLine.Enqueue("OFF");
                Run(new ConnectorSettingCommand(), doc);
                Assert.False(FactoryApplication.AppPreferences.SnapToConnector);
            }
            finally
            {
                // The preference is restored in memory, and the file is put back or removed,
                // whether or not the asserts passed.
                FactoryApplication.AppPreferences.SnapToConnector = snap;
                if (text == null) File.Delete(file); else File.WriteAllText(file, text);
            }
        }

        /// <summary>FACT_Connect's connectors carry a WPF colour (Connector.ConnectorColor), so the command can't load its
        /// connectors here; the snap overrule it holds while the first connector is picked, and the tree its connectors are
        /// matched through, run.</summary>
        [Fact]
        public void TheConnectSnapOverruleIsAddedOnceAndTakenAwayAgain()
        {
            // Counts the registered overrules that are of either of the two snap overrule types.
            Func<int> added = () => Autodesk.AutoCAD.Runtime.Overrule.Registered.Count(o => o.Overrule is SnapOverruleUtils.OSOverrule || o.Overrule is SnapOverruleUtils.IntOverrule);
            // Calling this twice in a row must leave two registrations of these types in all, with
            // overruling switched on. Turning it off then removes every one of them.
            SnapOverruleUtils.ToggleSnapOverruling(true);
            SnapOverruleUtils.ToggleSnapOverruling(true);
            Assert.Equal(2, added());
            Assert.True(Autodesk.AutoCAD.Runtime.Overrule.Overruling);
            SnapOverruleUtils.ToggleSnapOverruling(false);
            Assert.Equal(0, added());
        }

        [Fact]
        public void TheConnectorTreeFindsTheNearestPointsFirstWithinTheSquaredRadiusAndCount()
        {
            // A three-dimensional tree whose five points all lie on the X axis, at x values -2, 1,
            // 2.5, 3 and 5.
            var tree = new KDTree.KDTree<string>(3);
            foreach (var (x, name) in new[] { (5.0, "e"), (1.0, "a"), (3.0, "c"), (-2.0, "b"), (2.5, "d") })
                tree.AddPoint(new[] { x, 0, 0 }, name);
            // Joins the names the search yields in the order it yields them, which is nearest
            // first.
            Func<double[], int, double, string> near = (point, count, squared) =>
            {
                var found = tree.NearestNeighbors(point, count, squared);
                var names = "";
                while (found.MoveNext()) names += found.Current;
                return names;
            };
            // From x 3.2 the squared distances are c 0.04, d 0.49, e 3.24, a 4.84 and b 27.04. All
            // of them fall inside 100, and the count of 4 drops b.
            Assert.Equal("cdea", near(new[] { 3.2, 0, 0 }, 4, 100));
            // Lifting the query point to z 1 adds 1 to every squared distance: c becomes 1.04, d
            // 1.49 and e 4.24. Only c and d fit within 1.5.
            Assert.Equal("cd", near(new[] { 3.2, 0, 1 }, 4, 1.5));
            // A query at b's own position finds b at distance 0, and the count of 1 stops the
            // search there.
            Assert.Equal("b", near(new[] { -2.0, 0, 0 }, 1, 0.001));
        }
    }
}
