using Autodesk.Factory.Core.Utilities;

namespace Autodesk.Factory.Core.AssetService.Objects
{
    /// <summary>The unit system of a drawing: US customary or metric.</summary>
    public enum UnitType { USCS, SI }

    /// <summary>How angles are shown (the drawing's AUNITS, in its order).</summary>
    public enum AngularityUnit { Degrees, DegreesMinutesSeconds, Grads, Radians, Surveyor }

    /// <summary>The units assets are placed and shown in: those of the active drawing, set when it becomes active or its units change.</summary>
    public static class AssetConfiguration
    {
        public static UnitType UnitType { get; set; }

        public static LengthUnit LengthUnitType { get; set; } = LengthUnit.Inch;

        public static AngularityUnit AngularityUnitType { get; set; }
    }
}
