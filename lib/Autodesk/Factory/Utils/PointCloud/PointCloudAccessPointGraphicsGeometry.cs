/*
 * Draws the marker for a scan position through a host-supplied renderer. BuildGeometry turns the
 * shared indicator radius into a disc mesh and a ring mesh. Render draws both in the normal or
 * hover color, and RenderLabel draws the scan name on a rectangle to the right of the ring. Render
 * draws whatever meshes were last built, so BuildGeometry must run first and again after
 * UpdateIndicator changes the radius.
 */
using System;
using System.Drawing;
using System.Linq;

namespace Autodesk.Factory.Utils.PointCloud
{
    /// <summary>What a scan position marker is drawn through: the host's colors, filled triangles and text.</summary>
    public interface IPointCloudAccessPointGraphicsGeometryRender : IDisposable
    {
        object ConvertColor(Color color);
        void DrawMesh(object renderMesh, object color, double dAlpha = 1);
        void DrawText(string label, object color, double dxCenter = 0, double dyCenter = 0);
        Size CalculateTextExtent(string label);
    }

    /// <summary>Sizes of the scan position marker in screen pixels, its label font and transparencies (0 clear .. 1 opaque).</summary>
    public static class PointCloudAccessPointGraphicsGeometryParameters
    {
        /// <summary>
        /// The font is made on first use and then shared by every caller.
        /// </summary>
        static readonly Lazy<Font> s_labelFont = new Lazy<Font>(() => new Font(FontFamily.GenericSansSerif, 9f));

        public static double backgrondTransparency = 0.5;
        public static double labelBackgrondTransparency = 0.8;

        public static double IndicatorHeight { get; private set; } = 24;
        internal static double IndicatorRadius { get; private set; } = 12;
        public static Font LabelFont => s_labelFont.Value;

        /// <summary>
        /// This only changes the sizes; meshes already built keep the old radius until
        /// BuildGeometry runs again.
        /// </summary>
        public static void UpdateIndicator(double height, double radius)
        {
            IndicatorHeight = height;
            IndicatorRadius = radius;
        }

        /// <summary>
        /// Measures with the Graphics of a 1×1 bitmap and rounds up, so a measured 40.3×14.2
        /// becomes 41×15.
        /// </summary>
        public static Size CalculateTextExtent(string label)
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
                return Size.Ceiling(graphics.MeasureString(label, LabelFont));
        }
    }

    /// <summary>
    /// The scan position marker: a disc in a ring around the position, and the scan name on a ground to its right. Meshes are
    /// lists of triangles, x and y interleaved (six values a triangle), in pixels around the position.
    /// </summary>
    public class PointCloudAccessPointGraphicsGeometry
    {
        const int Segments = 32;
        static readonly Color s_color = Color.FromArgb(0, 120, 215), s_hoverColor = Color.FromArgb(255, 140, 0);
        object m_disc, m_ring;

        public void BuildGeometry()
        {
            // With the default radius of 12, the disc has radius 6 and the ring spans 9 to 12,
            // leaving a 3-pixel gap between them.
            var r = PointCloudAccessPointGraphicsGeometryParameters.IndicatorRadius;
            m_disc = BuildCircleMesh(0, 0, r * 0.5, Segments);
            m_ring = BuildRingMesh(0, 0, r, r * 0.75, Segments);
        }

        public void Render(IPointCloudAccessPointGraphicsGeometryRender render, bool hover)
        {
            var color = render.ConvertColor(hover ? s_hoverColor : s_color);
            // The disc is drawn at half alpha first, then the ring on top at the default alpha of
            // 1.
            render.DrawMesh(m_disc, color, PointCloudAccessPointGraphicsGeometryParameters.backgrondTransparency);
            render.DrawMesh(m_ring, color);
        }

        public void RenderLabel(IPointCloudAccessPointGraphicsGeometryRender render, string label, bool hover)
        {
            var size = render.CalculateTextExtent(label);
            // The label starts 2 pixels past the ring's outer edge (14 with the default radius).
            // Setting bottom to minus half the text height centers it on the position: a height of
            // 15 gives bottom -7.5 and top 7.5.
            var left = PointCloudAccessPointGraphicsGeometryParameters.IndicatorRadius + 2;
            var bottom = -size.Height / 2.0;
            // Hover swaps the scheme: an orange ground with white text instead of a white ground
            // with black text.
            render.DrawMesh(BuildLabelGroundMesh(left, bottom, left + size.Width, bottom + size.Height),
                render.ConvertColor(hover ? s_hoverColor : Color.White), PointCloudAccessPointGraphicsGeometryParameters.labelBackgrondTransparency);
            render.DrawText(label, render.ConvertColor(hover ? Color.White : Color.Black), left, bottom);
        }

        /// <summary>
        /// Gives point i of n evenly spaced points on the circle; i equal to n lands on the same
        /// angle as 0, which closes the loop.
        /// </summary>
        static double[] Point(double x, double y, double radius, int i, int n) =>
            new[] { x + radius * Math.Cos(2 * Math.PI * i / n), y + radius * Math.Sin(2 * Math.PI * i / n) };

        /// <summary>
        /// Each segment is one fan triangle (center, point i, point i+1) of six values, so 32
        /// segments give 192 values.
        /// </summary>
        protected virtual object BuildCircleMesh(double dxCenter, double dyCenter, double dRadius, int iSegments) =>
            Enumerable.Range(0, iSegments).SelectMany(i => new[] { dxCenter, dyCenter }
                .Concat(Point(dxCenter, dyCenter, dRadius, i, iSegments)).Concat(Point(dxCenter, dyCenter, dRadius, i + 1, iSegments))).ToArray();

        /// <summary>
        /// Each segment fills the band between the radii with two triangles: (outer i, outer i+1,
        /// inner i) and (inner i, outer i+1, inner i+1). That is twelve values a segment, 384 for
        /// 32.
        /// </summary>
        protected virtual object BuildRingMesh(double dxCenter, double dyCenter, double dOuterRadius, double dInnerRadius, int iSegments) =>
            Enumerable.Range(0, iSegments).SelectMany(i =>
            {
                var outer0 = Point(dxCenter, dyCenter, dOuterRadius, i, iSegments);
                var outer1 = Point(dxCenter, dyCenter, dOuterRadius, i + 1, iSegments);
                var inner0 = Point(dxCenter, dyCenter, dInnerRadius, i, iSegments);
                var inner1 = Point(dxCenter, dyCenter, dInnerRadius, i + 1, iSegments);
                return outer0.Concat(outer1).Concat(inner0).Concat(inner0).Concat(outer1).Concat(inner1);
            }).ToArray();

        /// <summary>
        /// Two triangles share the diagonal from bottom-left to top-right to cover the rectangle.
        /// </summary>
        protected virtual object BuildLabelGroundMesh(double dLeft, double dBottom, double dRight, double dTop) =>
            new[] { dLeft, dBottom, dRight, dBottom, dRight, dTop, dLeft, dBottom, dRight, dTop, dLeft, dTop };
    }
}
