using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// A Jig subclass to track the point where a dynamic asset block should be positioned, while snapping to a connector.
    /// </summary>
    internal sealed class ConnectorJig : EntityJig
    {
        /// <summary>
        /// An AssetConnectors object to use when switching into AutoCAD Mode.
        /// </summary>
        AssetConnectors m_assetConnectors;

        /// <summary>
        /// The target connector we are currently snapping to.
        /// </summary>
        Connector m_targetConnector;

        /// <summary>
        /// The current editor we are operating in.
        /// </summary>
        Editor m_editor;

        /// <summary>
        /// The current offset of the connector. This is a rotation and translation from the cursor/block insertion point
        /// to the location of the first connector on the block. If the block only has a single connector, this value
        /// will be an Indentity matrix.
        /// </summary>
        Matrix3d m_connectorOffset;

        /// <summary>
        /// Whether a snap happened or not.
        /// </summary>
        bool m_snapped;

        /// <summary>
        /// Current position point.
        /// </summary>
        Point3d m_Position;

        /// <summary>
        /// Current ucs. This is the value the system UCS at the time this jig is running.
        /// Typically it'll be the Top (XY Horizontal Plane) view.
        /// </summary>
        Matrix3d m_Ucs;

        /// <summary>
        /// Transformation of the object before jigging started
        /// </summary>
        Matrix3d m_initTransformation;

        /// <summary>
        /// World Cooridantes of the connector before jigging started
        /// </summary>
        Matrix3d m_initConnectorWCS;

        /// <summary>
        /// The target transformation of the connector
        /// </summary>
        Matrix3d m_deltaMatrix;

        /// <summary>
        /// The connectors object must hold at least one dynamic connector, because element 0 is
        /// read here and an empty list throws.
        /// </summary>
        public ConnectorJig(Editor editor, BlockReference blockReference, Matrix3d offset, AssetConnectors connectors) : base(blockReference)
        {
            if(editor == null)
            {
                throw new ArgumentNullException("editor");
            }
            m_editor = editor;
            m_Position = new Point3d();
            m_Ucs = editor.CurrentUserCoordinateSystem;
            m_connectorOffset = offset;
            m_assetConnectors = connectors;
            m_initTransformation = blockReference.BlockTransform;
                
            // The first dynamic connector is the reference connector, and its pose at this moment
            // is the starting point for every snap alignment.
            m_initConnectorWCS = m_assetConnectors.DynamicConnectors[0].WCS;
        }

        Matrix3d GetDeltaTransormation(Connector target)
        {
            var twcs = target.WCS;
            var swcs = m_initConnectorWCS;
            // This maps the starting pose of the reference connector onto the target connector,
            // with X and Y reversed and Z kept, so the two end up facing each other as IsConnected
            // requires.
            return Matrix3d.AlignCoordinateSystem(swcs.CoordinateSystem3d.Origin,
               swcs.CoordinateSystem3d.Xaxis,
               swcs.CoordinateSystem3d.Yaxis,
               swcs.CoordinateSystem3d.Zaxis,
               twcs.CoordinateSystem3d.Origin,
               -twcs.CoordinateSystem3d.Xaxis,
               -twcs.CoordinateSystem3d.Yaxis,
               twcs.CoordinateSystem3d.Zaxis);
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            if (prompts == null)
            {
                throw new ArgumentNullException("prompts");
            }

            // Configure the prompt options and collect the point.
            JigPromptPointOptions optionsOne = new JigPromptPointOptions("\n" + Properties.Resources.ConnectPrompt_SecondConnector);
            optionsOne.UserInputControls = UserInputControls.Accept3dCoordinates |
               UserInputControls.NoNegativeResponseAccepted |
               UserInputControls.NoZeroResponseAccepted |
               UserInputControls.NullResponseAccepted;

            // The snap overrule is on only while the point is being acquired, and it is switched
            // off again right after.
            Utilities.SnapOverruleUtils.ToggleSnapOverruling(true);
            PromptPointResult pointOneResult = prompts.AcquirePoint(optionsOne);
            Utilities.SnapOverruleUtils.ToggleSnapOverruling(false);
            if (pointOneResult.Status == PromptStatus.Cancel)
            {
                return SamplerStatus.Cancel;
            }
            Point3d pos = pointOneResult.Value;

            // Compare it to the previous point
            if (pos != m_Position)
            {
                // If we weren't snapped, try to match
                if (!m_snapped)
                {
                    m_Position = pos;
                    // Matching uses the dynamic connector positions computed in the last Update,
                    // so a snap shows one sample after the cursor arrives.
                    var item = m_assetConnectors.TryMatchConnector();
                    if (item != null)
                    {
                        m_targetConnector = item.Item2;
                        // The delta matrix is computed once when the snap starts and is kept until
                        // the cursor moves out of the snap tolerance.
                        m_deltaMatrix = GetDeltaTransormation(m_targetConnector);
                        m_snapped = true;
                    }
                }

                // If snapped, confirm we're still snapped
                else
                {
                    // Confirm we're still close enough to the snapping location
                    Point3d matchingConnectorPos = new Point3d(m_targetConnector.CachedWCS.Translation[0], 
                        m_targetConnector.CachedWCS.Translation[1], m_targetConnector.CachedWCS.Translation[2]);
                    System.Windows.Point currentSnapPos = m_editor.PointToScreen(pos, 0);
                    System.Windows.Point matchingConnPos = m_editor.PointToScreen(matchingConnectorPos, 0);
                    System.Windows.Vector connectorVector = System.Windows.Point.Subtract(currentSnapPos, matchingConnPos);
                    if (connectorVector.Length > FactoryApplication.AppPreferences.SnapTolerance)
                    {
                        //If so, start trying to snapping again
                        m_Position = pos;
                        // m_Position is updated only when a snap is made or released, so small
                        // moves inside the tolerance keep the block fixed on its target.
                        m_snapped = false;
                    }
                }
            }
            else
            {
               return SamplerStatus.NoChange;
            }

            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            // Handle the position of the Block Reference so that its 'parameter point' 
            // lands at the cursor 
            BlockReference blockRef = (BlockReference)(base.Entity);
            // Update changes the entity, so it needs write access.
            blockRef.UpgradeOpen();

            // Reset Z Normal
            blockRef.Normal = Vector3d.ZAxis;
            Scale3d scale = blockRef.ScaleFactors;

            // Zero out existing transformation
            var currentTransoformation = blockRef.BlockTransform;
            // Undoing the current transform first makes each update absolute rather than adding to
            // the last one.
            blockRef.TransformBy(currentTransoformation.Inverse());

            if (!m_snapped)
            {
                blockRef.ScaleFactors = scale;
            }

            if (m_snapped)
            {
                // When snapped, the pose is the starting transform followed by the alignment
                // delta, and the cursor position is ignored.
                blockRef.TransformBy(m_initTransformation);
                blockRef.TransformBy(m_deltaMatrix);
            }
            else
            {
                // Transformation in world cooridantes to the cursor position
                blockRef.TransformBy(m_connectorOffset.Inverse());

                // Translate and rotate accordingly...
                Point3d wcs = m_editor.Wcs2Ucs(m_Position);
                Matrix3d mat = Matrix3d.Displacement(new Vector3d(wcs[0], wcs[1], wcs[2]));

                blockRef.TransformBy(mat);
                // Rotate the block reference from the Ucs matrix.
                Matrix3d ucsMatrix = Autodesk.AutoCAD.Geometry.Matrix3d.Rotation(0.0, m_Ucs.CoordinateSystem3d.Zaxis, m_Position);
                blockRef.TransformBy(ucsMatrix.PostMultiplyBy(m_Ucs));
            }
            // Dynamic connectors are recomputed from the new parent transforms so that the next
            // TryMatchConnector uses the current pose.
            UpdateSourceConnector();

            Document doc = m_editor.Document;
            View view = DocumentUtilities.GetCurrentView(doc);

            if (view != null && view.VisualStyle != null && 
                view.VisualStyle.Type == VisualStyleType.Custom)
            {
               // We are in a custom visual style so we need to overcome a graphics-update
               // issue where the current display list doesn't get updated in the GPU.
               // This forces a full update.
               doc.TransactionManager.QueueForGraphicsFlush();
               m_editor.UpdateScreen();
            }

            return true;
        }

        /// <summary>
        /// Updates the connectors existing on the Block Definition of the BlockReference as it is being jigged.
        /// They should update relative to each other and sort of maintain their relative position.
        /// </summary>
        private void UpdateSourceConnector()
        {
            if (m_assetConnectors != null && m_assetConnectors.DynamicConnectors.Count > 0)
            {
                Connector refConnector = m_assetConnectors.DynamicConnectors[0];
                // Only the first connector's parent transform is set here, and the other dynamic
                // connectors update from their own data.
                List<BlockReference> pb = refConnector.ParentBlockStack;
                Matrix3d pMatrix = Matrix3d.Identity;
                foreach(BlockReference pr in pb)
                {
                    pMatrix = pMatrix.PostMultiplyBy(pr.BlockTransform);
                }

                refConnector.ParentTransform = pMatrix;
                m_assetConnectors.UpdateDynamicConnectors();
            }
        }

        public bool Snapped()
        {
            return m_snapped;
        }

        /// <summary>
        /// Returns the target connector we are aligning to, or NULL if no target
        /// connector has been found.
        /// </summary>
        public Connector TargetConnector()
        {
            return m_targetConnector;
        }

        /// <summary>
        /// This holds a value only after a snap has occurred, and it keeps the last delta even
        /// after the snap is released.
        /// </summary>
        public Matrix3d GetOffsetMatrix() 
        {
            return m_deltaMatrix;
        }
    }
}
