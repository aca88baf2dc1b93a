namespace Autodesk.Factory.Core.Settings
{
    /// <summary>Where an asset's annotation stands against its block: above it (written upright) or below it.</summary>
    public enum AnnotationVerticalAlignment { Top, Bottom }

    /// <summary>The settings asset annotations are made with; the current ones follow the measurement of the drawing open at start.</summary>
    public sealed class AnnotationSettings
    {
        AnnotationSettings(bool isMetric)
        {
            IsMetric = isMetric;
            AnnotationFontHeightValue = isMetric ? 150 : 6;
        }

        public static AnnotationSettings CurrentSettings { get; private set; } = new AnnotationSettings(false);

        public bool IsMetric { get; }

        public string AnnotationFontName { get; set; } = "Arial";

        /// <summary>The text height, in the drawing's units (millimetres in a metric drawing, inches else).</summary>
        public double AnnotationFontHeightValue { get; set; }

        public AnnotationVerticalAlignment VerticalAlignment { get; set; }

        public static void InitializeCurrentSettings(bool isMetric) => CurrentSettings = new AnnotationSettings(isMetric);
    }
}
