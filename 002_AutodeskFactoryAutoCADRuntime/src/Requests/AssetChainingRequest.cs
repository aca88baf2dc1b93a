using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.Core.AssetChaining;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Linq;
using Autodesk.Factory.Utils.Properties;

namespace Autodesk.Factory.AutoCAD.Runtime.Requests
{
    /// <summary>
    /// This is used to request asset chaining drawing. It includes function definitions for
    /// how to calculate angle between 2 lines, if 2 lines are valid to be connected,
    /// if an existing polyline for asset chaining is valid or not.
    /// </summary>
    public sealed class AssetChainingRequest
    {
        #region Const

        //The Min angle between 2 segments
        private const double MIN_ANGLE_OF_TWO_SEGMENT = 0.0;
        //Max angle between 2 segments
        private const double MAX_ANGLE_OF_TWO_SEGMENT = 2.6179938779914944;

        //arc segment "angle" parameter name
        private const string AnglePropertyName = "Angle";

        #endregion

        #region Fields

        //The database to work with
        private Database m_nativeDatabase;

        //Indicates if using bulge or Angle when doing arc preview
        private bool m_bulgeFlag;

        #endregion

        #region Properties

        /// <summary>
        /// Indicates the chaining style
        /// </summary>
        public ChainingStyle ChainStyle { get; private set; }

        /// <summary>
        /// Indicates if current chain style is "Arc" style. 
        /// If true, arcs can be included in an asset chain. 
        /// If false, only two line segments can be included in an asset chain.
        /// </summary>
        public bool AllowArcSegments
        {
            get
            {
                // Arcs are allowed exactly when the style defines a turn segment radius.
                return GetTurnSegmentRadius().HasValue;
            }
        }

        /// <summary>
        /// The maximum angle between two segments
        /// </summary>
        private double MaximumAngle
        {
            get
            {
                //first get the turn segment that has Angle parameter
                var arcSegment = ChainStyle.ChainSegments.Where(o => (o is TurnSegment)).FirstOrDefault();
                // Only the first TurnSegment in the style is consulted. A style without one uses
                // the default limit.
                if (arcSegment == null)
                {
                    // This default equals 5π/6, the value a 30-degree minimum turn would produce.
                    return MAX_ANGLE_OF_TWO_SEGMENT;
                }

                //Get turn segment "angle" parameter
                var angleParameter = arcSegment.SegmentParameters.Where(p => p.Name == AnglePropertyName).FirstOrDefault();
                // A turn segment without a usable minimum "Angle" expression falls back to the
                // default limit of 5π/6 (150 degrees).
                if (angleParameter == null || string.IsNullOrEmpty(angleParameter.MinExpression) || string.IsNullOrWhiteSpace(angleParameter.MinExpression))
                {
                    return MAX_ANGLE_OF_TWO_SEGMENT;
                }

                //Try parse min angle in degree
                double angle = 30.0;
                // The degree suffix from the resources is stripped before parsing, so "30°" and
                // "30" both parse. If parsing fails, the 30.0 seed is overwritten by TryParse and
                // the default constant is used instead.
                if (!double.TryParse(angleParameter.MinExpression.Replace(Resources.Units_Degree_Short, "").Trim(), out angle))
                {
                    return MAX_ANGLE_OF_TWO_SEGMENT;
                }

                // The result is the largest allowed angle between two segment directions: π minus
                // the minimum turn angle. For example, a MinExpression of "30" gives π - π/6 =
                // 5π/6 ≈ 2.618, the same value as MAX_ANGLE_OF_TWO_SEGMENT. Turns smaller than the
                // style's minimum angle are therefore rejected.
                return Math.PI - (angle / 180 * Math.PI);
            }
        }

        
        /// <summary>
        /// Padding deduction for last segment.
        /// Used to maintain the offset between assets
        /// </summary>
        public double LastDeduction { get; set; }

        /// <summary>
        /// Padding deduction for current segment.
        /// Used to maintain the offset between assets
        /// </summary>
        public double CurrentDeduction { get; set; }


        #endregion

        #region CTOR

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="database">The database to work with</param>
        /// <param name="chainingStyle">Chaining style to use</param>
        /// <param name="bulgeFlag">Indicates if using bulge or Angle when doing arc preview.</param>
        public AssetChainingRequest(Database database, ChainingStyle chainingStyle, bool bulgeFlag = true)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }

            this.m_bulgeFlag = bulgeFlag;
            this.m_nativeDatabase = database;
            this.ChainStyle = chainingStyle;
            if (ChainStyle == null)
            {
                // A null style is rejected here, so later code can use ChainStyle without checks.
                throw new InvalidOperationException("ChainStyle");
            }

            this.LastDeduction = 0.0;
            this.CurrentDeduction = 0.0;
        }

        #endregion

        #region Public methods/functions

        #region Segment Preview

        /// <summary>
        /// This method is used to get arc preview for asset chaining.
        /// If lastStartPoint is null, it means this is the start to input first arc segment,
        /// in this case, a virtual line is created as last line segment, the slop of line is along Y axis if newEndPoint is above startPoint and along opsite of Y axis if newEndPoint is below startPoint, 
        /// then using the minimum radius to create arc following rule that first line must be tangent.
        /// If lastStartPoint is NOT null, it means this isn't the start to input first arc segment.
        /// In this case, create arc tangent to last line or arc, by using the minimum radius. 
        /// If bulge in out parameter is 0, it indicate can not create arc, mostly this situation is
        /// second or last point is too close to first point.
        /// </summary>
        /// <param name="startPoint">The start point of arc</param>
        /// <param name="endPoint">The end point of arc</param>
        /// <param name="lastStartPoint">The start point of last segment of asset chain</param>
        /// <param name="lastBulge">The bulge of last segment</param>
        /// <param name="bulge">The output bulge</param>
        /// <param name="newEndPoint">The output end point of the arc</param>
        /// <returns>Return preview created successfully or not</returns>
        public bool ArcPreview(Point3d startPoint, Point3d endPoint, Point3d? lastStartPoint, double lastBulge, out double bulge, out Point3d? newEndPoint)
        {
            //To avoid preview bad arc segement, is start point and end point are the same
            //computing arc preview again and again will cause difference bulge and different end point, this
            //then will caue arc jumpping.
            bulge = 0.0;
            newEndPoint = null;
            // Coincident points give no direction. Recomputing from them would make the bulge and
            // end point jump between calls, so no preview is produced.
            if (startPoint == endPoint)
            {
                return false;
            }

            var startPoint2d = startPoint.Convert2dInXYPlane();
            var endPoint2d = endPoint.Convert2dInXYPlane();
            CircularArc2d arc = null;

            double minRadius = 0.0, maxRadius = 0.0;
            GetArcRadiusRange(out minRadius, out maxRadius);

            if (lastStartPoint.HasValue)
            {
                var lastStartPoint2d = lastStartPoint.Value.Convert2dInXYPlane();
                var lineEndToEnd = new Line2d(startPoint2d, endPoint2d);
                //previous bulge == 0, previoun segment of current arc is a line.
                if (lastBulge == 0.0)
                {
                    var lastSegmentLine = new Line2d(lastStartPoint2d, startPoint2d);
                    //Arc can not be created if the angle between last segment and current segment is zero, like U-Turn.
                    if (lineEndToEnd.Direction == -lastSegmentLine.Direction)
                    {
                        return false;
                    }
                    arc = GeometryUtils.GetArcByTangentLine(lastSegmentLine, startPoint2d, endPoint2d, out bulge, m_bulgeFlag, minRadius, maxRadius);
                }
                else //Previous bulge is not 0, previous segment is an arc.
                {
                    var lastArc = new CircularArc2d(lastStartPoint2d, startPoint2d, lastBulge, m_bulgeFlag);
                    //Arc can not be created if the angle between last segment and current segment is zero, like U-Turn.
                    if (lastArc.GetTangent(startPoint2d).Direction == lineEndToEnd.Direction)
                    {
                        return false;
                    }
                    arc = GeometryUtils.GetArcByTangentArc(lastArc, startPoint2d, endPoint2d, out bulge, m_bulgeFlag, minRadius, maxRadius);
                }
            }
            else //no point is inputed
            {
                //while drawing on XOY, I need to chose if the tangent of Y
                //axis is along Positive X axis or negative X axis.
                Line2d tangentLine;
                // With no previous segment, a vertical tangent is assumed. It points up or down
                // toward the end point so that the arc bends toward it.
                if (endPoint2d.Y >= startPoint2d.Y)
                {
                    tangentLine = new Line2d(startPoint2d, Vector2d.YAxis);
                }
                else
                {
                    tangentLine = new Line2d(startPoint2d, -Vector2d.YAxis);
                }

                arc = GeometryUtils.GetArcByTangentLine(tangentLine, startPoint2d, endPoint2d, out bulge, m_bulgeFlag, minRadius, maxRadius);
                //bulge is 0, this is mostly because tagent is along X-Axis, 
                //so use X-Axis as tangent and freate arc again.
                if (Utilities.DoubleExtensions.EqualsWithTolerance(bulge, 0.0))
                {
                    if (endPoint2d.X >= startPoint2d.X)
                    {
                        tangentLine = new Line2d(startPoint2d, Vector2d.XAxis);
                    }
                    else
                    {
                        tangentLine = new Line2d(startPoint2d, -Vector2d.XAxis);
                    }

                    arc = GeometryUtils.GetArcByTangentLine(tangentLine, startPoint2d, endPoint2d, out bulge, m_bulgeFlag, minRadius, maxRadius);
                }
            }

            //check if we successfully created arc
            if (Utilities.DoubleExtensions.EqualsWithTolerance(bulge, 0.0) || arc == null)
            {
                return false;
            }

            // These values are taken with .Value, so the style must define both arc angle limits
            // whenever this preview runs.
            var minAngle = ChainingStyleExtension.GetArcMinimumAngle(ChainStyle).Value;
            var maxAngle = ChainingStyleExtension.GetArcMaximumAngle(ChainStyle).Value;
            if (GeometryUtils.ArcAngleLessThanAngle(arc, minAngle))
            {
                // The bulge is clamped to tan(θ/4) of the limiting angle while its sign is kept,
                // so the turn stays on the same side. For example, a minimum angle of π/2 gives a
                // bulge of ±tan(π/8) ≈ 0.414. The arc is reset to the same sweep so that its end
                // point matches the bulge.
                bulge = bulge > 0.0 ? Math.Tan(minAngle / 4.0) : -Math.Tan(minAngle / 4.0);
                arc.Set(arc.Center, arc.Radius, 0.0, minAngle, arc.ReferenceVector, arc.IsClockWise);
            }
            else if (GeometryUtils.ArcAngleLargerThanAngle(arc, maxAngle))
            {
                // This is the same clamp as for the minimum angle, applied to the maximum. A sweep
                // of π gives a bulge of ±tan(π/4) = ±1, a half circle.
                bulge = bulge > 0.0 ? Math.Tan(maxAngle / 4.0) : -Math.Tan(maxAngle / 4.0);
                arc.Set(arc.Center, arc.Radius, 0.0, maxAngle, arc.ReferenceVector, arc.IsClockWise);
            }

            //use the end point of the arc as new end point
            endPoint2d = arc.EndPoint;
            newEndPoint = new Point3d(endPoint2d.X, endPoint2d.Y, 0.0);

            return true;
        }

        /// <summary>
        /// The preview for normal line segment.
        /// If lastStartPoint is NOT null, create a perpendicular line to the last line/arc at end point, make it as
        /// the preview line if end point is in this perpendicular line, otherwide use the vector from start point to
        /// end point to preview.
        /// If lastStartPoint is null, create the horizontal or vertical(depending on what's the value of Y coordinate
        /// of end point) line segment manually.
        /// </summary>
        /// <param name="startPoint">The start point of the last asset chain</param>
        /// <param name="endPoint">The current mouse position</param>
        /// <param name="orthoPoint">The ortho constrained point, it is used when orthomode is on</param>
        /// <param name="lastStartPoint">The start point of the last segment of asset chain</param>
        /// <param name="lastBulge">The bulge of last segment</param>
        /// <param name="newEndPoint">The end point of current segment</param>
        /// <param name="arcTurnStartPoint">The start point of arc if current segement needs to create an arc turn to connect to last segment, otherwise this is null</param>
        /// <param name="arcTurnEndPoint">The end point of arc if current segement needs to create an arc turn to connect to last segment, otherwise this is null</param>
        /// <param name="arcTurnBulge">The bulge of arc turn</param>
        /// <returns></returns>
        public bool LineStraightPreview(Point3d startPoint, Point3d endPoint, Point3d orthoPoint, Point3d? lastStartPoint, double lastBulge, out Point3d? newEndPoint, out Point3d? arcTurnStartPoint, out Point3d? arcTurnEndPoint, out double? arcTurnBulge)
        {
            var startPoint2d = startPoint.Convert2dInXYPlane();
            var endPoint2d = endPoint.Convert2dInXYPlane();
            var orthoPoint2d = orthoPoint.Convert2dInXYPlane();
            newEndPoint = null;
            arcTurnStartPoint = null;
            arcTurnEndPoint = null;
            arcTurnBulge = null;

            //To avoid preview bad line segement, is start point and end point are the same, or orhto point and start point are the same 
            //computing preview again and again will cause difference and different end point, this
            //then will caue preview jumpping.
            if (startPoint == endPoint || startPoint == orthoPoint)
            {
                return false;
            }

            var previewLineMinLength = GetPreviewLineSegmentMinimumLength(AssetChainingPreviewType.LineStraight);
            // The padding is reset for every preview and stays 0 unless this preview forms a
            // non-parallel turn with a previous line.
            CurrentDeduction = 0;
            
            LineSegment2d lastSegment = null;
            LineSegment2d currentSegment = null;
            
            if (lastStartPoint.HasValue) //preview new segment
            {
                var lastStartPoint2d = lastStartPoint.Value.Convert2dInXYPlane();
                //last segment is an arc, create line tangent to arc tangent
                if (lastBulge != 0.0)
                {
                    var lastArc = new CircularArc2d(lastStartPoint2d, startPoint2d, lastBulge, m_bulgeFlag);
                    var tangent = lastArc.GetTangent(startPoint2d);
                    // The line continues along the arc's tangent, and its end is the cursor
                    // projected onto that tangent.
                    var pependicularLine = tangent.GetPerpendicularLine(endPoint2d);
                    Point2d[] intersects = tangent.IntersectWith(pependicularLine);

                    Point3d p = new Point3d(intersects[0].X, intersects[0].Y, 0.0);
                    //Arc can not be created if the angle between last segment and current segment is zero, like U-Turn.
                    if (p == startPoint)
                    {
                        return false;
                    }

                    //if new line tangent to arc can not be created duo to wrong direction, just return
                    var line = new LineSegment2d(startPoint2d, intersects[0]);
                    // The tangent direction is the one treated as backwards here, so a line along
                    // it is rejected.
                    if (line.Direction == tangent.Direction)
                    {
                        return false;
                    }

                    newEndPoint = p;

                    var checkLine = new LineSegment2d(startPoint2d, newEndPoint.Value.Convert2dInXYPlane());
                    // The line is extended if needed so that it reaches the minimum straight
                    // length.
                    var tempEndPoint2d = GeometryUtils.GetPointToMakeLineLongerThanMinimum(checkLine, previewLineMinLength);
                    newEndPoint = new Point3d(tempEndPoint2d.X, tempEndPoint2d.Y, 0.0);
                }
                else //last segment is a line
                {
                    lastSegment = new LineSegment2d(lastStartPoint2d, startPoint2d);
                    //the tangent of last line
                    currentSegment = new LineSegment2d(startPoint2d, orthoPoint2d);
                    var angle = currentSegment.Direction.GetAngleTo(lastSegment.Direction);
                    var orthoCrossProduct = (endPoint - startPoint).CrossProduct(new Vector3d(lastSegment.Direction.X, lastSegment.Direction.Y, 0));
                    var isNegtiveDirection = orthoCrossProduct.GetNormal() == Vector3d.ZAxis;
                    //for case like this , orthpoint is behind endpoint, the out parameter
                    //angle will not surpass Math.PI, we need to dectect like this and make the angle 
                    //correct.
                    if (Math.Abs(angle) > Math.PI)
                    {
                        if (!isNegtiveDirection)
                        {
                            lastSegment.RotateBy(Math.PI, startPoint2d);
                        }
                        else
                        {
                            lastSegment.RotateBy(-Math.PI, startPoint2d);
                        }
                        // The cursor is projected onto the rotated line, so the ortho point lies
                        // on that line.
                        orthoPoint2d = lastSegment.GetPerpendicularLine(endPoint2d).IntersectWith(lastSegment.GetLine())[0];
                    }
                    // The last segment is restored after the temporary rotation, because later
                    // code measures the real segment.
                    lastSegment.Set(lastStartPoint2d, startPoint2d);

                    // Angles below π - MaximumAngle are turns that are too tight. The preview is
                    // forced onto an allowed direction: the limit rotation when the angle is past
                    // the halfway point, otherwise straight ahead (the reversed last segment
                    // rotated by π).
                    if (!lastSegment.IsParallelTo(currentSegment) && Math.Abs(angle) < Math.PI - MaximumAngle)
                    {
                        //make the preview line always located in valid angle range
                        if (Math.Abs(angle) > (Math.PI - MaximumAngle) / 2)
                        {
                            if (isNegtiveDirection)
                            {
                                lastSegment.RotateBy(MaximumAngle, startPoint2d);
                            }
                            else
                            {
                                lastSegment.RotateBy(-MaximumAngle, startPoint2d);
                            }
                        }
                        else
                        {
                            lastSegment.RotateBy(Math.PI, startPoint2d);
                        }
                        // The end point is again the cursor's foot on the chosen direction, so the
                        // preview follows the mouse along the allowed line.
                        orthoPoint2d = lastSegment.GetPerpendicularLine(endPoint2d).IntersectWith(lastSegment.GetLine())[0];
                    }
                    currentSegment.Set(startPoint2d, orthoPoint2d);
                    // Both segments are re-set from the original points, because RotateBy above
                    // changed lastSegment in place.
                    lastSegment.Set(lastStartPoint2d, startPoint2d);
                    if (!currentSegment.IsParallelTo(lastSegment))
                    {
                        CurrentDeduction = GetTurnConnectionDeduction(lastSegment, currentSegment);
                        double minPreviewLength = 0.0;
                        // The last segment must still hold its minimum length after both paddings:
                        // the one from the turn before it and the one from this turn. Only then
                        // can the preview simply be lengthened to its own minimum plus the
                        // padding.
                        if (lastSegment.Length >= previewLineMinLength + LastDeduction + CurrentDeduction)
                        {
                            minPreviewLength = previewLineMinLength + CurrentDeduction;
                            orthoPoint2d = GeometryUtils.GetPointToMakeLineLongerThanMinimum(currentSegment, minPreviewLength);
                        }
                        else
                        {
                            // Otherwise the preview is snapped onto the best-fit boundary line,
                            // and the padding is recomputed for the new direction.
                            var repeatNewLastSegment = GetBestFitValidPreviewLine(lastSegment, orthoPoint2d);
                            orthoPoint2d = repeatNewLastSegment.GetLine().GetClosestPointTo(orthoPoint2d).Point;
                            currentSegment.Set(startPoint2d, orthoPoint2d);

                            // If snapping reversed the preview relative to the boundary, the
                            // cursor is on the wrong side and no preview is produced.
                            if (currentSegment.Direction != repeatNewLastSegment.Direction)
                            {
                                return false;
                            }

                            if (!currentSegment.IsParallelTo(lastSegment))
                            {
                                CurrentDeduction = GetTurnConnectionDeduction(lastSegment, currentSegment);
                                minPreviewLength = previewLineMinLength + CurrentDeduction;

                                orthoPoint2d = GeometryUtils.GetPointToMakeLineLongerThanMinimum(currentSegment, minPreviewLength);
                            }
                        }
                    }

                    newEndPoint = new Point3d(orthoPoint2d.X, orthoPoint2d.Y, 0.0);
                }
            }
            else //no point has been inputed
            {
                // For the first segment, the ortho point alone sets the direction, and only the
                // minimum length is enforced.
                currentSegment = new LineSegment2d(startPoint2d, orthoPoint2d);
                var tempEndPoint2d = GeometryUtils.GetPointToMakeLineLongerThanMinimum(currentSegment, previewLineMinLength);
                newEndPoint = new Point3d(tempEndPoint2d.X, tempEndPoint2d.Y, 0.0);
            }

            return true;
        }

        /// <summary>
        /// This method is used to get preview for straight/turn.
        /// For straight/turn, the start point and end point does NOT lie on the same line,
        /// For example if current points are A1, A2, to preview this straight turn,
        /// we need to get B1 and B2 that satisfy following requests:
        /// 1: A1 and B1 lie on the same line.
        /// 2: A2 and B2 lie on the same line.
        /// 3: B1 must lie on the perpendicular line of A1B2 at A2
        /// </summary>
        /// <param name="startPoint">Start point of current segment, that is A2 in the example</param>
        /// <param name="endPoint">Current input or mouse point, that is B2 in the example.</param>
        /// <param name="lastStartPoint">Start point of last segment, that is A1 in the example</param>
        /// <param name="lastBulge">Bulge of last segment</param>
        /// <param name="secondPoint">Out parameter, that is B1 in the example</param>
        /// <param name="newEndPoint">Out parameter, that is new B2 in the example, since result of B2 is orthogonal calculated,
        /// it may not same as passed into endPoint</param>
        /// <returns></returns>
        public bool StraightTurnPreview(Point3d startPoint, Point3d endPoint, Point3d? lastStartPoint, double lastBulge, out Point3d secondPoint, out Point3d newEndPoint)
        {
            var minLength = GetPreviewLineSegmentMinimumLength(AssetChainingPreviewType.Turn);
            return CalculateStraightTurnParameters(startPoint, endPoint, lastStartPoint, lastBulge, minLength, out secondPoint, out newEndPoint);
        }

        #endregion

        #region Segment Creation

        /// <summary>
        /// Add a drawing segement to a exist polyline.
        /// If lastBulge is equal to 0, it means last segment of the polyline is a line, so create a line
        /// segment to the polyline, currentbulge will not be used in this case.
        /// If lastBulge is NOT 0, it means last segment of the polyline is an arc, so create an arc
        /// segment to the polyline
        /// </summary>
        /// <param name="lastBulge">The bulge of segement that is already in the polyline</param>
        /// <param name="lastStartPoint">The start point of the last segment, this is used while lastBulge 
        /// is 0 and the new point to be added is collinear with last segment</param>
        /// <param name="startPont">The start point of the new segement that is going to be added</param>
        /// <param name="endPoint">The end point of the new segement that is going to be added</param>
        /// <param name="assetChain">The asset chain used to store all segment geometry.</param>
        public void AddAssetChainVertex(double lastBulge, Point3d? lastStartPoint, Point3d startPont, Point3d endPoint, Polyline assetChain)
        {
            if (assetChain == null)
            {
                throw new ArgumentNullException("assetChain");
            }

            MergeLastSegmentWithCurrentSegment(lastBulge, lastStartPoint, startPont, assetChain, endPoint);
        }

        /// <summary>
        /// Add a drawing segement to a exist polyline with a extra point for several cases
        /// 1.Arc to line
        /// 2.Line to arc.
        /// To arc segment to polyline, 3 points needed, the reason we need a extra point is that
        /// while calculating arc preview we may get a good arc radius and good line segment length 
        /// respectively, but in the meantime arc plus the calculated line (say the new line is between current first and second point) can not 
        /// be tangent so we can NOT simpliy by enhance arc radius and line segment length. we need extra point
        /// to constrain this. 
        /// This function actually is also be able with case like 2 Arcs, and other cases if it is necessary.
        /// If lastBulge is equal to 0, it means last segment of the polyline is, so create a line
        /// segment to the polyline, currentbulge will not be used in this case.
        /// If lastBulge is NOT 0, it means last segment of the polyline is an arc, so create an arc
        /// segment to the polyline
        /// </summary>
        /// <param name="lastBulge">The bulge of segement that is already in the polyline</param>
        /// <param name="lastStartPoint">The start point of the last segment, this is used while lastBulge 
        /// is 0 and the new point to be added is collinear with last segment</param>
        /// <param name="startPont">The start point of the new segement that is going to be added</param>
        /// <param name="secondPoint">The median point of the new segement that is going to be added</param>
        /// <param name="endPoint">The end point of the new segement that is going to be added</param>
        /// <param name="assetChain">The asset chain used to store all segment geometry.</param>
        public void AddAssetChainVertex(double lastBulge, Point3d? lastStartPoint, Point3d startPont, Point3d secondPoint, Point3d endPoint, Polyline assetChain)
        {
            if (assetChain == null)
            {
                throw new ArgumentNullException("assetChain");
            }

            MergeLastSegmentWithCurrentSegment(lastBulge, lastStartPoint, startPont, assetChain, secondPoint);
            var segmentCount = assetChain.NumberOfVertices;
            // The end vertex is added after the merged second point with a zero bulge. Its widths
            // are read from index segmentCount - 1, which is taken after the merge.
            assetChain.AddVertexAt(segmentCount, endPoint.Convert2dInXYPlane(), 0.0, assetChain.GetStartWidthAt(segmentCount - 1), assetChain.GetEndWidthAt(segmentCount - 1));
        }

        /// <summary>
        /// Add arc turn asset chain segment to polyline, this is VERY similiar to method with the same name
        /// whose parameter's type is (double, Point3d?, Point3d, point3d, double,Point3d,Polyline), the only difference between
        /// those two method is the latter one does NOT need endpoint and arcendPoint to be the same.
        /// </summary>
        /// <param name="lastBulge">The bulge of segement that is already in the polyline</param>
        /// <param name="lastStartPoint">The start point of the last segment, this is used while lastBulge 
        /// is 0 and the new point to be added is collinear with last segment</param>
        /// <param name="startPont">The start point of the new segement that is going to be added as arcturn</param>
        /// <param name="arcStartPoint">The start point of arc turn segment</param>
        /// <param name="arcEndPoint">The end point of end turn segment</param>
        /// <param name="arcTurnBulge">Bulge of arc turn</param>
        /// <param name="endPoint">The end point of the new segement that is going to be added as arcturn</param>
        /// <param name="assetChain">The asset chain used to store all segment geometry.</param>
        public void AddAssetChainVertex(double lastBulge, Point3d? lastStartPoint, Point3d startPont, Point3d arcStartPoint, Point3d arcEndPoint, double arcTurnBulge, Point3d endPoint, Polyline assetChain)
        {
            if (assetChain == null)
            {
                throw new ArgumentNullException("assetChain");
            }

            // The straight part before the arc is added only when the arc does not start at the
            // current point.
            if (startPont != arcStartPoint)
            {
                MergeLastSegmentWithCurrentSegment(lastBulge, lastStartPoint, startPont, assetChain, arcStartPoint);
            }

            //Add arc turn to assetChain
            var segmentCount = assetChain.NumberOfVertices;
            assetChain.AddVertexAt(segmentCount, arcEndPoint.Convert2dInXYPlane(), 0.0, assetChain.GetStartWidthAt(segmentCount - 1), assetChain.GetEndWidthAt(segmentCount - 1));
            // The bulge is set on the vertex where the arc starts, the one before the newly added
            // arc end.
            assetChain.SetBulgeAt(segmentCount - 1, arcTurnBulge);

            // A straight run after the arc is appended only when the segment continues past the
            // arc's end.
            if (endPoint != arcEndPoint)
            {
                assetChain.AddVertexAt(assetChain.NumberOfVertices, endPoint.Convert2dInXYPlane(), 0.0, assetChain.GetStartWidthAt(segmentCount - 1), assetChain.GetEndWidthAt(segmentCount - 1));    
            }
        }

        /// <summary>
        /// Add a drawing segment to the Polyline that is used to store asset chaining segments.
        /// </summary>
        /// <param name="bulge">The bulge of segment that is already in the polyline</param>
        /// <param name="endPoint">The endpoint of the new segment</param>
        /// <param name="assetChain">The polyline that is about to be added a new segment.</param>
        public void AddAssetChainVertex(double bulge, Point3d endPoint, Polyline assetChain)
        {
            if (assetChain == null)
            {
                throw new ArgumentNullException("assetChain");
            }

            var segmentCount = assetChain.NumberOfVertices;
            assetChain.AddVertexAt(segmentCount, endPoint.Convert2dInXYPlane(), 0.0, assetChain.GetStartWidthAt(segmentCount - 1), assetChain.GetEndWidthAt(segmentCount - 1));
            // The bulge belongs to the previous last vertex, so it shapes the segment that ends at
            // the new point.
            assetChain.SetBulgeAt(segmentCount - 1, bulge);
        }

        #endregion

        #region Segment Validation

        /// <summary>
        /// Check wether 2 line segment are valid to be asset chained.
        /// </summary>
        /// <param name="firstLineSeg">The line with previous segement which has been added to asset chaining polyline</param>
        /// <param name="secondLineSeg">The line with new segment to be added to asset chaining polyline</param>
        /// <param name="startDeductionOfFirstLine">The global deduction generated by segment before first line</param>
        /// <param name="endDeductionOfSecondLine">The new deduction generated by new segement which will make prev segment length change.</param>
        /// <returns>The value indicating if 2 line segment are valid to a valid asset chain or not.</returns>
        public bool LineSegmentsValid(LineSegment2d firstLineSeg, LineSegment2d secondLineSeg, double startDeductionOfFirstLine, double endDeductionOfSecondLine)
        {
            if (firstLineSeg == null)
            {
                throw new ArgumentNullException("firstLineSeg");
            }

            if (secondLineSeg == null)
            {
                throw new ArgumentNullException("secondLineSeg");
            }

            //first check if length of 2 line segment are valid
            if (!LineLengthValid(firstLineSeg) || !LineLengthValid(secondLineSeg))
            {
                return false;
            }

            //Check angle between two lines
            var angle = firstLineSeg.Direction.GetAngleTo(secondLineSeg.Direction);
            //If line are parallel or co-linear, it means they are valid.
            if (Utilities.DoubleExtensions.EqualsWithTolerance(angle, 0.0))
            {
                return true;
            }

            //If angle > Math.Pi or smaller than Math.Pi-MaximumAngle, it's NOT valid.
            if (Math.Abs(angle) > Math.PI || Math.Abs(angle) < Math.PI - MaximumAngle)
            {
                return false;
            }

            //Get the turn deduction while creating arc turn to connect these 2 lines
            var deduction = GetTurnConnectionDeduction(firstLineSeg, secondLineSeg);
            var previewMinLength = GetPreviewLineSegmentMinimumLength(AssetChainingPreviewType.LineStraight);
            // Each line must keep at least the minimum straight length after both of its paddings
            // are removed.
            if ((firstLineSeg.Length - startDeductionOfFirstLine - deduction < previewMinLength) ||
                (secondLineSeg.Length - deduction - endDeductionOfSecondLine < previewMinLength))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if a polyline is valid to be a asset chaining.
        /// The following cases are valid for a polyline to be an assetchaing:
        /// 1.Vertexes in polyline are less than 2, invalid
        /// 2.Vertexes in polyline are 2, and it has 1 line segment
        /// 3.Vertexes in polyline are 2, and it has 1 arc segment.
        /// To be an arc segment, this style's AllowArcSegment must be true, and this arc must be valid(see ArcAngleValid for more info)
        /// 4.Vertexes in polyline are more than 2, like 5, so this has 2 lines separated by an arc, or 3 lines, or just make sure 
        /// these segments in polyline are valid to be connected to each other(see TwoCurvesValidForAssetChaining for more info).
        /// If the name indicates a valid asset chaining, then this polyline must have 
        /// 2 line segements, or 2 line semgents connected by a valid arc or any valid arrainment of segments.
        /// </summary>
        /// <param name="polylineToValidate">The polyline that need to be validated if it's a valid asset chaining</param>
        /// <param name="needValidateClose">The value idicate if the polyline passed in validation need validate if it can be closed or not</param>
        /// <returns>The value indicating if passed in polyline is a valid asset chaining.</returns>
        public AssetChainSegmentsValidationStatus IsPolylineValidToBeAssetChaining(Polyline polylineToValidate, bool needValidateClose = false)
        {
            if (polylineToValidate == null)
            {
                throw new ArgumentNullException("polylineToValidate");
            }

            // Coincident vertices are removed first, so zero-length segments never reach the
            // length and angle checks. This call modifies the passed polyline.
            polylineToValidate.RemoveCoincidentVertexes();
            if (polylineToValidate.NumberOfVertices < 2)
            {
                return AssetChainSegmentsValidationStatus.OtherErrors;
            }

            //Check if this polyline is only 2 vertexes
            if (polylineToValidate.NumberOfVertices == 2)
            {
                //First check if it's a line
                if (polylineToValidate.GetSegmentType(0) == SegmentType.Line)
                {
                    if (!LineLengthValid(polylineToValidate.GetLineSegment2dAt(0)))
                    {
                        return AssetChainSegmentsValidationStatus.InvalidLine;
                    }
                    return AssetChainSegmentsValidationStatus.OK;
                }

                //Then check if it's an arc
                if (polylineToValidate.GetSegmentType(0) == SegmentType.Arc)
                {
                    // A single arc is valid only when the style allows arcs and its sweep is
                    // within the style's limits.
                    if (!ChainingStyleExtension.AllowArcSegments(ChainStyle) ||
                        !ArcAngleValid(polylineToValidate.GetArcSegment2dAt(0),
                        ChainingStyleExtension.GetArcMinimumAngle(ChainStyle).Value,
                        ChainingStyleExtension.GetArcMaximumAngle(ChainStyle).Value))
                    {
                        return AssetChainSegmentsValidationStatus.InvalidArc;
                    }
                    return AssetChainSegmentsValidationStatus.OK;
                }
            }

            var lastStartDeduction = 0.0; //Startdeduction of prev segment shoud be 0, for the first segment 
            // Each adjacent pair of segments is checked. A polyline with n vertices has n - 1
            // segments, so the loop runs n - 2 times.
            for (int seg = 0; seg < polylineToValidate.NumberOfVertices - 2; seg++)
            {
                var firstCurve = GetPolylineSegment(polylineToValidate, seg);
                var secondCurve = GetPolylineSegment(polylineToValidate, seg + 1);
                if (firstCurve == null || secondCurve == null)
                {
                    return AssetChainSegmentsValidationStatus.OtherErrors;
                }

                // The padding produced by the previous line-line turn is charged to the start of
                // the first curve of this pair.
                var result = TwoCurvesValidForAssetChaining(firstCurve, secondCurve, lastStartDeduction, 0);
                if (result != AssetChainSegmentsValidationStatus.OK)
                {
                    return result;
                }

                var line = firstCurve as LineSegment2d;
                var nextLine = secondCurve as LineSegment2d;
                if (line != null && nextLine != null)
                {
                    //Line segment will cause preview line to be deducted, so calculate padding deduction 
                    lastStartDeduction = GetTurnConnectionDeduction(line, nextLine);
                }
                else
                {
                    lastStartDeduction = 0.0;
                }
            }

            //Validate if this polyline can be closed or not.
            if (needValidateClose)
            {
                return CanAssetChainBeClosed(polylineToValidate);
            }

            return AssetChainSegmentsValidationStatus.OK;
        }
        #endregion

        #region Close Preview

        /// <summary>
        /// Check if polyline/assetchian can be closed.
        /// In method, we assume if polyline or asset chain are valid, 
        /// then we just need to check: last segment and the closing line form
        /// a vaild geometry piece, and the closing line and the first segment form a valid geometry piece too.
        /// If both the 2 requests are valid, that is valid asset chaining.
        /// Check comments of TwoCurvesValidForAssetChaining and IsPolylineValidToBeAssetChaining for more info
        /// </summary>
        /// <param name="assetChain">The asset chain of polyline to check if it can be closed</param>
        /// <returns>Asset chain can be closed validation status</returns>
        public AssetChainSegmentsValidationStatus CanAssetChainBeClosed(Polyline assetChain)
        {
            if (assetChain == null)
            {
                throw new ArgumentNullException("assetChain");
            }

            // Closing needs at least three vertices. Otherwise the closing line would only double
            // back over the single segment.
            if (assetChain.NumberOfVertices <= 2)
            {
                return AssetChainSegmentsValidationStatus.InvalidClose;
            }

            //Connect last vertex to first vertex to form close geoemtry for asset chain
            var firstSegment = GetPolylineSegment(assetChain, 0);
            var lastSegment = GetPolylineSegment(assetChain, assetChain.NumberOfVertices - 2);
            //Don't worry if bulgeLineSegLast find to be null
            var bulgeLineSegFirst = firstSegment as LineSegment2d;

            var bulgeLineSegSecond = GetPolylineSegment(assetChain, 1) as LineSegment2d;
            var bulgeLineSegLast = lastSegment as LineSegment2d;
            // With exactly three vertices, the segment before last is the first segment.
            var bulgeLineSegBeforeLast = GetPolylineSegment(assetChain, assetChain.NumberOfVertices - 3) as LineSegment2d;

            // The closing segment runs from the last vertex back to the first.
            var lineSegmentForClose = new LineSegment2d(assetChain.GetPoint2dAt(assetChain.NumberOfVertices - 1),
                assetChain.GetPoint2dAt(0));

            //Record deduction
            var lastClosedSegmentStartDeduction = 0.0;
            var firstSegmentStartDeduction = 0.0;
            var closeSegmentStartDeduction = 0.0;
            var firstLineSegStartDeduction = 0.0;
            //When closing, if the length of first/last segement and the length of segemnt to close
            //go through minLength limition, then last/closed segment can only be line segment.
            if (bulgeLineSegFirst != null)
            {
                firstSegmentStartDeduction = GetTurnConnectionDeduction(lineSegmentForClose, bulgeLineSegFirst);

                if (bulgeLineSegSecond != null)
                {
                    firstLineSegStartDeduction = GetTurnConnectionDeduction(bulgeLineSegFirst, bulgeLineSegSecond);
                }
            }

            if (bulgeLineSegLast != null)
            {
                closeSegmentStartDeduction = GetTurnConnectionDeduction(bulgeLineSegLast, lineSegmentForClose);

                if (bulgeLineSegBeforeLast != null)
                {
                    lastClosedSegmentStartDeduction = GetTurnConnectionDeduction(bulgeLineSegBeforeLast, bulgeLineSegLast);
                }
            }

            // Both joints of the closing line must be valid: last segment to closing line, and
            // closing line to first segment. Each check includes the paddings on both sides of
            // that joint.
            if (TwoCurvesValidForAssetChaining(lastSegment, lineSegmentForClose, lastClosedSegmentStartDeduction, firstSegmentStartDeduction) == AssetChainSegmentsValidationStatus.OK
                && TwoCurvesValidForAssetChaining(lineSegmentForClose, firstSegment, closeSegmentStartDeduction, firstLineSegStartDeduction) == AssetChainSegmentsValidationStatus.OK)
            {
                return AssetChainSegmentsValidationStatus.OK;
            }

            return AssetChainSegmentsValidationStatus.InvalidClose;
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// This method is used to check if 2 curves are valid for asset chaining.
        /// It will call methods whose names are LineSegmentsValidForAssetChaining, LineSegAndArcValidForAssetChaining,
        /// ArcAndLineSegValidForAssetChaining, and ArcsValidForAssetChaining
        /// </summary>
        /// <param name="firstCurve">First curve</param>
        /// <param name="secondCurve">second curve</param>
        /// <param name="startDeductionOfFirstCurve">Start deduction of first curve</param>
        /// <param name="endDeductionOfSecondCurve">End deduction of second curve</param>
        /// <returns></returns>
        private AssetChainSegmentsValidationStatus TwoCurvesValidForAssetChaining(Curve2d firstCurve, Curve2d secondCurve, double startDeductionOfFirstCurve = 0, double endDeductionOfSecondCurve = 0)
        {
            var line = firstCurve as LineSegment2d;
            var arc = firstCurve as CircularArc2d;
            var nextLine = secondCurve as LineSegment2d;
            var nextArc = secondCurve as CircularArc2d;

            if (line != null && nextLine != null)
            {
                if (!LineSegmentsValidForAssetChaining(line, nextLine, startDeductionOfFirstCurve, endDeductionOfSecondCurve))
                {
                    return AssetChainSegmentsValidationStatus.InvalidLine;
                }
            }
            else if (line != null && nextArc != null)
            {
                if (!LineSegAndArcValidForAssetChaining(line, nextArc, startDeductionOfFirstCurve))
                {
                    return AssetChainSegmentsValidationStatus.InvalidLineArc;
                }
            }
            else if (arc != null && nextLine != null)
            {
                if (!ArcAndLineSegValidForAssetChaining(arc, nextLine, endDeductionOfSecondCurve))
                {
                    return AssetChainSegmentsValidationStatus.InvalidLineArc;
                }
            }
            else if (arc != null && nextArc != null && !ArcsValidForAssetChaining(arc, nextArc))
            {
                return AssetChainSegmentsValidationStatus.InvalidArc;
            }

            return AssetChainSegmentsValidationStatus.OK;
        }
        /// <summary>
        /// Check if 2 line segments are valid to be connected.
        /// </summary>
        /// <param name="firstLineSeg">The previous line</param>
        /// <param name="secondLineSeg">The new line to be added</param>
        /// <param name="startDeductionOfFirstLine">The deduction of  previous line.</param>
        /// <param name="endDeductionOfSecondLine">The deduction of new line.</param>
        /// <returns>The value indicating if 2 line segments can be connected to each other</returns>
        private bool LineSegmentsValidForAssetChaining(LineSegment2d firstLineSeg, LineSegment2d secondLineSeg, double startDeductionOfFirstLine = 0, double endDeductionOfSecondLine = 0)
        {
            //Then check angle between 2 segments.
            bool isSegmentValid = LineSegmentsValid(firstLineSeg, secondLineSeg, startDeductionOfFirstLine, endDeductionOfSecondLine);

            //Check if endPoint of new segment lie on the line of prev segment, invalid if it does.
            var result = isSegmentValid && !firstLineSeg.IsOn(secondLineSeg.EndPoint);
            return result;
        }

        /// <summary>
        /// Check if a line and a arc are valid to be connected.
        /// </summary>
        /// <param name="firstLineSeg">Previous line</param>
        /// <param name="secondArcSeg">The new arc to be added.</param>
        /// <param name="startDeductionOfFirstLine">Deduction of preious line</param>
        /// <returns>The value indicating if prev line and new arc can be connected to each other or not.</returns>
        private bool LineSegAndArcValidForAssetChaining(LineSegment2d firstLineSeg, CircularArc2d secondArcSeg, double startDeductionOfFirstLine = 0)
        {
            //If this Chainstyle's allowarc = false, just return false;
            if (!ChainingStyleExtension.AllowArcSegments(ChainStyle))
            {
                return false;
            }

            //First check the length, if length is too short, just return false.
            if (LineLengthValid(firstLineSeg, startDeductionOfFirstLine))
            {
                //Then check if the the arc tangents with this line segment.
                return GeometryUtils.IsTangent(firstLineSeg, secondArcSeg, firstLineSeg.EndPoint) &&
                    ArcAngleValid(secondArcSeg, ChainingStyleExtension.GetArcMinimumAngle(ChainStyle).Value, ChainingStyleExtension.GetArcMaximumAngle(ChainStyle).Value);
            }
            return false;
        }

        /// <summary>
        /// Check if a arc and a line are valid to be connected.
        /// </summary>
        /// <param name="firstArcSeg">Previous arc</param>
        /// <param name="secondLineSeg">The new line to be added.</param>
        /// <param name="endDeductionOfSecondLine">Deduction of new line segment.</param>
        /// <returns>The value indicating if prev arc and new line can be connected to each other or not.</returns>
        private bool ArcAndLineSegValidForAssetChaining(CircularArc2d firstArcSeg, LineSegment2d secondLineSeg, double endDeductionOfSecondLine = 0)
        {
            //If this Chainstyle's allowarc = false, just return false;
            if (!ChainingStyleExtension.AllowArcSegments(ChainStyle))
            {
                return false;
            }

            //First check the length, if length is too short, just return false.
            if (LineLengthValid(secondLineSeg, 0, endDeductionOfSecondLine))
            {
                //Then check if the the arc tangents with this line segment.
                return GeometryUtils.IsTangent(secondLineSeg, firstArcSeg, secondLineSeg.StartPoint) &&
                    ArcAngleValid(firstArcSeg, ChainingStyleExtension.GetArcMinimumAngle(ChainStyle).Value, ChainingStyleExtension.GetArcMaximumAngle(ChainStyle).Value);
            }
            return false;
        }

        /// <summary>
        /// Check if 2 arc segments are valid to be connected.
        /// </summary>
        /// <param name="firstArcSeg">The previous arc</param>
        /// <param name="secondArcSeg">The new arc to be added</param>
        /// <returns>The value indicating if 2 arc segments can be connected to each other</returns>
        private bool ArcsValidForAssetChaining(CircularArc2d firstArcSeg, CircularArc2d secondArcSeg)
        {
            var minAngle = ChainingStyleExtension.GetArcMinimumAngle(ChainStyle).Value;
            var maxAngle = ChainingStyleExtension.GetArcMaximumAngle(ChainStyle).Value;

            //If this Chainstyle's allowarc = false, just return false;
            //If two arcs tangents with each other and arc angle are valid return true
            return ChainingStyleExtension.AllowArcSegments(ChainStyle)
                && GeometryUtils.IsTangent(firstArcSeg, secondArcSeg, firstArcSeg.EndPoint)
                && ArcAngleValid(firstArcSeg, minAngle, maxAngle)
                && ArcAngleValid(secondArcSeg, minAngle, maxAngle);
        }

        /// <summary>
        /// Utility method to get the polyline segment by the start index of this
        /// segment.
        /// </summary>
        /// <param name="polyline">The polyline</param>
        /// <param name="index">The start index of the the segment in the polyline.</param>
        /// <returns>The segment, use keyword "is" to check its real type. </returns>
        private Curve2d GetPolylineSegment(Polyline polyline, int index)
        {
            if (polyline == null)
            {
                throw new ArgumentNullException("polyline");
            }

            // Valid indices run from 0 to NumberOfVertices - 1.
            if (index < 0 || index > polyline.NumberOfVertices - 1)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            switch (polyline.GetSegmentType(index))
            {
                case SegmentType.Line:
                    return polyline.GetLineSegment2dAt(index);
                case SegmentType.Arc:
                    return polyline.GetArcSegment2dAt(index);
                default:
                    //Return null here, make sure caller deal with null
                    return null;
            }
        }

        /// <summary>
        /// Merge a new segment to a polyline
        /// </summary>
        /// <param name="lastBulge">The bulge of segement that is in the polyline, 0 means the last segement of polyline is a line</param>
        /// <param name="lastStartPoint">The start point of last segment of the polyline</param>
        /// <param name="startPoint"> The start point of the new segement</param>
        /// <param name="assetChain">The polyline to whch the new segment will be added</param>
        /// <param name="point">The end point of the new segement</param>
        private void MergeLastSegmentWithCurrentSegment(double lastBulge, Point3d? lastStartPoint, Point3d startPoint, Polyline assetChain, Point3d point)
        {
            if (assetChain == null)
            {
                throw new ArgumentNullException("assetChain");
            }

            var segmentCount = assetChain.NumberOfVertices;
            // A zero bulge with a known previous start means the last segment is a line. A new
            // point on that line's extension replaces the last vertex instead of adding a
            // collinear one.
            if (lastBulge == 0.0 && lastStartPoint.HasValue) //the segments is in collinear
            {
                var lastLine = new Line2d(lastStartPoint.Value.Convert2dInXYPlane(), startPoint.Convert2dInXYPlane());
                if (lastLine.IsOn(point.Convert2dInXYPlane()))
                {
                    //just modify point
                    assetChain.SetPointAt(segmentCount - 1, point.Convert2dInXYPlane());
                }
                else
                {
                    // New vertices copy the widths of the previous vertex, so the polyline keeps a
                    // uniform width. The chain must already have at least one vertex.
                    assetChain.AddVertexAt(segmentCount, point.Convert2dInXYPlane(), 0.0,
                        assetChain.GetStartWidthAt(segmentCount - 1), assetChain.GetEndWidthAt(segmentCount - 1));
                }
            }
            else //merge last segment with this segment
            {
                //Add a new vertex to asset chain
                assetChain.AddVertexAt(segmentCount, point.Convert2dInXYPlane(), 0.0,
                    assetChain.GetStartWidthAt(segmentCount - 1), assetChain.GetEndWidthAt(segmentCount - 1));
            }
        }

        /// <summary>
        /// This is used to get padding deduction when creating turn/arc between two line segments.
        /// If these 2 segments are parralle, padding value is always 0.
        /// If 2 segments are not parallel, it depends on this chain's style:
        /// If it's straight turn chaining, then padding is this chain's straight turn deduction
        /// If it's arc turn chaining, then the padding depends on angle between 2 line segments, all padding values are from dictionary
        /// By the way, all paddingvalues from dictionary are retrieved in CM, so need to get convert factor to make the actual value depends on drawing's insunits.
        /// </summary>
        /// <param name="firstLineSeg">The previous line segment</param>
        /// <param name="secondLineSeg">The new line segment</param>
        /// <returns>The padding deduction in Insunits</returns>
        private double GetTurnConnectionDeduction(LineSegment2d firstLineSeg, LineSegment2d secondLineSeg)
        {
            if (firstLineSeg == null)
            {
                throw new ArgumentNullException("firstLineSeg");
            }

            if (secondLineSeg == null)
            {
                throw new ArgumentNullException("secondLineSeg");
            }

            //if 2 segments are parallel, just return 0.0.
            var deduction = 0.0;
            // Parallel or collinear lines have no turn, so they need no padding.
            if (firstLineSeg.IsParallelTo(secondLineSeg))
            {
                return deduction;
            }

            if (ChainStyle.UseStraightTurn)
            {
                deduction = ChainingStyleExtension.GetStraightTurnDeduction(ChainStyle);
            }
            else
            {
                var angle = firstLineSeg.Direction.GetAngleTo(secondLineSeg.Direction);
                // For arc turns, the padding depends on the angle between the two directions.
                deduction = ChainingStyleExtension.GetArcTurnDeduction(ChainStyle, angle);
            }

            // Style values are in centimetres. They are scaled by the drawing's unit factor, so
            // the padding is in drawing units.
            return deduction * DatabaseUtilities.GetCMToInsunitsConversionFactor(m_nativeDatabase);
        }

        /// <summary>
        /// This method is used to get the range of the last vertex of preview line in the Polyline using to store asset chain segments. 
        /// Also include the minimum length of preview segment.
        /// </summary>
        /// <param name="lastSegment">The segement is already added to polyline/assset chain</param>
        /// <param name="upperRange">The upper range of the preview line</param>
        /// <param name="downRange">The lower range of the preview line</param>
        /// <returns>The value indicating if the range of preview line is valid.</returns>
        private bool GetRangeOfPreviewLineBasedOnLastSegment(LineSegment2d lastSegment, out LineSegment2d upperRange, out LineSegment2d downRange)
        {
            upperRange = null;
            downRange = null;

            // The space left on the last segment is its length minus the padding already consumed
            // and the minimum straight length. Zero or less means there is no room for a turn.
            var lastSegLength = lastSegment.Length - LastDeduction
                - GetPreviewLineSegmentMinimumLength(AssetChainingPreviewType.LineStraight);
            if (lastSegLength <= 0)
            {
                return false;
            }

            var cmlength = lastSegLength;
            cmlength = cmlength / DatabaseUtilities.GetCMToInsunitsConversionFactor(m_nativeDatabase);
            // The angle that limits the preview is 2·atan(radius / remaining length). For example,
            // a radius of 100 and a remaining length of 100 give 2·atan(1) = π/2. The remaining
            // length is converted back to centimetres so that both operands share the style's
            // units.
            double angle = Math.Abs(2 * Math.Atan(((double)GetTurnSegmentRadius().Value / cmlength)));
            //If the min turnsegment radius is 2*(the length of current segment deducts the preview length)
            //then just return false, because if this is straight turn, the end of preview line segment can not come out.
            if (angle > MaximumAngle)
            {
                return false;
            }

            if (angle < 0)
            {
                angle = 0;
            }

            var deductedPoint2d = lastSegment.EndPoint;

            //Rotate the reversed last line around its end point by the angle in both directions
            upperRange = new LineSegment2d(lastSegment.EndPoint, lastSegment.StartPoint);
            downRange = new LineSegment2d(lastSegment.EndPoint, lastSegment.StartPoint);

            upperRange.RotateBy(angle, deductedPoint2d);
            downRange.RotateBy(-angle, deductedPoint2d);
            return true;
        }

        /// <summary>
        /// Get the best fit preview line, it's provided a last line segment and current mouse point,
        /// we need to calculate which is best point for preview line segment, because we calculate new orther point by
        /// using perpendicular line from current mouse point, this point may change the direction of last line segment, so we need to get a
        /// valid end point and the closest possible mouse point. A valid range of preview line is quite important to make sure 
        /// turn segment after prview line can go through the increased length related to length of previous segment
        /// </summary>
        /// <param name="lastLineSeg">The last line segment</param>
        /// <param name="currentPoint">The current mouse point</param>
        /// <returns>The legal point without changing direction of current new line segment nor generate curved last segment</returns>
        private LineSegment2d GetBestFitValidPreviewLine(LineSegment2d lastLineSeg, Point2d currentPoint)
        {
            LineSegment2d lastUsed = null;
            // Straight turns do not depend on the turn radius, so the last segment itself is the
            // reference direction.
            if (ChainStyle.UseStraightTurn)
            {
                lastUsed = lastLineSeg;
            }
            else
            {
                LineSegment2d lastUpRange;
                LineSegment2d lastDownRange;
                if (GetRangeOfPreviewLineBasedOnLastSegment(lastLineSeg, out lastUpRange, out lastDownRange))
                {
                    var upDistance = lastUpRange.GetDistanceTo(currentPoint);
                    var downDistance = lastDownRange.GetDistanceTo(currentPoint);
                    //since line should create like a U-turn in style of angle turn, we use any
                    //of upmost or bottommost range.
                    lastUsed = upDistance < downDistance ? lastUpRange : lastDownRange;
                    //If it's turning a U-Turn(because last line is short), change the last line's status.
                    var nextPointDistance = lastLineSeg.GetLine().GetClosestPointTo(currentPoint).Point;
                    var pointdirection = (nextPointDistance - lastLineSeg.EndPoint).GetNormal();
                    // When the cursor projects ahead of the last segment's end, the last segment
                    // itself may be the closer fit. In that case it replaces the boundary only if
                    // it is nearer than both boundaries.
                    if (pointdirection == lastLineSeg.Direction.GetNormal())
                    {
                        var minDistance = Math.Min(upDistance, downDistance);
                        //if last line with new endpoint still closer, use it, or use upmost or bottommost one.
                        if (lastLineSeg.GetDistanceTo(currentPoint) < minDistance)
                        {
                            lastUsed = lastLineSeg;
                        }
                    }
                }
                else
                {
                    //That would be weird, we cnnot get this last segemnt, we'd still use old one.
                    lastUsed = lastLineSeg;
                }
            }

            return lastUsed;
        }

        /// <summary>
        /// Utility method to get preview minimum length, for turn/straight, get the turn deduction
        /// for line stright style, return minimumlength of pretty line
        /// Why we use improvised calculation, because it make sure geometry typing by end-user will inherit dictionary setting, 
        /// those value are retrived as CM, so need to change to current drawing's insunits.
        /// </summary>
        /// <param name="previewType">Preview type, default is AssetChainingPreviewType.LineStraight</param>
        /// <returns>The specified length based on given preview type</returns>
        private double GetPreviewLineSegmentMinimumLength(AssetChainingPreviewType previewType = AssetChainingPreviewType.LineStraight)
        {
            var length = 0.0;
            switch (previewType)
            {
                case AssetChainingPreviewType.LineStraight:
                    length = ChainingStyleExtension.GetLineMinimumLength(ChainStyle);
                    break;
                case AssetChainingPreviewType.Turn:
                    //Set default length turn's deduction
                    length = ChainingStyleExtension.GetStraightTurnDeduction(ChainStyle);
                    break;
            }

            // Style lengths are in centimetres and are converted to drawing units here.
            return length * DatabaseUtilities.GetCMToInsunitsConversionFactor(m_nativeDatabase);
        }

        /// <summary>
        /// Get minimum and maximum radius of arc, it's now got from the arc turn template, since no element in dictionary to change directly.
        /// </summary>
        /// <param name="minRadius">Output value, the min radius</param>
        /// <param name="maxRadius">Output value, the max radius</param>
        private void GetArcRadiusRange(out double minRadius, out double maxRadius)
        {
            minRadius = 0.0;
            maxRadius = 0.0;

            var turnTemplates = ChainStyle.GetTurnSegmentTemplate<ArcTurnSegment>();
            if (turnTemplates != null && !turnTemplates.IsEmpty())
            {
                // The limits come from the first arc turn template. Without one, both radii stay
                // 0.
                minRadius = turnTemplates[0].RadiusParameter.InternalMinValue * DatabaseUtilities.GetCMToInsunitsConversionFactor(m_nativeDatabase);
                maxRadius = turnTemplates[0].RadiusParameter.InternalMaxValue * DatabaseUtilities.GetCMToInsunitsConversionFactor(m_nativeDatabase);
            }
        }

        /// <summary>
        /// Check if an arc's angle is valid, make sure its angle is between minimum and maximum angle.
        /// </summary>
        /// <param name="arcToValidate">Check if this arc is valid</param>
        /// <param name="minAngle">Minimum Angle</param>
        /// <param name="maxAngle">Maximum Angle</param>
        /// <returns>The value indicating if the arc's angle is valid</returns>
        private bool ArcAngleValid(CircularArc2d arcToValidate, double minAngle, double maxAngle)
        {
            if (arcToValidate == null)
            {
                throw new ArgumentNullException("arcToValidate");
            }

            // Both limits must lie in [0, π] with min ≤ max. Any other pair throws instead of
            // returning false.
            if (minAngle < 0.0 || minAngle > Math.PI || minAngle > maxAngle)
            {
                throw new ArgumentOutOfRangeException("minAngle");
            }

            if (maxAngle < 0.0 || maxAngle > Math.PI || minAngle > maxAngle)
            {
                throw new ArgumentOutOfRangeException("maxAngle");
            }

            return !GeometryUtils.ArcAngleLessThanAngle(arcToValidate, minAngle)
                   && !GeometryUtils.ArcAngleLargerThanAngle(arcToValidate, maxAngle);
        }

        /// <summary>
        /// Get the turn segment radius by chainingstyle
        /// </summary>
        /// <param name="convertToInsunits">Indicates if the radius is converted to the drawing's insunits</param>
        /// <returns>The turn segment radius, while chainingstyle is not AllowArcSegments, return null</returns>
        private double? GetTurnSegmentRadius(bool convertToInsunits = false)
        {
            var radius = ChainingStyleExtension.GetTurnSegmentRadius(ChainStyle);

            // The default returns the style value without converting it to drawing units.
            return convertToInsunits ? radius * DatabaseUtilities.GetCMToInsunitsConversionFactor(m_nativeDatabase) : radius;
        }

        /// <summary>
        /// Calculate parameters of straight/turn.
        /// </summary>
        /// <param name="startPoint">Start point of current segment, A2 in the map.</param>
        /// <param name="endPoint">End point of current segment, B2 in the map.</param>
        /// <param name="lastStartPoint">Start point of last segment, A1 in the map.</param>
        /// <param name="lastBulge">Bulge of last segment.</param>
        /// <param name="minLength">The minimum straight turn deduction.</param>
        /// <param name="secondPoint">Secodn point of straight turn, B1 in the map.</param>
        /// <param name="newEndPoint">The new end point of straight turn, it may not the same as endPoint passed into tis method,
        /// as easy to understand, it will be calculated more accurate than input of end point.</param>
        /// <returns>The value indicates if we successful get 2 valid base intersection points(B1 and B2)</returns>
        private bool CalculateStraightTurnParameters(Point3d startPoint, Point3d endPoint, Point3d? lastStartPoint, double lastBulge, double minLength, out Point3d secondPoint, out Point3d newEndPoint)
        {
            secondPoint = Point3d.Origin;
            newEndPoint = Point3d.Origin;

            var startPoint2d = startPoint.Convert2dInXYPlane();
            var endPoint2d = endPoint.Convert2dInXYPlane();
            Vector2d traingleSide;
            if (lastStartPoint.HasValue)
            {
                var lastStartPoint2d = lastStartPoint.Value.Convert2dInXYPlane();
                if (lastBulge != 0)
                {
                    var arc = new CircularArc2d(lastStartPoint2d, startPoint2d, lastBulge, m_bulgeFlag);
                    // The incoming direction after an arc is the negated tangent at its end point.
                    traingleSide = -arc.GetTangent(startPoint2d).Direction;
                }
                else
                {
                    traingleSide = (new LineSegment2d(lastStartPoint2d, startPoint2d)).Direction;
                }
            }
            else if (endPoint2d.Y > startPoint2d.Y)
            {
                traingleSide = Vector2d.YAxis;
            }
            else
            {
                traingleSide = -Vector2d.YAxis;
            }

            //Calculate all the parameters
            var line = new Line2d(startPoint2d, traingleSide);
            // B1 starts as the foot of the perpendicular from the cursor onto the incoming
            // direction through A2.
            var pts = line.GetPerpendicularLine(endPoint2d).IntersectWith(line);
            var tempLine = new LineSegment2d(startPoint2d, pts[0]);
            Point2d point = pts[0];
            // If the foot lies behind A2, the point and the cursor are both pushed forward by that
            // distance plus the minimum length. This keeps the offset turn moving forward.
            if (tempLine.Direction != traingleSide)
            {
                var dis = point.GetDistanceTo(startPoint2d);
                point = point + (traingleSide.GetNormal() * (dis + minLength));
                endPoint2d = endPoint2d + (traingleSide.GetNormal() * (dis + minLength));
            }

            var distance = new LineSegment2d(startPoint2d, point);
            //Get real preview line length between start point and second point.
            Point2d tempFirstPoint = GeometryUtils.GetPointToMakeLineLongerThanMinimum(distance, minLength);
            secondPoint = new Point3d(tempFirstPoint.X, tempFirstPoint.Y, 0.0);
            newEndPoint = new Point3d(endPoint2d.X, endPoint2d.Y, 0.0);

            // B2 must lie on the perpendicular at B1, so the offset leg is always at right angles
            // to the first leg.
            var perpLine = distance.GetPerpendicularLine(secondPoint.Convert2dInXYPlane());

            LineSegment2d finalLineSegment;

            if (perpLine.IsOn(endPoint2d))
            {
                finalLineSegment = new LineSegment2d(secondPoint.Convert2dInXYPlane(), endPoint2d);
            }
            else
            {
                var pt = perpLine.GetClosestPointTo(endPoint2d).Point;
                finalLineSegment = new LineSegment2d(secondPoint.Convert2dInXYPlane(), pt);
                newEndPoint = new Point3d(pt.X, pt.Y, 0.0);
            }

            // The offset leg is also lengthened to at least the minimum length.
            Point2d tempLastPoint = GeometryUtils.GetPointToMakeLineLongerThanMinimum(finalLineSegment, minLength);
            newEndPoint = new Point3d(tempLastPoint.X, tempLastPoint.Y, 0.0);
            // Coincident B1 and B2 mean no offset leg, so the preview is reported as failed.
            return secondPoint != newEndPoint;
        }

        //Checks that the line is not shorter than the minimum length plus the given deductions.
        private bool LineLengthValid(LineSegment2d lineSeg, double startDeduction = 0, double endDeduction = 0)
        {
            var minLength = GetPreviewLineSegmentMinimumLength(AssetChainingPreviewType.LineStraight);
            minLength = minLength + startDeduction + endDeduction;
            // The line passes when it is at least as long as the minimum straight length plus both
            // paddings. Equal length counts as valid.
            return lineSeg.Length >= minLength;
        }
        #endregion
    }
}
