/*
 * Moves a block so that one of its connectors snaps onto a connector of another block. OnExecute
 * caches all connectors in world coordinates and draws the target connectors. It then runs
 * _Execute and clears the connectors afterwards. _Execute waits for a source connector click and,
 * inside a transaction, turns the clicked block's connectors into drag state. It builds an offset
 * matrix and drags a ConnectorJig until it snaps or the user cancels. When snap-to-connector is
 * on, blocks connected to the moved block move by the same offset, unless the snap target is one
 * of them.
 */
using System.Collections.Generic;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class ConnectorConnectCommand : AddinCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_Connect";
        /// <summary>
        /// Set by the first ConnectorClicked event during SelectFirstConnector, and reset to null
        /// at the start of each OnExecute.
        /// </summary>
        private Connector _sourceConnector;
        /// <summary>
        /// Created fresh on each run in OnExecute. It holds the static and dynamic connector lists
        /// that HideConnectors edits.
        /// </summary>
        private AssetConnectors _connectors;

        public ConnectorConnectCommand()
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod(COMMAND_STRING)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        private void ConnectorOnMouseLeave(object sender, ConnectorEventArgs e)
        {
            e.Connector.OnMouseLeave();
        }

        private void ConnectorOnMouseEnter(object sender, ConnectorEventArgs e)
        {
            e.Connector.OnMouseHover(true);
        }

        /// <summary>
        /// Only the first click counts; later clicks are ignored once a source connector is set.
        /// </summary>
        private void ConnectorClicked(object sender, ConnectorEventArgs e)
        {
            if (_sourceConnector == null)
            {
                _sourceConnector = e.Connector;
                _sourceConnector.Selected = true;
            }
        }


        protected override void OnExecute( Document mdiActiveDocument )
        {
            _connectors = new AssetConnectors(AcadApp.DocumentManager.MdiActiveDocument.Editor, null);
            _connectors.CacheCurrentConnectorsWCS();
            _connectors.ShowConnectors = true;
            _connectors.DrawTargetConnectors();
            _sourceConnector = null;
            _Execute(mdiActiveDocument);
            // Runs after _Execute returns on every path, including a cancelled pick or drag.
            _connectors.ClearConnectors();
        }

        private bool SelectFirstConnector( Document doc )
        {
            // The handlers are attached only for the pick loop and detached right after it, so
            // clicks outside the loop cannot set _sourceConnector.
            _connectors.ConnectorClicked += ConnectorClicked;
            _connectors.ConnectorOnMouseEnter += ConnectorOnMouseEnter;
            _connectors.ConnectorOnMouseLeave += ConnectorOnMouseLeave;
            PromptPointOptions ppo = new PromptPointOptions( "\n" + Properties.Resources.ConnectPrompt_FirstConnector);
            // AllowArbitraryInput lets the point prompt accept typed input, not only picked
            // points.
            ppo.AllowArbitraryInput = true;

            // Loop until we get a valid source connector
            // This allows us to pick empty space and loop back around
            while (_sourceConnector == null)
            {
                // Snap overruling is on only while the blocking GetPoint call waits, and it is
                // switched off before the result is checked.
                SnapOverruleUtils.ToggleSnapOverruling(true);
                PromptPointResult ppr = doc.Editor.GetPoint( ppo ); // Blocking, waiting for connector clicked event
                SnapOverruleUtils.ToggleSnapOverruling(false);
                // Only Cancel leaves the loop without a connector. Any other status, such as a
                // point picked on empty space, repeats the prompt.
                if (ppr.Status == PromptStatus.Cancel)
                    break;
            }

            _connectors.ConnectorClicked -= ConnectorClicked;
            _connectors.ConnectorOnMouseEnter -= ConnectorOnMouseEnter;
            _connectors.ConnectorOnMouseLeave -= ConnectorOnMouseLeave;

            return _sourceConnector != null;
        }


        /// <summary>
        /// Each connector connected to the top block is collected once, skipping duplicates, and
        /// only if its first parent block is not the top block. The collected connectors are then
        /// drawn as static connectors. Every connector of the top block that is in the static list
        /// is cleared and removed from it. Last, the source connector becomes dynamic and is
        /// redrawn as the one being dragged.
        /// </summary>
        private void HideConnectors(BlockReference topBlockRef, Transaction trans)
        {
            //Before executing the command, the un-capped joint connectors on the topblock should be hidden and 
            //connectors on the other blocks who are connected with the topblock should be shown as un-capped joint connectors.
            IEnumerable<Connector> connectors = _connectors.GetConnectorsOnBlock(topBlockRef, trans);
            List<Connector> newConnectors = new List<Connector>();
            foreach (Connector con in connectors)
            {
                Connector toCon = _connectors.GetConnectedConnector(con);
                if (toCon != null && !newConnectors.Contains(toCon))
                {
                    //The new joint connector should connected to another block besides topBlock
                    bool isTopBlock = false;
                    // A connector with an empty ParentBlockStack counts as not belonging to the
                    // top block, so it is kept.
                    if (toCon.ParentBlockStack.Count > 0)
                        isTopBlock = (toCon.ParentBlockStack[0].Id == topBlockRef.Id);
                    if (!isTopBlock)
                        newConnectors.Add(toCon);
                }
                if (_connectors.StaticConnectors.Contains(con))
                {
                    con.Clear();
                    _connectors.StaticConnectors.Remove(con);
                }
            }

            foreach (Connector newCon in newConnectors)
            {
                _connectors.StaticConnectors.Add(newCon);
                newCon.Draw();
            }

            _connectors.DynamicConnectors.Add(_sourceConnector);
            _sourceConnector.IsStatic = false;
            _sourceConnector.Draw();
        }

        /// <summary>
        /// Returns a displacement from the block's insertion point to the source connector, in the
        /// block's own axes. Each block axis is divided by its length, so scale is removed and only
        /// rotation is undone. Example: for a block rotated 90° about Z, with the connector 1 unit
        /// along world Y from the position, dir (0,1,0) becomes (1,0,0).
        /// </summary>
        private Matrix3d ConnectorOffsetMatrix(BlockReference topBlockRef)
        {
            Point3d refOrigin = topBlockRef.Position;
            Vector3d dir = (new Point3d(_sourceConnector.CachedWCS.Translation.X,
                                        _sourceConnector.CachedWCS.Translation.Y,
                                        _sourceConnector.CachedWCS.Translation.Z) - refOrigin);
            Matrix3d worldToBlockTransform = topBlockRef.BlockTransform;
            Matrix3d transMatrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                                                  Point3d.Origin, worldToBlockTransform.CoordinateSystem3d.Xaxis / worldToBlockTransform.CoordinateSystem3d.Xaxis.Length,
                                                                  worldToBlockTransform.CoordinateSystem3d.Yaxis / worldToBlockTransform.CoordinateSystem3d.Yaxis.Length,
                                                                  worldToBlockTransform.CoordinateSystem3d.Zaxis / worldToBlockTransform.CoordinateSystem3d.Zaxis.Length);
            dir = dir.TransformBy(transMatrix.Inverse());
            return Matrix3d.Displacement(dir);
        }

        /// <summary>
        /// Does nothing unless a source connector was picked. Otherwise everything happens in one
        /// transaction, which is committed only after a successful snapped drag.
        /// </summary>
        private void _Execute( Document mdiActiveDocument )
        {
            if (!SelectFirstConnector(mdiActiveDocument))
                return;

            using ( Transaction trans = mdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // The first entry of the source connector's ContainingBlockStack is the top block
                // that gets moved.
                BlockReference overrulingTopBlockRef = _sourceConnector.ContainingBlockStack[0];
                List<BlockReference> allConnectedTopBlocks = null;
                // Connected blocks are gathered only when snap-to-connector is on. Otherwise the
                // list stays null and only the top block moves.
                if (FactoryApplication.AppPreferences.SnapToConnector)
                    allConnectedTopBlocks = _connectors.GetConnectedTopBlocks(overrulingTopBlockRef, trans);
                BlockReference topBlockRef = trans.GetObject(overrulingTopBlockRef.Id, OpenMode.ForWrite) as BlockReference;
                AttributeReference excludeAnnoAttrRef = null;
                AttributeReference needUpdateAnnoAttrRef = null;
                AttributeReference codeAttrRef = null;
                AttributeReference typeAttrRef = null;
                AnnotationUtils.GetAnnotationAttributes(trans, topBlockRef, OpenMode.ForWrite, out excludeAnnoAttrRef, out needUpdateAnnoAttrRef, out codeAttrRef, out typeAttrRef);

                HideConnectors(topBlockRef, trans);
                Matrix3d transMatrix = ConnectorOffsetMatrix(topBlockRef);
                ConnectorJig jig = new ConnectorJig(mdiActiveDocument.Editor, topBlockRef, transMatrix, _connectors);
                // Hiding the block, flushing graphics and updating the screen, then showing the
                // block again, refreshes the display before the drag begins.
                topBlockRef.Visible = false;
                mdiActiveDocument.TransactionManager.QueueForGraphicsFlush();
                mdiActiveDocument.TransactionManager.FlushGraphics();
                mdiActiveDocument.Editor.UpdateScreen();
                topBlockRef.Visible = true;
                PromptResult result = null;
                // Drag repeats until the jig reports a snap or the user cancels, so a drag that
                // ends without snapping starts again.
                do
                {
                    result = mdiActiveDocument.Editor.Drag(jig);
                } while (result.Status != PromptStatus.Cancel && !jig.Snapped());

                if (result.Status != PromptStatus.OK)
                {
                    // Abort rolls back the database changes made through this transaction, so no
                    // block is moved.
                    trans.Abort();
                    return;
                }

                if (FactoryApplication.AppPreferences.SnapToConnector)
                {
                    // If the snapped target belongs to a block already connected to the moved one,
                    // the list is emptied, so no connected block is carried along.
                    Connector snappedConnector = jig.TargetConnector();
                    if (allConnectedTopBlocks.Contains(snappedConnector.ContainingBlockStack[0]))
                        allConnectedTopBlocks.Clear();
                }

                if (allConnectedTopBlocks != null)
                {
                    allConnectedTopBlocks.ForEach(
                        delegate(BlockReference block)
                        {
                            // The top block is skipped here. Every other connected block is opened
                            // for write and transformed by the jig's offset matrix.
                            if (block.Id == topBlockRef.Id)
                                return;
                            BlockReference targetBlockRef = trans.GetObject(block.Id, OpenMode.ForWrite) as BlockReference;
                            targetBlockRef.TransformBy(jig.GetOffsetMatrix());
                        });
                }

                trans.Commit();
            }
        }
    }
}
