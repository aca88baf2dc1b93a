/*
 * Draws a transient connection between two resources as a coloured line with filled arrowheads.
 * The start is the base point of the leading operation's primary resource. The end is the base
 * point of the primary resource reached through that operation's NextOperation connection. When
 * that connection uses an explicit path, the inner bends of its polyline are inserted between
 * them. SubWorldDraw hands drawing over to SubViewportDraw, which rebuilds the point list on every
 * call and draws one line and one arrow per segment, plus a reverse arrow when Bidirectional is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    internal sealed class ConnectionLineTransient : IntensityTransient
    {
        /// <summary>
        /// The operation whose connection is drawn; both end resources are looked up from it each
        /// time the path is built, so they are never cached here.
        /// </summary>
        public readonly ObjectId<Operation> LeadingOperation;
        /// <summary>
        /// Connections collected through AddConnection; they are exposed through Connections but
        /// are not read by the drawing code in this class.
        /// </summary>
        private readonly ICollection<OperationConnection> m_operationConnections = new List<OperationConnection>();

        public ConnectionLineTransient(ObjectId<Operation> leadingOperation, double intensity) : base(intensity)
        {
            LeadingOperation = leadingOperation;
            // Connections start one-way, so only the forward arrow is drawn until a caller sets
            // Bidirectional.
            Bidirectional = false;
        }

        public void AddConnection(OperationConnection operationConnection) => m_operationConnections.Add(operationConnection);
        public IEnumerable<OperationConnection> Connections => m_operationConnections;
        public bool Bidirectional { get; set; }

        private ObjectId<Resource> Source => LeadingOperation.Use(op => op.PrimaryResource);

        /// <summary>
        /// The second NextOperation is read from the OperationConnection that the first one
        /// returns, so the destination is the primary resource of the operation that connection
        /// leads to.
        /// </summary>
        private ObjectId<Resource> Destination => LeadingOperation.Use(op => op.NextOperation.NextOperation.Use(nextOp => nextOp.PrimaryResource));

        /// <summary>
        /// Null when no base point is available, which makes PathPoints return null so that nothing
        /// is drawn.
        /// </summary>
        private Point3d? StartPoint => Source.Use(r => r.BasePointId).GetNullableBasePoint();

        private Point3d? EndPoint => Destination.Use(r => r.BasePointId).GetNullableBasePoint();

        private Point3dCollection PathPoints
        {
            get
            {
                var startPoint = StartPoint;
                var endPoint = EndPoint;
                // Both ends are required; a half-known connection yields no path at all rather
                // than a partial one.
                if (!startPoint.HasValue || !endPoint.HasValue)
                    return null;

                var pathPoints = new Point3dCollection {startPoint.Value};
                OperationConnection conn = LeadingOperation.Use(op => op.NextOperation);

                // Only connections in explicit-path mode use a stored polyline; any other mode
                // gives a straight two-point path.
                if(conn != null && conn.PathMode == ConnectionMode.ExplictIDCollection)
                {
                    ObjectId pathId = conn.ExplicitPath;
                    if (!pathId.IsNull && !pathId.IsErased)
                    {
                        using (var tr = pathId.Database.TransactionManager.StartTransaction())
                        {
                            // Only the interior vertices are copied, because the polyline's first
                            // and last vertices are replaced by the resource base points; with
                            // five vertices, indices 1 to 3 are added. A polyline with fewer than
                            // three vertices has no interior vertices and adds nothing.
                            if(tr.GetObject(pathId, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.Polyline p && p.NumberOfVertices >= 3)
                            {
                                for (int i = 1; i < p.NumberOfVertices - 1; i++)
                                {
                                    pathPoints.Add(p.GetPoint3dAt(i));
                                }
                            }

                            // The transaction only reads, but it is committed so that it ends
                            // normally when disposed.
                            tr.Commit();
                        }                        
                    }
                }

                pathPoints.Add(endPoint.Value);
                return pathPoints;
            }
        }

        protected override int SubSetAttributes(DrawableTraits traits)
        {
            // Returns no extra attribute flags for this drawable.
            return 0;
        }

        protected override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.PushPositionTransform(PositionBehavior.World, Point2d.Origin);
            // Returning false tells AutoCAD that drawing is not finished, so SubViewportDraw is
            // called for each viewport.
            return false;
        }

        protected override void SubViewportDraw(ViewportDraw vd)
        {
            Point3dCollection pathPoints = PathPoints;

            // A path with fewer than two points has no segment to draw.
            if (pathPoints == null || pathPoints.Count < 2)
                return;

            // Each pair of neighbouring points is one segment, so three points give two lines and
            // at least two arrows.
            for (int i = 0; i < pathPoints.Count - 1; i++)
            {
                Point3d locStart = pathPoints[i];
                Point3d locEnd = pathPoints[i + 1];

                CreateConnectionPolyline(vd, locStart, locEnd);
                DrawArrow(vd, locStart, locEnd);
                if (Bidirectional)
                {
                    DrawArrow(vd, locEnd, locStart);
                }
            }
        }

        private void CreateConnectionPolyline(ViewportDraw vd, Point3d startPoint, Point3d endPoint)
        {
            Point3dCollection points = new Point3dCollection() { startPoint, endPoint };

            // Save current color and width before settings have been changed
            EntityColor savedColor = vd.SubEntityTraits.TrueColor;
            // The traits are shared with everything drawn later in this viewport, so they are
            // restored after the line is drawn.
            LineWeight savedWidth = vd.SubEntityTraits.LineWeight;

            // Set connection color and line width
            vd.SubEntityTraits.TrueColor = Color;
            vd.SubEntityTraits.LineWeight = LineWeight.LineWeight030;

            // UnitNormal gives the line a +Z normal, the same plane the arrow heads are built in.
            vd.Geometry.Polyline(points, UnitNormal, IntPtr.Zero);

            // Restore saved color and width
            vd.SubEntityTraits.TrueColor = savedColor;
            vd.SubEntityTraits.LineWeight = savedWidth;
        }

        private void DrawArrow(ViewportDraw vd, Point3d startPoint, Point3d endPoint)
        {
            LineSegment3d arrow = new LineSegment3d(startPoint, endPoint);
            DrawArrowForLineSegment(vd, arrow);
        }

        private void DrawArrowForLineSegment(ViewportDraw vd, LineSegment3d lineSegment)
        {
            // calculate the length of the swept path
            double wcsLength = lineSegment.Length;

            // use the mid-point of the line as the target point for the arrow.
            Point3d lineMidpoint = new Point3d(
                lineSegment.StartPoint.X + (lineSegment.EndPoint.X - lineSegment.StartPoint.X) / 2d,
                lineSegment.StartPoint.Y + (lineSegment.EndPoint.Y - lineSegment.StartPoint.Y) / 2d,
                lineSegment.StartPoint.Z + (lineSegment.EndPoint.Z - lineSegment.StartPoint.Z) / 2d);

            // The arrow length is given in viewport units so that it keeps the same on-screen size
            // at any zoom. It is converted to a world length at the segment's midpoint.
            double viewportArrowLength = 40d;
            double wcsArrowLength = vd.GetWcsLength(lineMidpoint, viewportArrowLength);
            
            // Only draw the arrow if it is short compared to the segment it belongs to
            if (wcsArrowLength.Larger(wcsLength / 4))
                return;

            var arrow = lineSegment.Direction;
            
            DrawArrow(vd, lineMidpoint, arrow, wcsArrowLength);
        }

        private void DrawArrow(ViewportDraw vd, Point3d position, Vector3d direction, double length)
        {
            // A zero-length direction cannot be normalized, so no arrow is drawn for it.
            if (direction.IsZeroLength())
                return;

            // Save our color variables
            EntityColor savedColor = vd.SubEntityTraits.TrueColor;
            FillType savedFillType = vd.SubEntityTraits.FillType;

            // Set color variables for drawing arrow
            vd.SubEntityTraits.TrueColor = Color;
            // Filling is forced so that the triangle is solid; the previous fill type is restored
            // afterwards.
            vd.SubEntityTraits.FillType = FillType.FillAlways;

            // find the unit direction vector to use for creating points of the arrow head
            Vector3d normal = direction.GetNormal();
            // Crossing +Z with the direction gives the sideways axis in the drawing plane, for
            // example +Y for a direction of +X.
            Vector3d arrowRight = UnitNormal.CrossProduct(normal);

            // The tip lies on position and the base lies one length back, with a half-width of
            // length/6. For length 12 along +X from the origin, the corners are (-12,2,0),
            // (-12,-2,0) and (0,0,0).
            arrowRight = (length / 6d) * arrowRight;
            normal = length * normal;

            Point3d start = position.Subtract(normal);
            Point3d startRight = start.Add(arrowRight);
            Point3d startLeft = start.Subtract(arrowRight);

            using (Point3dCollection triplet = new Point3dCollection())
            {
                triplet.Add(startRight);
                triplet.Add(startLeft);
                triplet.Add(position);
                vd.Geometry.Polygon(triplet);
            }

            // restore color variables
            vd.SubEntityTraits.TrueColor = savedColor;
            vd.SubEntityTraits.FillType = savedFillType;
        }
    }
}
