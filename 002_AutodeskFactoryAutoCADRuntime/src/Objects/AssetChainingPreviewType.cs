namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// The kind of segment shown while previewing an asset chain
    /// </summary>
    [System.Reflection.Obfuscation]
    public enum AssetChainingPreviewType
    {
        /// <summary>
        /// A straight line segment
        /// </summary>
        LineStraight = 0,
        /// <summary>
        /// A turn
        /// </summary>
        Turn = 1,
        /// <summary>
        /// An arc segment
        /// </summary>
        Arc = 2,
        /// <summary>
        /// A closing segment
        /// </summary>
        Close = 3,
        /// <summary>
        /// A straight line segment (the name the add-in knows it by)
        /// </summary>
        Linework = LineStraight,
        /// <summary>
        /// A turn, from the start through a second point to the end (the name the add-in knows it by)
        /// </summary>
        ArcTurn = Turn,
        /// <summary>
        /// An arc segment (the name the add-in knows it by)
        /// </summary>
        Curve = Arc
    }
}
