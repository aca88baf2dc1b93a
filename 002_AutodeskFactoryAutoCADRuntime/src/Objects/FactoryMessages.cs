namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// This class contains the constants for Factory's messages, 
    /// those casted by Factory classes, and are listened by Factory classes.
    /// </summary>
    public static class FactoryMessages
    {
        /// <summary>
        /// Sent when Factory opens its palette
        /// </summary>
        public const string PaletteActivated = "FactoryPaletteActivated";

        /// <summary>
        /// When a product changes its name, it broadcasts this message.
        /// </summary>
        public const string NameChanged = "ProductNameChanged";

        /// <summary>
        /// Dedicated to manage a station's base point erasing
        /// </summary>
        public const string StationBasepointErased = "FactoryStationBasePointErased";

        /// <summary>
        /// Broadcasted when a station has been edited.
        /// </summary>
        public const string StationEdited = "FactoryStationEdited";

        /// <summary>
        /// This message is posted when the mouse is hovering over a station.
        /// </summary>
        public const string StationTransientMouseOver = "StationTransientMouseOver";

        /// <summary>
        /// This message is posted when the mouse has left a station 
        /// (not hovering no more).
        /// </summary>
        public const string StationTransientMouseLeave = "StationTransientMouseLeave";

        /// <summary>
        /// It's emited when the add indicator context menu item is clicked
        /// </summary>
        public const string AddIndicatorContextMenuClicked = "AddIndicatorContextMenuClicked";
    }
}
