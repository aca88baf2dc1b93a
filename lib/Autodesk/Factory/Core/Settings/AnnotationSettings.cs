namespace Autodesk.Factory.Core.Settings
{
    /// <summary>The settings asset annotations are made with; the current ones follow the measurement of the drawing open at start.</summary>
    public sealed class AnnotationSettings
    {
        AnnotationSettings(bool isMetric) { IsMetric = isMetric; }

        public static AnnotationSettings CurrentSettings { get; private set; } = new AnnotationSettings(false);

        public bool IsMetric { get; }

        public static void InitializeCurrentSettings(bool isMetric) => CurrentSettings = new AnnotationSettings(isMetric);
    }
}
