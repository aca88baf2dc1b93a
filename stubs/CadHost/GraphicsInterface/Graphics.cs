// Stand-in for the host's graphics interface (part 002's needs): colours, images, draw contexts that record the geometry drawn, transients.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Colors
{
    public partial struct EntityColor
    {
        public EntityColor(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight { LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13, LineWeight015 = 15, LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35, LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70, LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100, LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211, ByLayer = -1, ByBlock = -2, ByLineWeightDefault = -3 }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    using Autodesk.AutoCAD.Colors;
    using Autodesk.AutoCAD.DatabaseServices;

    [StructLayout(LayoutKind.Sequential)]
    public partial struct PixelBGRA32
    {
        public PixelBGRA32(byte blue, byte green, byte red, byte alpha) { Blue = blue; Green = green; Red = red; Alpha = alpha; }
        public byte Blue { get; }
        public byte Green { get; }
        public byte Red { get; }
        public byte Alpha { get; }
    }

    /// <summary>An image over a block of BGRA pixels in native memory (the caller's buffer).</summary>
    public partial class ImageBGRA32
    {
        public ImageBGRA32(uint width, uint height, IntPtr imageData) { Width = width; Height = height; ImageData = imageData; }
        public uint Width { get; }
        public uint Height { get; }
        public IntPtr ImageData { get; }
    }

    public enum FillType { FillAlways = 1, FillNever = 2 }

    public partial class SubEntityTraits
    {
        public EntityColor TrueColor { get; set; }
        public LineWeight LineWeight { get; set; }
        public FillType FillType { get; set; } = FillType.FillNever;
    }

    /// <summary>The drawing primitives; the stand-in records each call with the traits in force.</summary>
    public partial class Geometry
    {
        readonly SubEntityTraits m_traits;

        internal Geometry(SubEntityTraits traits) { m_traits = traits; }

        public List<(string Primitive, object[] Args, EntityColor Color, FillType Fill, LineWeight Weight)> Drawn { get; } =
            new List<(string, object[], EntityColor, FillType, LineWeight)>();

        bool Record(string primitive, params object[] args)
        {
            Drawn.Add((primitive, args, m_traits.TrueColor, m_traits.FillType, m_traits.LineWeight));
            return true;
        }

        public bool Polygon(Point3dCollection points) => Record(nameof(Polygon), (object)points.ToArray());
        public bool Circle(Point3d center, double radius, Vector3d normal) => Record(nameof(Circle), center, radius, normal);
    }

    /// <summary>The view being drawn: a plan view at a given number of pixels per drawing unit.</summary>
    public partial class Viewport
    {
        /// <summary>
        /// Every point gets this same count, since the point argument is ignored; in the host the
        /// count comes from the actual view at that point.
        /// </summary>
        public double PixelsPerUnit { get; set; } = 1;
        public Point2d GetNumPixelsInUnitSquare(Point3d point) => new Point2d(PixelsPerUnit, PixelsPerUnit);
    }

    public abstract partial class ViewportDraw
    {
        Geometry m_geometry;
        protected ViewportDraw() { }
        public Viewport Viewport { get; } = new Viewport();
        public SubEntityTraits SubEntityTraits { get; } = new SubEntityTraits();
        public Geometry Geometry => m_geometry ?? (m_geometry = new Geometry(SubEntityTraits));
    }

    public abstract partial class WorldDraw : Runtime.RXObject
    {
        Geometry m_geometry;
        public SubEntityTraits SubEntityTraits { get; } = new SubEntityTraits();
        public Geometry Geometry => m_geometry ?? (m_geometry = new Geometry(SubEntityTraits));
        public bool IsDragging { get; set; }
    }
}

namespace CadHost
{
    using Autodesk.AutoCAD.GraphicsInterface;

    /// <summary>The stand-in's draw contexts: one per draw, recording what is drawn.</summary>
    public sealed class RecordingViewportDraw : ViewportDraw { }
    public sealed class RecordingWorldDraw : WorldDraw { }
}
