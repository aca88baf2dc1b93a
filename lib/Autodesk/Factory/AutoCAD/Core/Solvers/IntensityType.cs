namespace Autodesk.Factory.AutoCAD.Core.Solvers
{
    /// <summary>What a connection's intensity measures: the parts moved, the parts moved times the distance, or the transport cost.</summary>
    public enum IntensityType { Quantity, Distance, Cost }
}
