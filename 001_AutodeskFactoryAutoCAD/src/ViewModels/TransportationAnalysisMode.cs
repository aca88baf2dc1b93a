namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// The mode with which the command is invoked
    /// </summary>
    public enum TransportationAnalysisMode
    {
        /// <summary>
        /// Analyze and transport by part number and quantity only.
        /// </summary>
        PartQty,

        /// <summary>
        /// Analyze and transport by part number and quantity that is aligned to a zone.
        /// </summary>
        PartQtyDist,

        /// <summary>
        /// Analyze and transport by part number and quantity that is aligned to a zone based on time and units of measure.
        /// </summary>
        TransportCost
    }
}
