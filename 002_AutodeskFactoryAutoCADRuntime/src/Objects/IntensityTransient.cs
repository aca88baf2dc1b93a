/*
 * Abstract base for transients that carry an intensity and a drawing colour, which starts as
 * black. It also offers static conversions between AutoCAD EntityColor, System.Drawing.Color and
 * HSV. These let subclasses build colours from hue, saturation and value. The input overrides only
 * pass events on to Transient.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using System.Drawing.Imaging;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Transient drawn with a given color and intensity.
    /// </summary>
    public abstract class IntensityTransient : Transient
    {
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_MOUSELEAVE = 0x02A3;
        internal static readonly EntityColor EntityColorBlack = new EntityColor(0, 0, 0);
        internal static readonly EntityColor EntityColorDefault = EntityColorBlack;
        /// <summary>
        /// The +Z normal that subclasses use to draw lines and to build arrow heads in the XY
        /// plane.
        /// </summary>
        protected static readonly Vector3d UnitNormal = new Vector3d(0, 0, 1);

        protected internal EntityColor Color { get; set; }
        protected internal EntityColor RedEntityColor
        {
            // Keeps only the red channel of Color; for example, (200,50,10) becomes (200,0,0).
            get { return new EntityColor(Color.Red, 0, 0); }
        }

        protected IntensityTransient(double intensity)
        {
            Intensity = intensity;
            Color = EntityColorDefault;
        }

        public double Intensity { get; set; }
        public bool ShowAllFlags { get; set; }

        protected override void OnDeviceInput(DeviceInputEventArgs e)
        {
            base.OnDeviceInput(e);
        }

        protected override void OnPointInput
            (PointInputEventArgs e)
        {
            base.OnPointInput(e);
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void DumpIntensity()
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteLineMessage(Intensity.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Alpha is dropped because EntityColor is built from the RGB channels only.
        /// </summary>
        public static EntityColor System2EntityColor(System.Drawing.Color color) { return new EntityColor(color.R, color.G, color.B); }
        public static System.Drawing.Color Entity2SystemColor(EntityColor color) { return System.Drawing.Color.FromArgb(color.Red, color.Green, color.Blue); }

        public static void EntityColorToHSV(EntityColor color, out double hue, out double saturation, out double value)
        {
            System.Drawing.Color c = Entity2SystemColor(color);
            int max = Math.Max(c.R, Math.Max(c.G, c.B));
            int min = Math.Min(c.R, Math.Min(c.G, c.B));

            hue = c.GetHue();
            // Black has max 0, so its saturation is set to 0 rather than dividing by zero. For
            // (255,128,0), min 0 and max 255 give saturation 1 and value 1, and GetHue returns
            // about 30 degrees.
            saturation = (max == 0) ? 0 : 1d - (1d * min / max);
            value = max / 255d;
        }

        public static EntityColor EntityColorFromHSV(double hue, double saturation, double value)
        {
            // Hue is split into one of six 60-degree sectors plus the fraction f within that
            // sector; a hue of 360 wraps round to sector 0.
            int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = (hue / 60) - Math.Floor(hue / 60);

            value = value * 255;
            // Convert.ToInt32 rounds halves to the even number. For hue 90 with saturation 1 and
            // value 1, this gives sector 1, f 0.5 and q = 127.5, which rounds to 128, so the
            // result is (128,255,0).
            int v = Convert.ToInt32(value);
            int p = Convert.ToInt32(value * (1 - saturation));
            int q = Convert.ToInt32(value * (1 - (f * saturation)));
            int t = Convert.ToInt32(value * (1 - ((1 - f) * saturation)));

            if (hi == 0)
                return System2EntityColor(System.Drawing.Color.FromArgb(255, v, t, p));
            if (hi == 1)
                return System2EntityColor(System.Drawing.Color.FromArgb(255, q, v, p));
            if (hi == 2)
                return System2EntityColor(System.Drawing.Color.FromArgb(255, p, v, t));
            if (hi == 3)
                return System2EntityColor(System.Drawing.Color.FromArgb(255, p, q, v));
            if (hi == 4)
                return System2EntityColor(System.Drawing.Color.FromArgb(255, t, p, v));
            // Sector 5, which runs from magenta back towards red, is left to this final return.
            return System2EntityColor(System.Drawing.Color.FromArgb(255, v, p, q));
        }
    }
}
