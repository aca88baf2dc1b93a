using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.Core.AssetChaining
{
    /// <summary>
    /// A value a chain segment is made with, between a least and a most value. Internal values are in centimetres for
    /// lengths and in degrees for angles; the expressions are the same values as the user wrote them (e.g. "30°").
    /// </summary>
    public class SegmentParameter
    {
        public string Name { get; set; }
        public string MinExpression { get; set; }
        public string MaxExpression { get; set; }
        public double InternalMinValue { get; set; }
        public double InternalMaxValue { get; set; }
    }

    /// <summary>A kind of piece an asset chain is built from, with its parameters (Length, Angle, Radius).</summary>
    [XmlInclude(typeof(StraightSegment)), XmlInclude(typeof(ArcTurnSegment)), XmlInclude(typeof(StraightTurnSegment))]
    public abstract class ChainSegment
    {
        public List<SegmentParameter> SegmentParameters { get; set; } = new List<SegmentParameter>();

        internal SegmentParameter Parameter(string name) => SegmentParameters.FirstOrDefault(p => p.Name == name);
    }

    /// <summary>A straight run of assets, as wide as Width (centimetres).</summary>
    public class StraightSegment : ChainSegment
    {
        public double Width { get; set; }
    }

    /// <summary>A piece that turns the chain; its Angle parameter bounds the turn.</summary>
    public abstract class TurnSegment : ChainSegment { }

    /// <summary>A turn along an arc of the Radius parameter.</summary>
    public class ArcTurnSegment : TurnSegment
    {
        [XmlIgnore]
        public SegmentParameter RadiusParameter => Parameter("Radius");
    }

    /// <summary>A turn made by a short straight piece across the corner, of the Length parameter.</summary>
    public class StraightTurnSegment : TurnSegment { }

    /// <summary>How assets of a family are chained: the segments a chain may be built from.</summary>
    public class ChainingStyle
    {
        /// <summary>The unit system the style is made for.</summary>
        public UnitType UnitType { get; set; }

        public List<ChainSegment> ChainSegments { get; set; } = new List<ChainSegment>();

        /// <summary>The route of the chain being built with the style.</summary>
        [XmlIgnore]
        public ChainRouteDescriptor ChainRoute { get; set; }

        [XmlIgnore]
        public StraightSegment StraightSegmentTemplate => ChainSegments.OfType<StraightSegment>().FirstOrDefault();

        /// <summary>Whether corners are turned by straight pieces: the style's first turn segment decides.</summary>
        [XmlIgnore]
        public bool UseStraightTurn => ChainSegments.OfType<TurnSegment>().FirstOrDefault() is StraightTurnSegment;

        public T[] GetTurnSegmentTemplate<T>() where T : TurnSegment => ChainSegments.OfType<T>().ToArray();
    }

    /// <summary>The route an asset chain follows: its chain family, the unit system it was drawn in, and the variants its segments take.</summary>
    public class ChainRouteDescriptor
    {
        public string Name { get; set; }
        public Guid AssetChainFamilyId { get; set; }
        public UnitType UnitType { get; set; }
        public List<AssetVariant> AssetVariants { get; set; } = new List<AssetVariant>();
    }

    /// <summary>The variant a family's assets take in a chain.</summary>
    public class AssetVariant
    {
        public Guid FamilyId { get; set; }
        public Guid VariantId { get; set; }
    }

    /// <summary>The chaining rules a style gives: lengths in centimetres, angles in radians.</summary>
    public static class ChainingStyleExtension
    {
        static double Degrees(double degrees) => degrees / 180 * Math.PI;

        /// <summary>The radius of the style's arc turns; null when it has none, and then arcs are not allowed.</summary>
        public static double? GetTurnSegmentRadius(this ChainingStyle style) =>
            style.GetTurnSegmentTemplate<ArcTurnSegment>().FirstOrDefault()?.RadiusParameter?.InternalMinValue;

        public static bool AllowArcSegments(this ChainingStyle style) => style.GetTurnSegmentRadius().HasValue;

        /// <summary>The least sweep of an arc turn (its Angle parameter); 0 when the arc turn has no angle limits, null without an arc turn.</summary>
        public static double? GetArcMinimumAngle(this ChainingStyle style) => ArcAngle(style, a => Degrees(a.InternalMinValue), 0);

        /// <summary>The largest sweep of an arc turn; π when the arc turn has no angle limits, null without an arc turn.</summary>
        public static double? GetArcMaximumAngle(this ChainingStyle style) => ArcAngle(style, a => Degrees(a.InternalMaxValue), Math.PI);

        static double? ArcAngle(ChainingStyle style, Func<SegmentParameter, double> value, double unlimited)
        {
            var arc = style.GetTurnSegmentTemplate<ArcTurnSegment>().FirstOrDefault();
            var angle = arc?.Parameter("Angle");
            return arc == null ? (double?)null : angle == null ? unlimited : value(angle);
        }

        /// <summary>How far from the corner an arc turn of the given angle between the two directions starts: R·tan(angle/2).</summary>
        public static double GetArcTurnDeduction(this ChainingStyle style, double angle) =>
            (style.GetTurnSegmentRadius() ?? 0) * Math.Tan(angle / 2);

        /// <summary>The length of the straight piece of a straight turn.</summary>
        public static double GetStraightTurnDeduction(this ChainingStyle style) =>
            style.GetTurnSegmentTemplate<StraightTurnSegment>().FirstOrDefault()?.Parameter("Length")?.InternalMinValue ?? 0;

        /// <summary>The shortest straight run the style allows.</summary>
        public static double GetLineMinimumLength(this ChainingStyle style) =>
            style.StraightSegmentTemplate?.Parameter("Length")?.InternalMinValue ?? 0;
    }

    /// <summary>Where the chaining styles of a measurement system are kept: StyleFile holds them (XML), one per unit system.</summary>
    public class ChainingStyleProvider
    {
        public string StyleFile { get; set; }

        /// <summary>The file's style for the unit system; InvalidOperationException when it holds none for it.</summary>
        public ChainingStyle GetStyle(UnitType unitType) =>
            SerializableUtil.Load<List<ChainingStyle>>(StyleFile).First(style => style.UnitType == unitType);
    }
}
