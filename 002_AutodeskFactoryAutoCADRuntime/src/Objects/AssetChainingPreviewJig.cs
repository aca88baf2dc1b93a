using Autodesk.AutoCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Autodesk.Factory.AutoCAD.Runtime.Properties;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Factory.Core.AssetChaining;
using Autodesk.Factory.Linq;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Provides a preview context to the document for Assets in Asset chaining.
    /// </summary>
    public sealed class AssetChainingPreviewJig : EntityJig
    {
        private Point3d? m_startPoint;
        private AssetChainingPreviewType m_previewType;
        private Point3d m_currentPoint;
        private AssetChainingRequest m_assetChainingRequest;
        private double m_width;

        /// <summary>
        /// Gets or sets the entity start point.
        /// </summary>
        /// <value>
        /// The entity start point.
        /// </value>
        /// <exception cref="ObjectDisposedException"/>
        /// <exception cref="InvalidOperationException"/>
        /// <exception cref="ArgumentOutOfRangeException"/>
        /// <exception cref="ArgumentException"/>
        public Point3d? StartPoint
        {
            [DebuggerStepThrough]
            get
            { return m_startPoint; }
            set
            {
                if (m_startPoint != value)
                {
                    // The start point is always vertex 0, so it is replaced in place rather than
                    // appended; the vertices after it are cleared below.
                    if (((Polyline)Entity).NumberOfVertices > 0) ((Polyline)Entity).RemoveVertexAt(0);

                    // we decided to go for 2d line preview (line on z = 0 plane) because the bulge calculation may vary depending on the elevation.
                    // that Elevation differences could be improved in the future.
                    ((Polyline)Entity).AddVertexAt(0, value.Value.Convert2dInXYPlane(), 0, 0, 0);

                    m_startPoint = value;
                    // The current deduction is carried into LastDeduction only when the start
                    // really moves and the value is non-zero, so a zero never overwrites the
                    // previous one.
                    if (m_assetChainingRequest.CurrentDeduction != 0.0)
                        m_assetChainingRequest.LastDeduction = m_assetChainingRequest.CurrentDeduction;
                }

                // Runs even when the value is unchanged, so setting the same start still wipes the
                // old preview segments.
                ClearLastPreviewTrack();
            }
        }

        /// <summary>
        /// Gets or sets the last start point.
        /// </summary>
        /// <value>
        /// The last start point.
        /// </value>
        public Point3d? LastStartPoint { get; set; }

        /// <summary>
        /// Gets or sets the last bulge.
        /// </summary>
        /// <value>
        /// The last bulge.
        /// </value>
        public double LastBulge { get; set; }

        /// <summary>
        /// Gets the bulge.
        /// </summary>
        /// <value>
        /// The bulge.
        /// </value>
        public double Bulge
        {
            [DebuggerStepThrough]
            get;
            private
            set;
        }

        /// <summary>
        /// Gets the end point.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        public Point3d? EndPoint
        {
            [DebuggerStepThrough]
            get;
            private
            set;
        }

        /// <summary>
        /// Gets the second point which describes the point between  the start to end point in case of a straight turn.
        /// </summary>
        /// <value>
        /// The second point.
        /// </value>
        public Point3d? SecondPoint
        {
            [DebuggerStepThrough]
            get;
            private
            set;
        }

        /// <summary>
        /// Gets the start point of the arc turn.
        /// </summary>
        /// <value>
        /// The arc turn start point.
        /// </value>
        public Point3d? ArcTurnStartPoint
        {
            [DebuggerStepThrough]
            get;
            private
            set;
        }

        /// <summary>
        /// Gets the end point of the arc turn.
        /// </summary>
        /// <value>
        /// The arc turn end point.
        /// </value>
        public Point3d? ArcTurnEndPoint
        {
            [DebuggerStepThrough]
            get;
            private
            set;
        }

        /// <summary>
        /// Gets the bulge in case of an arc turn.
        /// </summary>
        /// <value>
        /// The arc turn bulge.
        /// </value>
        public double? ArcTurnBulge
        {
            [DebuggerStepThrough]
            get;
            private
            set;
        }

        public AssetChainingPreviewType PreviewType
        {
            [DebuggerStepThrough]
            get
            { return m_previewType; }
            set
            {
                m_previewType = value;
            }
        }

        public PromptPointResult PromptResult
        {
            [DebuggerStepThrough]
            get;
            private
            set;
        }

        public bool CloseOptionChoosed
        {
            [DebuggerStepThrough]
            get;
            set;
        }

        public bool EnableCloseOption
        {
            [DebuggerStepThrough]
            get;
            set;
        }

        public bool IsChanged
        { [DebuggerStepThrough] get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetChainingPreviewJig"/> class.
        /// </summary>
        public AssetChainingPreviewJig(Point3d startPoint, double width, AssetChainingRequest request) : base(new Polyline() { Elevation = startPoint.Z })
        {
            if (request == null)
                throw new ArgumentNullException("request");
            m_width = width;
            m_assetChainingRequest = request;

            m_currentPoint = Point3d.Origin;

            //reset variables:
            LastStartPoint = null;
            LastBulge = 0.0;
            // Goes through the property setter so the polyline gets its first vertex; this relies
            // on m_assetChainingRequest being assigned above, because the setter reads it.
            StartPoint = startPoint;
            SecondPoint = null;
            ArcTurnStartPoint = null;
            ArcTurnEndPoint = null;
            ArcTurnBulge = null;
            m_previewType = AssetChainingPreviewType.LineStraight;
            IsChanged = false;
            CloseOptionChoosed = false;
            EnableCloseOption = false;
            // The handler keeps m_currentPoint up to date with the raw cursor position;
            // UnregisterEvents must be called afterward, or the editor keeps a reference to this
            // jig.
            Application.DocumentManager.MdiActiveDocument.Editor.PointMonitor += new PointMonitorEventHandler(ed_PointMonitor);
        }

        /// <summary>
        /// Function is invoked if the jigging process detected an input state change.  Only if true is returned current values are applied.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected override bool Update()
        {
            // Before the first sample sets an end point, there is nothing to draw, so true is
            // returned with the polyline left holding only its start vertex.
            if (!EndPoint.HasValue) return true;
            // Only the arc option produces a bulge; any other type resets it so a stale arc
            // curvature never leaks into a straight or turn preview.
            if (m_previewType != AssetChainingPreviewType.Arc) Bulge = 0.0;

            // Vertex 0 (the start) is kept and everything after it is dropped, so the vertices
            // added below always land at index 1 and 2.
            ClearLastPreviewTrack();

            switch (m_previewType)
            {
                case AssetChainingPreviewType.LineStraight:
                case AssetChainingPreviewType.Arc:
                    ((Polyline)Entity).AddVertexAt(1, EndPoint.Value.Convert2dInXYPlane(), 0, m_width, m_width);//create end point:
                    ((Polyline)Entity).SetBulgeAt(0, Bulge);
                    break;

                case AssetChainingPreviewType.Turn:
                    // A turn is drawn as two segments, start to second point to end; without a
                    // second point the preview stays at the start vertex alone.
                    if (SecondPoint.HasValue)
                    {
                        ((Polyline)Entity).AddVertexAt(1, SecondPoint.Value.Convert2dInXYPlane(), 0, 0, 0);//create second point:
                        ((Polyline)Entity).SetBulgeAt(0, Bulge);

                        ((Polyline)Entity).AddVertexAt(2, EndPoint.Value.Convert2dInXYPlane(), 0, 0, 0);//create end point:
                        ((Polyline)Entity).SetBulgeAt(1, Bulge);
                    }
                    break;

                default:
                    // Close is not drawn here, so reaching Update with the Close type throws.
                    throw new InvalidOperationException("m_previewType");
            }
            return true;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions options;
            CreateKeywordsToJigOption(out options);

            Point3d tempPoint;
            PromptPointResult result = prompts.AcquirePoint(options);
            tempPoint = result.Value;
            this.PromptResult = result;

            SamplerStatus sampler;
            // A keyword switches the preview type; the geometry is recomputed at once but NoChange
            // is returned, so the jig keeps prompting for a point instead of ending.
            if (result.Status == PromptStatus.Keyword)
            {
                AssetChainingPreviewType type = GetPreviewType(result.StringResult);

                if (m_previewType != type)
                {
                    // The string is parsed a second time here; it gives the same result as type
                    // above.
                    m_previewType = GetPreviewType(result.StringResult);
                    ClearLastPreviewTrack();

                    switch (m_previewType)
                    {
                        case AssetChainingPreviewType.Arc:
                            ArcPreview(tempPoint);
                            break;

                        case AssetChainingPreviewType.LineStraight:
                            LineStraightPreview(m_currentPoint, tempPoint);
                            break;

                        case AssetChainingPreviewType.Turn:
                            StraightTurnPreview(m_currentPoint);
                            break;

                        case AssetChainingPreviewType.Close:
                            {
                                // Close only sets a flag for the caller; no preview geometry is
                                // computed for it.
                                CloseOptionChoosed = true;
                                break;
                            }
                    }
                }
                IsChanged = false;
                return SamplerStatus.NoChange;
            }

            //this happens if you sample by using ctrl+z while the jig is active:
            if (result.Status == PromptStatus.Cancel || result.Status == PromptStatus.None)
            {
                EndPoint = null;
                return SamplerStatus.NoChange;
            }

            //  if last point and current point are same, return no change:
            if (tempPoint != EndPoint)
            {
                //calculates the preview object:
                switch (m_previewType)
                {
                    case AssetChainingPreviewType.Arc:
                        sampler = ArcPreview(tempPoint);
                        IsChanged = sampler != SamplerStatus.NoChange;
                        break;

                    case AssetChainingPreviewType.LineStraight:
                        // The raw cursor from the point monitor is passed as the end, and the
                        // ortho-governed prompt value as the second argument, so the request can
                        // choose between them.
                        sampler = LineStraightPreview(m_currentPoint, tempPoint);
                        IsChanged = sampler != SamplerStatus.NoChange;
                        break;

                    case AssetChainingPreviewType.Turn:
                        // The turn preview is skipped while the cursor still sits on the computed
                        // end point, so the same turn is not recomputed.
                        if (m_currentPoint != EndPoint)
                        {
                            sampler = StraightTurnPreview(m_currentPoint);
                            IsChanged = sampler != SamplerStatus.NoChange;
                        }
                        else sampler = SamplerStatus.NoChange;

                        break;
                    default:
                        sampler = SamplerStatus.NoChange;
                        break;
                }
                //if preview not to generate jig will continue running and get a new mouse move input
                //Consequence is that the last input mouse position will be the same no new segment is generated
                //whether the cursor is moved or not.
                if (EndPoint.HasValue && !NeedGenerateNewPreview(EndPoint.Value))
                    sampler = SamplerStatus.NoChange;
            }
            else
            {
                //if last point and current point are same, return no Jig change required:
                sampler = SamplerStatus.NoChange;
            }
            return sampler;
        }

        public void UnregisterEvents()
        {
            Application.DocumentManager.MdiActiveDocument.Editor.PointMonitor -= new PointMonitorEventHandler(ed_PointMonitor);
        }

        /// <summary>
        /// Needs to generate new preview : In case of polline if the vertex exists already then new line is not generated
        /// </summary>
        bool NeedGenerateNewPreview(Point3d newEndPoint)
        {
            // Assumes at least one vertex exists; the start vertex added by the StartPoint setter
            // guarantees that.
            int pointsCount = ((Polyline)Entity).NumberOfVertices;
            if (((Polyline)Entity).GetPoint2dAt(pointsCount - 1) == newEndPoint.Convert2dInXYPlane())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only options the chain style actually supports are offered; each keyword is the preview
        /// type name so GetPreviewType can parse it back.
        /// </summary>
        private void CreateKeywordsToJigOption(out JigPromptPointOptions jigOpts)
        {
            List<string> keywords = new List<string>();
            List<string> globalKeywords = new List<string>();
            List<char> localKeys = new List<char>();
            //Straight Option
            if (m_assetChainingRequest.ChainStyle.StraightSegmentTemplate != null)
            {
                keywords.Add(AssetChainingPreviewType.LineStraight.ToString());
                globalKeywords.Add(Resources.AssetChainingStraight);
                localKeys.Add('L');
            }

            //Turn Option
            StraightTurnSegment[] turnTemplate = m_assetChainingRequest.ChainStyle.GetTurnSegmentTemplate<StraightTurnSegment>();
            // A turn option needs at least one straight turn template; null and empty arrays both
            // hide it.
            if (turnTemplate != null && turnTemplate.IsEmpty() == false)
            {
                keywords.Add(AssetChainingPreviewType.Turn.ToString());
                globalKeywords.Add(Resources.AssetChainingStraightTurn);
                localKeys.Add('T');
            }

            //Arc Option
            ArcTurnSegment[] arcTurnTemplate = m_assetChainingRequest.ChainStyle.GetTurnSegmentTemplate<ArcTurnSegment>();
            if (arcTurnTemplate != null && arcTurnTemplate.IsEmpty() == false)
            {
                keywords.Add(AssetChainingPreviewType.Arc.ToString());
                globalKeywords.Add(Resources.AssetChainingArc);
                localKeys.Add('A');
            }

            // Close Option
            if (EnableCloseOption)
            {
                keywords.Add(AssetChainingPreviewType.Close.ToString());
                globalKeywords.Add(Resources.AssetChainingClose);
                localKeys.Add('C');
            }

            jigOpts = AcadPromptUtil.CreatePromptOptions<JigPromptPointOptions>(Resources.AssetChainingNextPoint, keywords.ToArray(),
                                                                                globalKeywords.ToArray(),
                                                                                localKeys.ToArray());
            // A null response is accepted, which arrives as PromptStatus.None and is handled like
            // cancel in Sampler.
            jigOpts.UserInputControls = (UserInputControls.GovernedByOrthoMode |
                                         UserInputControls.NullResponseAccepted |
                                         UserInputControls.NoZeroResponseAccepted |
                                         UserInputControls.NoNegativeResponseAccepted |
                                         UserInputControls.Accept3dCoordinates);
            jigOpts.UseBasePoint = true;
            // Requires StartPoint to be set, which the constructor always does; the rubber band
            // line is drawn from it.
            jigOpts.BasePoint = StartPoint.Value;
            jigOpts.AppendKeywordsToMessage = true;
        }

        private SamplerStatus ArcPreview(Point3d endPoint)
        {
            double bulge;
            Point3d? newEndPoint = null;

            // When the request rejects the point, Bulge and EndPoint keep their previous values
            // and NoChange is returned.
            if (m_assetChainingRequest.ArcPreview(StartPoint.Value, endPoint, LastStartPoint, LastBulge, out bulge,
                                                  out newEndPoint))
            {
                Bulge = bulge;
                EndPoint = new Point3d?(newEndPoint.Value);

                return SamplerStatus.OK;
            }

            return SamplerStatus.NoChange;
        }

        private SamplerStatus LineStraightPreview(Point3d endPoint, Point3d orthoPoint)
        {
            Point3d? newEndPoint = null;
            Point3d? arcStart = null;
            Point3d? arcEnd = null;
            double? arcBulge = null;

            if (m_assetChainingRequest.LineStraightPreview(StartPoint.Value, endPoint, orthoPoint, LastStartPoint, LastBulge, out newEndPoint,
                                                           out arcStart, out arcEnd, out arcBulge))
            {
                EndPoint = new Point3d?(newEndPoint.Value);

                // The arc turn values are overwritten on every accepted straight preview,
                // including with null, so they never describe an earlier segment.
                ArcTurnStartPoint = arcStart;
                ArcTurnEndPoint = arcEnd;
                ArcTurnBulge = arcBulge;
                return SamplerStatus.OK;
            }

            return SamplerStatus.NoChange;
        }

        private SamplerStatus StraightTurnPreview(Point3d endPoint)
        {
            Point3d middlePoint;
            Point3d newEndPoint;

            if (m_assetChainingRequest.StraightTurnPreview(StartPoint.Value, endPoint, LastStartPoint, LastBulge, out middlePoint, out newEndPoint))
            {
                // Both points are set together so Update never draws a turn whose second point
                // belongs to an older end point.
                SecondPoint = new Point3d?(middlePoint);
                EndPoint = new Point3d?(newEndPoint);
                return SamplerStatus.OK;
            }

            return SamplerStatus.NoChange;
        }

        private void ed_PointMonitor(object sender, PointMonitorEventArgs e)
        {
            m_currentPoint = e.Context.RawPoint;
        }

        private void ClearLastPreviewTrack()
        {
            int pointsCount = ((Polyline)Entity).NumberOfVertices;
            // Counts down to index 1 so that removing a vertex never shifts the ones still to be
            // removed, and the start vertex at 0 survives.
            if (pointsCount > 1)
            {
                for (int i = pointsCount - 1; i > 0; i--)
                {
                    ((Polyline)Entity).RemoveVertexAt(i);
                }
            }
        }

        private AssetChainingPreviewType GetPreviewType(string value)
        {
            // Parsing ignores case; a keyword that is not an enum name throws ArgumentException.
            return ((AssetChainingPreviewType)Enum.Parse(typeof(AssetChainingPreviewType), value, true));
        }
    }
}
