/*
 * Interactive drag that places a block reference for an asset instance, first by insertion point
 * and then by rotation, with optional snapping to a matching connector. The caller chooses the
 * stage with SetPromptCounter (0 for the point, 1 for the angle), runs the jig, and then reads
 * GetInsertionPoint, GetRotation and Snapped. Sampler turns each cursor sample into m_Position,
 * m_BasePoint and m_baseAngle, and returns NoChange when nothing moved so that no redraw happens.
 * Update rebuilds the block's transform from scratch on each redraw, and the connector helper is
 * built and used only while the SnapToConnector preference is on.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.AutoCAD.Utilities;
using Autodesk.Factory.DwgUtils;
namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// This class places objects on a basepoint or based on connector.
    /// </summary>
    internal sealed class BlockRefJig : EntityJig
    {
        /// <summary>
        /// Stored in WCS; Update converts it to UCS before displacing the block.
        /// </summary>
        private Point3d m_Position; //Keeps track of the current position WCS
        private Point3d m_BasePoint; //Keeps track of the base point WCS

        /// <summary>
        /// Rotation in radians; it is set by a connector snap in stage 0 or by the angle prompt in
        /// stage 1.
        /// </summary>
        private double m_baseAngle; //Rotation angle

        /// <summary>
        /// Selects the Sampler stage: 0 acquires the point and 1 acquires the angle.
        /// </summary>
        private int m_PromptCounter;

        private Matrix3d m_Ucs;

        private readonly AssetInstanceImplementation m_assetInstance;

        private readonly Editor m_editor;

        /// <summary>
        /// Built only when SnapToConnector is on at construction, and every use of it checks that
        /// preference first.
        /// </summary>
        private readonly AssetConnectors m_assetConnectors;

        /// <summary>
        /// The source and target connectors are set together when a snap starts and cleared
        /// together when it is released.
        /// </summary>
        private Connector m_sourceConnector; //connector hold objects

        private Connector m_targetConnector;

        /// <summary>
        /// True while the block is held at a connector-matched position instead of following the
        /// cursor.
        /// </summary>
        private bool m_snapped;

        /// <summary>
        /// Becomes true on the first accepted point sample; m_Drew then limits connector drawing in
        /// Update to a single time.
        /// </summary>
        private bool m_canDrawConnectors;
        private bool m_Drew;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="blockReference">Block Reference.</param>
        /// <param name="assetInstance">Asset Instance Implementation.</param>
        /// <param name="editor">AutoCAD Editor.</param>
        public BlockRefJig(Editor editor, BlockReference blockReference, AssetInstanceImplementation assetInstance)
            : base(blockReference)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            m_editor = editor;
            m_Position = new Point3d();
            // The UCS is captured once, so all later conversions in this jig use the UCS that was
            // current when the jig was built.
            m_Ucs = editor.CurrentUserCoordinateSystem;
            m_assetInstance = assetInstance;
            if (FactoryApplication.AppPreferences.SnapToConnector)
            {
                m_assetConnectors = new AssetConnectors(m_editor, blockReference);
                // Connector positions are cached in WCS up front; snapping later reads target
                // connectors from this cache.
                m_assetConnectors.CacheCurrentConnectorsWCS();
            }

            m_snapped = false;
            m_canDrawConnectors = false;
            m_Drew = false;
        }

        public void ClearConnectors()
        {
            if (FactoryApplication.AppPreferences.SnapToConnector)
            {
                m_assetConnectors.ClearConnectors();
            }
        }

        public void DrawConnectors()
        {
            if (FactoryApplication.AppPreferences.SnapToConnector)
            {
                m_assetConnectors.DrawTargetConnectors();
                m_assetConnectors.DrawDynamicConnectors();
            }
        }

        public bool DoUpdate()
        {
            // Exposes the protected Update so a caller can force a redraw outside the normal jig
            // loop.
            return Update();
        }

        /// <summary>
        /// Acquires the insertion point, then the rotation angle.
        /// </summary>
        /// <param name="prompts"></param>
        /// <returns></returns>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            if (prompts == null)
            {
                throw new ArgumentNullException("prompts");
            }

            // Any counter value other than 0 or 1 leaves the jig unchanged.
            switch (m_PromptCounter)
            {
                case 0:
                    {
                        // Offers the Basepoint keyword (letter B); choosing it returns NoChange
                        // without moving the block.
                        JigPromptPointOptions pOpts = Resources.BlockReferenceJig_Point_Prompt
                            .CreatePromptOptions<JigPromptPointOptions>(
                                new[] {"Basepoint"},
                                new[] {Resources.AssetInstance_Basepoint_Keyword_Prompt},
                                new[] {'B'});
                        pOpts.UserInputControls = UserInputControls.NullResponseAccepted | UserInputControls.NoZeroResponseAccepted | UserInputControls.NoNegativeResponseAccepted | UserInputControls.Accept3dCoordinates;
                        PromptPointResult ppr = prompts.AcquirePoint(pOpts);

                        if (ppr.Status == PromptStatus.Keyword)
                        {
                            return SamplerStatus.NoChange;
                        }

                        var point = ppr.Value;
                        // A sample equal to the current position returns NoChange (the else branch
                        // below), so Update does not run again.
                        if (point != m_Position)
                        {
                            if (FactoryApplication.AppPreferences.SnapToConnector == false)
                            {
                                m_Position = point;
                                m_BasePoint = m_Position;
                            }
                            else
                            {
                                // When not snapped, the cursor is recorded first, then a connector
                                // pair is sought; with a match, ConnectTo computes the position
                                // and angle that join source to target.
                                if (m_snapped == false)
                                {
                                    //before check snapport, record
                                    m_Position = point;
                                    m_BasePoint = m_Position;
                                    Tuple<Connector, Connector> connectors = m_assetConnectors.TryMatchConnector();
                                    if (connectors != null)
                                    {
                                        m_sourceConnector = connectors.Item1;
                                        m_targetConnector = connectors.Item2;
                                        // replace wcs m_position with calculated value
                                        Point3d nextPosition;
                                        double nextAngle;
                                        m_sourceConnector.ConnectTo(m_targetConnector, m_assetInstance.AssetDynamicTransform, m_Ucs, out nextPosition, out nextAngle);
                                        // A snap target equal to the current state, in the same
                                        // position and within 1e-6 radians of the same angle,
                                        // counts as no change.
                                        if (m_Position.IsEqualTo(nextPosition) && Math.Abs(nextAngle - m_baseAngle) < 1E-06)
                                        {
                                            return SamplerStatus.NoChange;
                                        }

                                        m_Position = nextPosition;
                                        m_BasePoint = m_Position;
                                        m_baseAngle = nextAngle;
                                        m_snapped = true;
                                    }
                                }
                                else
                                {
                                    // When snapped, this tests whether the cursor has moved far
                                    // enough to release the block; the cursor, moved by the
                                    // asset's dynamic transform and converted to UCS, becomes a
                                    // displacement.
                                    var newWcsResult = m_editor.Wcs2Ucs(point.TransformBy(m_assetInstance.AssetDynamicTransform));
                                    Matrix3d displace =
                                        Matrix3d.Displacement(new Vector3d(newWcsResult.X, newWcsResult.Y,
                                            newWcsResult.Z));
                                    // Applying the source connector's local transform, then the
                                    // displacement, then the UCS gives where the source connector
                                    // would lie in WCS if the block followed the cursor.
                                    Matrix3d mockPlaced = m_sourceConnector.ConnectorLocalTransform.PreMultiplyBy(displace);
                                    Vector3d mockVectorSourceConnectorPlace =
                                        mockPlaced.PreMultiplyBy(m_Ucs)
                                            .Translation;
                                    Point3d mockPositionSourceConnectorPlace =
                                        new Point3d(mockVectorSourceConnectorPlace.X, mockVectorSourceConnectorPlace.Y,
                                            mockVectorSourceConnectorPlace.Z);
                                    Point3d targetConnectorPositionWcs =
                                        new Point3d(m_targetConnector.CachedWCS.Translation.X,
                                            m_targetConnector.CachedWCS.Translation.Y,
                                            m_targetConnector.CachedWCS.Translation.Z);

                                    // Both points are projected to screen coordinates of viewport
                                    // 0, so the tolerance is measured on screen and not in drawing
                                    // units.
                                    System.Windows.Point p1 = m_editor.PointToScreen(mockPositionSourceConnectorPlace, 0);
                                    System.Windows.Point p2 = m_editor.PointToScreen(targetConnectorPositionWcs, 0);
                                    System.Windows.Vector pDir = System.Windows.Point.Subtract(p1, p2);
                                    // If SnapTolerance is 10 and the projected points are 12
                                    // apart, the snap is released, the angle resets to 0 and the
                                    // block jumps to the cursor; at 8 apart, the snapped position
                                    // and angle are kept.
                                    if (pDir.Length > FactoryApplication.AppPreferences.SnapTolerance)
                                    {
                                        // quit snapping source connector
                                        m_baseAngle = 0;
                                        m_Position = point;
                                        m_BasePoint = m_Position;
                                        m_snapped = false;
                                        m_sourceConnector = null;
                                        m_targetConnector = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            return SamplerStatus.NoChange;
                        }

                        // Cancel is checked only after the position has been handled, and any
                        // other status continues to OK.
                        if (ppr.Status == PromptStatus.Cancel)
                        {
                            return SamplerStatus.Cancel;
                        }
                        if (!m_canDrawConnectors)
                        {
                            m_canDrawConnectors = true;
                        }
                        return SamplerStatus.OK;
                    }
                case 1:
                    {
                        // The rubber-band angle is measured from m_BasePoint, which is the snapped
                        // position when a snap happened in stage 0, and a null response defaults
                        // to 0.
                        JigPromptAngleOptions pOptAngle = new JigPromptAngleOptions("\n" + Resources.BlockReferenceJig_Rotation_Prompt);
                        pOptAngle.UserInputControls = UserInputControls.NullResponseAccepted | UserInputControls.NoNegativeResponseAccepted | UserInputControls.Accept3dCoordinates | UserInputControls.GovernedByUCSDetect | UserInputControls.UseBasePointElevation;
                        pOptAngle.Cursor = CursorType.RubberBand;
                        pOptAngle.UseBasePoint = true;
                        pOptAngle.BasePoint = m_BasePoint;
                        pOptAngle.DefaultValue = 0;
                        PromptDoubleResult rotRes = prompts.AcquireAngle(pOptAngle);
                        // An angle equal to the current one returns NoChange before the cancel
                        // check.
                        if (m_baseAngle == rotRes.Value)
                        {
                            return SamplerStatus.NoChange;
                        }

                        m_baseAngle = rotRes.Value;
                        if (rotRes.Status == PromptStatus.Cancel)
                        {
                            return SamplerStatus.Cancel;
                        }

                        return SamplerStatus.OK;
                    }
                default:
                    return SamplerStatus.NoChange;
            }
        }

        protected override bool Update()
        {
            //Set the new position of the entity to be dragged to newPosition
            var basePointInsertion = (BlockReference)Entity;
            // The jig entity is switched to write mode so its geometry can be changed on each
            // redraw.
            basePointInsertion.UpgradeOpen();
            basePointInsertion.Normal = Vector3d.ZAxis;
            var scaleFactor = basePointInsertion.ScaleFactors;
            // Applying the inverse of the block's own transform returns it to the origin with no
            // rotation, and the saved scale factors are then restored because the inverse also
            // undid them: a block scaled by 2 would fall back to 1 without that step.
            basePointInsertion.TransformBy(basePointInsertion.BlockTransform.Inverse());
            basePointInsertion.ScaleFactors = scaleFactor;
            // The WCS position, moved by the asset's dynamic transform, is converted to UCS and
            // applied as a plain displacement.
            var posWcs2Ucs = m_editor.Wcs2Ucs(m_Position.TransformBy(m_assetInstance.AssetDynamicTransform));
            Matrix3d displace = Matrix3d.Displacement(new Vector3d(posWcs2Ucs.X, posWcs2Ucs.Y,
                posWcs2Ucs.Z));
            basePointInsertion.TransformBy(displace);

            // Attributes are refreshed with the drawing's annotation text height after every
            // reposition.
            basePointInsertion.UpdateBlockAttribute(basePointInsertion.Database.GetAnnotationTextHeightInDatabaseInsunits());
            // The combined matrix first maps the UCS-placed block into WCS, then rotates it by
            // m_baseAngle about the UCS Z axis through m_Position.
            Matrix3d rotation = Matrix3d.Rotation(m_baseAngle, m_Ucs.CoordinateSystem3d.Zaxis, m_Position);

            basePointInsertion.TransformBy(rotation.PostMultiplyBy(m_Ucs));

            //Avaoid being interrupted by prompt messages.
            if (!m_Drew && m_canDrawConnectors)
            {
                DrawConnectors();
                m_Drew = true;
            }

            // Dynamic connectors follow the block only during the point stage.
            if (FactoryApplication.AppPreferences.SnapToConnector && m_PromptCounter == 0)
            {
                m_assetConnectors.UpdateDynamicConnectors();
            }

            // Fix dynamic block preview disappears when UCS changes.
            var document = m_editor.Document;
            var view = document.GetCurrentView();
            // With a custom visual style, a graphics flush is queued and the screen updated so the
            // dynamic block preview stays visible after a UCS change.
            if (view != null && view.VisualStyle != null && view.VisualStyle.Type == VisualStyleType.Custom)
            {
                document.TransactionManager.QueueForGraphicsFlush();
                m_editor.UpdateScreen();
            }

            return true;
        }

        public void SetPromptCounter(int count)
        {
            // Values other than 0 and 1 are ignored, so the counter keeps its previous stage.
            if (count == 0 || count == 1)
            {
                m_PromptCounter = count;
            }
        }

        public double GetRotation()
        {
            // Radians; it holds either the snapped angle or the one entered at the angle prompt.
            return m_baseAngle;
        }

        public Point3d GetInsertionPoint()
        {
            // Returned in WCS, as set by the last sample, or the snapped position when a snap
            // held.
            return m_Position;
        }

        public bool Snapped()
        {
            // Reports whether the last point sample left the block attached to a connector.
            return m_snapped;
        }
    }
}
