using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Factory.Core.Utilities;

namespace Autodesk.Factory.AutoCAD.Runtime
{
    /// <summary>
    /// Upgrade AutoCAD's ViewportDraw type by adding useful extension methods.
    /// </summary>
    /// <remarks>Use explicit destination type to avoid confusion.</remarks>
    public static class ViewportExtensions
    {
        /// <summary>
        /// Calculate WCS length of specified pixel distance.
        /// </summary>
        /// <param name="vd">The viewport drawer instance.</param>
        /// <param name="position">The WCS position of the pixel ruler's center.</param>
        /// <param name="pixelLength">Pixel length to be measured in WCS coordinate.</param>
        /// <returns>WCS length.</returns>
        public static double GetWcsLength(this ViewportDraw vd, Point3d position, double pixelLength)
        {
            if (vd == null)
            {
                throw new ArgumentNullException(nameof(vd));
            }

            var length = 0.0;
            var numPixelsPerUnitSquare = vd.Viewport.GetNumPixelsInUnitSquare(position);
            var lengthPerPixel = numPixelsPerUnitSquare.GetDistanceTo(Point2d.Origin) / Math.Sqrt(2);
            if (!lengthPerPixel.EqualsWithTolerance(0.0))
            {
                length = pixelLength / lengthPerPixel;
            }

            return length;
        }
    }
}
