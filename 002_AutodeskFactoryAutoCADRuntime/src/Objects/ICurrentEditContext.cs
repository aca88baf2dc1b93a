namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Intended to be set on editing tasks. Its properties are used to pass
    /// context between edition services and must be set before any edition.
    /// </summary>
    public interface ICurrentEditContext
    {
        /// <summary>
        /// The current edited object. Useful only to interchange edition data.
        /// </summary>
        object EditObject { get; set; }

        /// <summary>
        /// The FactoryDocument in which user is working to date.
        /// </summary>
        object FactoryDocument { get; set; }
    }
}
