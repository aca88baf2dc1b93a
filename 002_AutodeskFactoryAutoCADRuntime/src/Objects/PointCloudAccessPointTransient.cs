/*
 * Draws each point cloud scan access point as an AutoCAD transient, with an indicator and a name
 * label, and turns mouse input over those marks into hover, leave and click events on the manager.
 * A static geometry object, built once by the first instance, produces 2D meshes in indicator
 * units. A per-point renderer scales those meshes around the scan origin in eye coordinates and
 * transforms them to world. Each point is drawn under selection marker SelectionMarkerBase plus
 * its index in AccessPoints, and OnDeviceInput subtracts the base to find it again. Hover state is
 * kept on TransientManager and in m_bMouseOver, and every hover change calls Redraw.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Models.RealDWG.Core;
using Autodesk.Factory.Utils.PointCloud;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    public class PointCloudAccessPointTransient : Transient
    {
        /// <summary>
        /// Converts the flat coordinate arrays built by the base class into Point2d arrays, which
        /// are the only mesh type DrawMesh accepts. The constructor changes the static parameters
        /// before BuildGeometry runs, so the meshes are built with these values.
        /// </summary>
        internal class PointCloudAccessPointGraphicsGeometryAcad : PointCloudAccessPointGraphicsGeometry
        {
            public PointCloudAccessPointGraphicsGeometryAcad()
            {
                PointCloudAccessPointGraphicsGeometryParameters.labelBackgrondTransparency = PointCloudAccessPointGraphicsGeometryParameters.backgrondTransparency;
                PointCloudAccessPointGraphicsGeometryParameters.UpdateIndicator(21.0, 10.5);
            }

            protected override object BuildCircleMesh(double dxCenter, double dyCenter, double dRadius, int iSegments)
            {
                double[] ret = base.BuildCircleMesh(dxCenter, dyCenter, dRadius, iSegments) as double[];
                return ConvertMesh(ret);
            }

            protected override object BuildRingMesh(double dxCenter, double dyCenter, double dOuterRadius, double dInnerRadius, int iSegments)
            {
                double[] ret = base.BuildRingMesh(dxCenter, dyCenter, dOuterRadius, dInnerRadius, iSegments) as double[];
                return ConvertMesh(ret);
            }

            /// <summary>
            /// Returns null, so there is no label background mesh; DrawMesh returns at once if it
            /// is given null.
            /// </summary>
            protected override object BuildLabelGroundMesh(double dLeft, double dBottom, double dRight, double dTop)
            {
                return null;
            }

            /// <summary>
            /// Reads the array as x,y pairs: {1,2,3,4} becomes (1,2),(3,4). With an odd count the
            /// last value is dropped, because 7/2 gives 3 points. A null array gives null.
            /// </summary>
            private Point2d[] ConvertMesh(double[] mesh)
            {
                if (mesh == null)
                    return null;

                List<Point2d> retMesh = new List<Point2d>();
                int pointCount = mesh.Count() / 2;
                for (int i = 0; i < pointCount; ++i)
                {
                    retMesh.Add(new Point2d(mesh[i * 2], mesh[i * 2 + 1]));
                }
                return retMesh.ToArray();
            }
        }


        /// <summary>
        /// Draws one access point in one viewport draw call; SubViewportDraw creates a new instance
        /// for each point and disposes it afterwards.
        /// </summary>
        internal class PointCloudAccessPointGraphicsGeometryRender : IPointCloudAccessPointGraphicsGeometryRender
        {
            internal ViewportDraw vd { get; private set; }
            internal PointCloudAccessPoint AccessPoint { get; private set; }
            internal PointCloudAccessPointGraphicsGeometryRender(ViewportDraw Vd, PointCloudAccessPoint accessPoint)
            {
                vd = Vd;
                AccessPoint = accessPoint;

                // The eye transforms let the meshes be laid out flat in view space and then placed
                // back in world space, so they face the viewer.
                matEye2World = vd.Viewport.EyeToWorldTransform;
                matWorld2Eye = vd.Viewport.WorldToEyeTransform;

                Point3d accessPointOrigin = (Point3d)accessPoint.ScanOrigin;
                // Despite its name this is a 3D point: the origin in eye coordinates, whose Z is
                // kept so every vertex stays in the origin's view plane.
                basePoint2d = accessPointOrigin.TransformBy(matWorld2Eye);

                // dScale turns mesh units into world units. If GetWcsLength returns 4.2 for a
                // height of 21, then dScale is 0.2 and a 10-unit radius spans 2 world units.
                double dIndicatorHeightWCS = vd.GetWcsLength(accessPointOrigin, PointCloudAccessPointGraphicsGeometryParameters.IndicatorHeight);
                dScale = dIndicatorHeightWCS / PointCloudAccessPointGraphicsGeometryParameters.IndicatorHeight;
            }

            public object ConvertColor(System.Drawing.Color color)
            {
                return new EntityColor(color.R, color.G, color.B);
            }

            /// <summary>
            /// Reads the mesh as a triangle list, three points per filled polygon; points beyond
            /// the last full triple are skipped. A dAlpha of 1 gives a Transparency alpha of 255.
            /// </summary>
            public void DrawMesh(object renderMesh, object color, double dAlpha = 1)
            {
                if (renderMesh == null || !(renderMesh is Point2d[]))
                    return;

                Point2d[] mesh = renderMesh as Point2d[];
                // The traits are saved here and restored at the end, so the colour, fill and
                // transparency set below do not carry over to the next drawing.
                PushDrawContext();
                vd.SubEntityTraits.TrueColor = (EntityColor)(color);
                vd.SubEntityTraits.FillType = FillType.FillAlways;
                vd.SubEntityTraits.Transparency = new Transparency((byte)(dAlpha * 255.0));
                int elementCount = mesh.Count() / 3;
                for (int i = 0; i < elementCount; ++i)
                {
                    int idx = i * 3;
                    Point3dCollection points = new Point3dCollection();
                    // Worked example: with vertex (2,-1), dScale 0.2 and base (10,5,z), the
                    // eye-space point is (10.4,4.8,z). It is then mapped to world.
                    points.Add(new Point3d(mesh[idx].X * dScale + basePoint2d.X, mesh[idx].Y * dScale + basePoint2d.Y, basePoint2d.Z).TransformBy(matEye2World));
                    points.Add(new Point3d(mesh[idx + 1].X * dScale + basePoint2d.X, mesh[idx + 1].Y * dScale + basePoint2d.Y, basePoint2d.Z).TransformBy(matEye2World));
                    points.Add(new Point3d(mesh[idx + 2].X * dScale + basePoint2d.X, mesh[idx + 2].Y * dScale + basePoint2d.Y, basePoint2d.Z).TransformBy(matEye2World));
                    vd.Geometry.Polygon(points);
                }
                PopDrawContext();
            }

            /// <summary>
            /// Places the text at (dxCenter+1, dyCenter+3) in mesh units from the origin. Its
            /// direction and negated Z normal are built in eye space, so after the transform the
            /// text lies in the view plane.
            /// </summary>
            public void DrawText(string label, object color, double dxCenter = 0, double dyCenter = 0)
            {
                if (String.IsNullOrEmpty(label))
                    return;
                PushDrawContext();
                // The text height is the label font size passed through GetWcsLength at the scan
                // origin, so it scales the same way as the indicator meshes.
                TextStyle rankTextStyle = GetAdjustedRankTextStyle(vd, (Point3d)AccessPoint.ScanOrigin);
                Point3d textPos = new Point3d((dxCenter + 1) * dScale + basePoint2d.X, (dyCenter + 3) * dScale + basePoint2d.Y, basePoint2d.Z);
                Vector3d textNormal = Vector3d.ZAxis.Negate();
                Vector3d textDir = Vector3d.XAxis;
                vd.SubEntityTraits.TrueColor = (EntityColor)(color);
                vd.SubEntityTraits.FillType = FillType.FillAlways;
                vd.Geometry.Text(textPos.TransformBy(matEye2World),
                    textNormal.TransformBy(matEye2World),
                    textDir.TransformBy(matEye2World),
                    label, false, rankTextStyle);
                PopDrawContext();
            }

            public System.Drawing.Size CalculateTextExtent(string label)
            {
                System.Drawing.Size retSize = PointCloudAccessPointGraphicsGeometryParameters.CalculateTextExtent(label);
                // Takes 2 off the width reported by the shared parameters before the geometry code
                // uses it.
                retSize.Width -= 2;
                return retSize;
            }

            /// <summary>
            /// Only drops the references. The using block in SubViewportDraw calls this after each
            /// point, so an instance must not be used after disposal.
            /// </summary>
            public void Dispose()
            {
                vd = null;
                AccessPoint = null;
            }

            /// <summary>
            /// There is only one saved slot, so Push and Pop calls must not be nested.
            /// </summary>
            private void PushDrawContext( )
            {
                oldColor = vd.SubEntityTraits.TrueColor;
                oldFillType = vd.SubEntityTraits.FillType;
                oldTransparency = vd.SubEntityTraits.Transparency;
            }

            private void PopDrawContext()
            {
                vd.SubEntityTraits.TrueColor = oldColor;
                vd.SubEntityTraits.FillType = oldFillType;
                vd.SubEntityTraits.Transparency = oldTransparency;
            }


            private static TextStyle RankTextStyle
            {
                get { return sRankTextStyle.Value; }
            }

            /// <summary>
            /// Built once through sRankTextStyle. Only its Font is reused: a descriptor with the
            /// label font name and the default style's character set and pitch.
            /// </summary>
            private static TextStyle CreateRankTextStyle()
            {
                var style = new TextStyle(null, null, PointCloudAccessPointGraphicsGeometryParameters.LabelFont.Size, 1.0, 0.0, 1.0, false, false, false, false, false, false);
                style.Font = new FontDescriptor(PointCloudAccessPointGraphicsGeometryParameters.LabelFont.Name, false, false, style.Font.CharacterSet, style.Font.PitchAndFamily);
                return style;
            }

            /// <summary>
            /// Builds a new style on each call because the height depends on the viewport and base
            /// point, while the font comes from the cached style.
            /// </summary>
            private static TextStyle GetAdjustedRankTextStyle(ViewportDraw vd, Point3d basePoint)
            {
                TextStyle style = new TextStyle(null, null, vd.GetWcsLength(basePoint, PointCloudAccessPointGraphicsGeometryParameters.LabelFont.Size), 1.0, 0.0, 1.0, false, false, false, false, false, false);
                style.Font = RankTextStyle.Font;
                return style;
            }

            private Matrix3d matEye2World;
            private Matrix3d matWorld2Eye;
            private Point3d basePoint2d;
            private double dScale;
            private Autodesk.AutoCAD.Colors.EntityColor oldColor;
            private Autodesk.AutoCAD.GraphicsInterface.FillType oldFillType;
            private Autodesk.AutoCAD.Colors.Transparency oldTransparency;
            private static System.Lazy<TextStyle> sRankTextStyle = new System.Lazy<TextStyle>(CreateRankTextStyle);
        }

        /// <summary>
        /// Hides the base property; the transient manager type gives access to the document
        /// preferences, the hover state and the event raisers used below.
        /// </summary>
        public new PointCloudAccessPointTransientManager TransientManager { get; private set; }
        public PointCloudAccessPoints AccessPoints { get; private set; }
        public PointCloudAccessPointTransient(PointCloudAccessPointTransientManager manager, PointCloudAccessPoints accessPoints)
        {
            TransientManager = manager;
            AccessPoints = accessPoints;
            // s_geometry is shared by all instances and is built only when it is still null, so
            // BuildGeometry runs once unless it is cleared.
            if (s_geometry == null)
            {
                s_geometry = new PointCloudAccessPointGraphicsGeometryAcad();
                s_geometry.BuildGeometry();
            }
        }

        private static PointCloudAccessPointGraphicsGeometryAcad s_geometry;

        /// <summary>
        /// Returns 0 and sets no drawable traits; colour and fill are set per sub-entity while
        /// drawing.
        /// </summary>
        protected override int SubSetAttributes(DrawableTraits traits)
        {
            return 0;
        }

        /// <summary>
        /// Nothing is drawn for a null or empty collection. A missing preference object turns both
        /// the indicator and the label off, but the loop still runs its file checks.
        /// </summary>
        protected override void SubViewportDraw(ViewportDraw vd)
        {
            if (AccessPoints == null || AccessPoints.Count == 0)
                return;
            PointCloudPreferences prefs = TransientManager.FactoryDocument.PointCloudPreferences;

            bool bShowIndicator = prefs != null && prefs.ShowRealViewAccessPointIndicator;
            bool bShowLabel = prefs != null && prefs.ShowRealViewLabel;

            int idx = PointCloudAccessPointsUtils.SelectionMarkerBase;
            foreach (PointCloudAccessPoint accessPoint in AccessPoints)
            {
                // The marker advances before the file check, so skipped points still use up a
                // number. Marker minus SelectionMarkerBase then always equals the index in
                // AccessPoints.
                int iCurrSelectionMarker = idx++;
                if (!PointCloudAccessPointsUtils.IsRCCFileExist(accessPoint.ScanPath))
                    continue;

                vd.SubEntityTraits.SetSelectionMarker(new IntPtr(iCurrSelectionMarker));
                using (PointCloudAccessPointGraphicsGeometryRender GeoRender = new PointCloudAccessPointGraphicsGeometryRender(vd, accessPoint))
                {
                    // The hovered flag switches the shared geometry to its hover look for the
                    // point the manager currently holds.
                    bool bHover = accessPoint == TransientManager.HoveredAccessPoint;
                    if (bShowIndicator)
                        s_geometry.Render(GeoRender, bHover);
                    if (bShowLabel)
                        s_geometry.RenderLabel(GeoRender, accessPoint.ScanName, bHover);
                }
            }
        }
        /// <summary>
        /// Returning false makes AutoCAD call SubViewportDraw for each viewport, which the
        /// view-dependent scaling needs.
        /// </summary>
        protected override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.PushPositionTransform(PositionBehavior.World, Point2d.Origin);
            return false;
        }
        /// <summary>
        /// Asks the manager to update this transient, so hover changes show up on screen.
        /// </summary>
        public void Redraw()
        {
            TransientManager.UpdateTransient(this);
        }

        /// <summary>
        /// Both hover fields are cleared together because the event code reads the entity and file
        /// path from HoveredAccessPoints.
        /// </summary>
        private void ClearHoverAccessPoint()
        {
            TransientManager.HoveredAccessPoint = null;
            TransientManager.HoveredAccessPoints = null;
            Redraw();
        }




        /// <summary>
        /// Runs only outside selection commands and only when the cursor is over no marker (marker
        /// 0). It hovers the existing point nearest in 3D to the computed cursor point. There is no
        /// distance limit, because any distance under 1e10 wins.
        /// </summary>
        protected override void OnPointInput(PointInputEventArgs e)
        {
            base.OnPointInput(e);
            if (TransientManager.FactoryDocument.Selection != null && TransientManager.FactoryDocument.Selection.IsInCommand)
                return;
            if (e.GraphicsSystemMarker.ToInt32() != 0)
                return;

            double dMinDist = 1e10;
            int retIdx = -1;
            int idx = -1;
            foreach (var accessPoint in AccessPoints)
            {
                // idx counts every point, skipped ones too, so retIdx indexes AccessPoints
                // directly.
                ++idx;
                if (!PointCloudAccessPointsUtils.IsRCCFileExist(accessPoint.ScanPath))
                    continue;
                {
                    Point3d accessPointOrigin = (Point3d)accessPoint.ScanOrigin;
                    double dDist = accessPointOrigin.DistanceTo(e.Context.ComputedPoint);
                    if (dDist < dMinDist)
                    {
                        dMinDist = dDist;
                        retIdx = idx;
                    }
                }
            }

            if (retIdx > -1)
            {
                var accessPoint = AccessPoints[retIdx];

                PointCloudAccessPointEventArgs annEventArgs = new PointCloudAccessPointEventArgs(accessPoint, AccessPoints.PointCloudEntity, AccessPoints.PointCloudFilePath);
                // When the cursor moves to a different point, leave is raised for the old one
                // using the collection that point came from. The flag is then reset so that enter
                // fires for the new one.
                if (TransientManager.HoveredAccessPoint != null && accessPoint != TransientManager.HoveredAccessPoint)
                {
                    PointCloudAccessPointEventArgs oldAnnEventArgs = new PointCloudAccessPointEventArgs(TransientManager.HoveredAccessPoint, TransientManager.HoveredAccessPoints.PointCloudEntity, TransientManager.HoveredAccessPoints.PointCloudFilePath);
                    TransientManager.FireOnAccessPointMouseLeave(oldAnnEventArgs);
                    m_bMouseOver = false;
                }
                // Enter fires once per hovered point. While the same point stays hovered with the
                // flag set, nothing happens, so there is no redraw on every move.
                if (!m_bMouseOver || TransientManager.HoveredAccessPoint == null)
                {
                    m_bMouseOver = true;
                    TransientManager.HoveredAccessPoint = accessPoint;
                    TransientManager.HoveredAccessPoints = AccessPoints;
                    Redraw();
                    TransientManager.FireOnAccessPointMouseEnter(annEventArgs);
                }
            }
        }

        //Windows message ids for mouse events
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONDBLCLK = 0x203;
        private const int WM_LBUTTONUP = 0x202;
        private const int WM_MOUSEMOVE = 0x200;
        private const int WM_MOUSELEAVE = 0x2A3;
        /// <summary>
        /// True after enter has fired for the current hovered point; the hovered point itself is
        /// stored on the shared manager.
        /// </summary>
        private bool m_bMouseOver;
        /// <summary>
        /// Maps the marker under the cursor back to an access point. With base B, marker B+2 gives
        /// AccessPoints[2]. Input is ignored during selection commands.
        /// </summary>
        protected override void OnDeviceInput(DeviceInputEventArgs e)
        {
            base.OnDeviceInput(e);
            if (TransientManager.FactoryDocument.Selection != null && TransientManager.FactoryDocument.Selection.IsInCommand)
                return;
            int iCurrIndex = e.GraphicsSystemMarker.ToInt32();
            int idx = iCurrIndex - PointCloudAccessPointsUtils.SelectionMarkerBase;
            PointCloudAccessPoint accessPoint = null;
            if (idx >= 0 && idx < AccessPoints.Count)
                accessPoint = AccessPoints[idx];
            else
            {
                // Marker 0 means the cursor is over none of these marks. Leave clears the hover. A
                // left press clicks any point hovered through OnPointInput and consumes the
                // message. Other out-of-range markers are ignored.
                if (iCurrIndex == 0)
                {
                    if (e.Message == WM_MOUSELEAVE)
                    {
                        ClearHoverAccessPoint();
                    }
                    else if (e.Message == WM_LBUTTONDOWN)
                    {
                        if (TransientManager.HoveredAccessPoint != null && TransientManager.HoveredAccessPoints != null)
                        {
                            // The arguments are built before clearing, because
                            // ClearHoverAccessPoint nulls the fields they are read from.
                            PointCloudAccessPointEventArgs AnnEventArgs = new PointCloudAccessPointEventArgs(TransientManager.HoveredAccessPoint, TransientManager.HoveredAccessPoints.PointCloudEntity, TransientManager.HoveredAccessPoints.PointCloudFilePath);
                            ClearHoverAccessPoint();
                            TransientManager.FireOnAccessPointClickEvent(AnnEventArgs);
                        }
                        else
                        {
                            ClearHoverAccessPoint();
                        }

                        e.Handled = true;
                    }
                }
                return;
            }

            if (accessPoint == null)
                return;
            PointCloudAccessPointEventArgs annEventArgs = new PointCloudAccessPointEventArgs(accessPoint, AccessPoints.PointCloudEntity, AccessPoints.PointCloudFilePath);
            switch (e.Message)
            {
                case WM_LBUTTONDOWN:
                    {
                        // The hover is cleared and the press consumed before the click event is
                        // raised, so handlers see no hovered point.
                        ClearHoverAccessPoint();
                        e.Handled = true;
                        TransientManager.FireOnAccessPointClickEvent(annEventArgs);
                    }
                    break;
                case WM_MOUSEMOVE:
                    {
                        // Same enter and leave logic as OnPointInput, but here the target comes
                        // from the selection marker instead of the nearest distance.
                        if (TransientManager.HoveredAccessPoint != null && accessPoint != TransientManager.HoveredAccessPoint)
                        {
                            PointCloudAccessPointEventArgs oldAnnEventArgs = new PointCloudAccessPointEventArgs(TransientManager.HoveredAccessPoint, TransientManager.HoveredAccessPoints.PointCloudEntity, TransientManager.HoveredAccessPoints.PointCloudFilePath);
                            TransientManager.FireOnAccessPointMouseLeave(oldAnnEventArgs);
                            m_bMouseOver = false;
                        }
                        if (!m_bMouseOver || TransientManager.HoveredAccessPoint == null)
                        {
                            m_bMouseOver = true;
                            TransientManager.HoveredAccessPoint = accessPoint;
                            TransientManager.HoveredAccessPoints = AccessPoints;
                            Redraw();
                            TransientManager.FireOnAccessPointMouseEnter(annEventArgs);
                        }
                    }
                    break;
                case WM_MOUSELEAVE:
                    {
                        // The flag is reset so that the next move over any point raises enter
                        // again. Leave is raised for the point under the marker.
                        m_bMouseOver = false;
                        ClearHoverAccessPoint();
                        TransientManager.FireOnAccessPointMouseLeave(annEventArgs);
                    }
                    break;
            }
        }
    }
}
