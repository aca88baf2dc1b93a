namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Used to address which portions of the UI will refresh
    /// </summary>
    [System.Flags]
    public enum RefreshOptions
    {
        /// <summary>
        /// No UI are required to refresh
        /// </summary>
        None = 0,

        /// <summary>
        /// The tree View is required to refresh
        /// </summary>
        Browser = 1,
        /// <summary>
        /// The properties pallete is required to refresh
        /// </summary>
        Properties = 2,
        /// <summary>
        /// The ribbon is required to refresh
        /// </summary>
        Ribbon = 4,
        /// <summary>
        /// The Blocks Catalog
        /// </summary>
        Blocks = 8,
        /// <summary>
        /// Full refresh
        /// </summary>
        All = Browser | Properties | Ribbon | Blocks,

        // The add-in's names: the browsers (each tab of the browser palette, or the palette alone), the property palette,
        // the block browser.
        Browsers = Browser,
        BrowserOnly = Browser,
        ResourceBrowser = Browser,
        Products = Browser,
        RefreshPropertyGrid = Properties,
        ResourceProperty = Properties,
        BlockBrowser = Blocks
    }

}
