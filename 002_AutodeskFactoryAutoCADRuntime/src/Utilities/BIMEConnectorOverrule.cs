/*
 * Draws a marker over block references that report themselves as BIM connectors: a filled green
 * bar with a filled dot above it, inside a thicker ring. The marker is sized from the viewport's
 * pixel density, so it keeps a roughly constant size on screen. WorldDraw lets the block draw its
 * own geometry and returns false, so AutoCAD also calls ViewportDraw, which adds the marker before
 * the base drawing.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Exception=Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    public class BIMEConnectorOverrule : DrawableOverrule
    {
        private const double s_tolerance = 0.00005;

        public BIMEConnectorOverrule()
        {
            // With a custom filter set, AutoCAD asks IsApplicable for each object, so only
            // connector block references get this overrule.
            SetCustomFilter();
        }

        public override bool IsApplicable(RXObject overruledSubject)
        {
            // The type test comes first, so the cast cannot fail.
            return overruledSubject is BlockReference && ((BlockReference)overruledSubject).IsBIMConnector();
        }

        public override void ViewportDraw(Drawable drawable, ViewportDraw vd)
        {
            if (drawable is BlockReference)
            {
                var btr = (BlockReference)drawable;
                // This gives the pixels per drawing unit in x and y. Its length is used as the
                // pixel density; for example, (10, 10) gives about 14.14.
                var num_pixels = vd.Viewport.GetNumPixelsInUnitSquare(btr.Position);
                var o = new Point2d(0, 0);
                var pixelSize = num_pixels.GetDistanceTo(o);
                double unitSquare = 2;
                // Calculate a fraction that will be used to scale the connector graphics:
                double scaleFactor = 0.8;
                // Near-zero densities keep the default 0.8 and avoid a huge result. A density of
                // 14.14 gives 2 / 14.14 ≈ 0.141 drawing units.
                if (pixelSize > s_tolerance)
                    scaleFactor = unitSquare / pixelSize;

                // Without a database, the block's units cannot be read, so the scale is used
                // unchanged.
                var scaleInFixedUnits = btr.Database == null ? scaleFactor : scaleFactor / GetConversionFactor(btr);

                // The current traits are saved here and restored after drawing, so the base
                // drawing is unaffected by the green color, fill and line weight.
                var tc = vd.SubEntityTraits.TrueColor;
                var w = vd.SubEntityTraits.LineWeight;
                var ft = vd.SubEntityTraits.FillType;
                vd.SubEntityTraits.TrueColor = new EntityColor(0, 128, 0);
                vd.SubEntityTraits.FillType = FillType.FillAlways;
                // The four points form a bar 2s wide, running from 6s below the insertion point to
                // 3s above it.
                var p1 = new Point3d(btr.Position.X - scaleInFixedUnits, btr.Position.Y + scaleInFixedUnits * 3, btr.Position.Z);
                var p2 = new Point3d(btr.Position.X - scaleInFixedUnits, btr.Position.Y - scaleInFixedUnits * 6, btr.Position.Z);
                var p3 = new Point3d(btr.Position.X + scaleInFixedUnits, btr.Position.Y - scaleInFixedUnits * 6, btr.Position.Z);
                var p4 = new Point3d(btr.Position.X + scaleInFixedUnits, btr.Position.Y + scaleInFixedUnits * 3, btr.Position.Z);
                var arrow = new Point3dCollection {p1, p2, p3, p4};
                vd.Geometry.Polygon(arrow);
                vd.Geometry.Circle(new Point3d(btr.Position.X, btr.Position.Y + (scaleInFixedUnits * 6), btr.Position.Z),
                                   scaleInFixedUnits * 1.2, new Vector3d(0, 0, 1));
                vd.SubEntityTraits.FillType = FillType.FillNever;
                vd.SubEntityTraits.LineWeight = LineWeight.LineWeight200;
                vd.Geometry.Circle(btr.Position, scaleInFixedUnits * 10, new Vector3d(0, 0, 1));           
                vd.SubEntityTraits.TrueColor = tc;
                vd.SubEntityTraits.LineWeight = w;
                vd.SubEntityTraits.FillType = ft;
            }

            // Runs for every drawable, so the block's own view-dependent graphics still draw.
            base.ViewportDraw(drawable, vd);
        }

        /// <summary>
        /// Returns the factor from the block definition's units to the drawing's INSUNITS. It
        /// returns 1 when the definition cannot be read or has undefined units.
        /// </summary>
        private static double GetConversionFactor(BlockReference btr)
        {
            var blockUnit = UnitsValue.Undefined;
            try
            {
                using (var tr = btr.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    var blockDef = tr.GetObject(btr.BlockId, OpenMode.ForRead) as BlockTableRecord;
                    if (blockDef != null)
                        blockUnit = blockDef.Units;
                    tr.Commit();
                }
            }
            catch (Exception) {}
            if (blockUnit != UnitsValue.Undefined)
            {
                var dbUnit = btr.Database.Insunits;
                return UnitsConverter.GetConversionFactor(blockUnit, dbUnit);
            }
            return 1;
        }

        /// <summary>
        /// The block draws its own geometry; returning false then makes AutoCAD call ViewportDraw,
        /// where the view-dependent marker is drawn.
        /// </summary>
        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            base.WorldDraw(drawable, wd);
            return false;
        }
    }
}
