namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// The runtime context for asset chaining. 
    /// </summary>
    public static class AssetContext
    {
        /// <summary>
        /// The key used to fetch the context for a resource instance or operation
        /// </summary>
        public const string UserDataKey = "FACT_AssetContext";
    }
}
