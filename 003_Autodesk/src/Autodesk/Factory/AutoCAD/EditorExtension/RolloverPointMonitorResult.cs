namespace Autodesk.Factory.AutoCAD.EditorExtension
{
    /// <summary>
    /// What the handlers of one rollover give back. A skipped result shows no tooltip.
    /// </summary>
    public sealed class RolloverPointMonitorResult
    {
        public bool Skipped { get; set; }
    }
}
