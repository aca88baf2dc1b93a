using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using System.Collections.Generic;

namespace Autodesk.Factory.AutoCAD.Runtime.Requests
{
    /// <summary>
    /// The result of a polyline validation, when picking up a polyline
    /// </summary>
    public enum AssetChainSegmentsValidationStatus
    {
        /// <summary>
        /// the CurvilignPolyline is valid
        /// </summary>
        OK,
        /// <summary>
        /// The polyline has a segment that has an invalid line
        /// </summary>
        InvalidLine,
        /// <summary>
        /// The polyline has a segment that has an invalid arc
        /// </summary>
        InvalidArc,
        /// <summary>
        /// The polyline has a segment that has an invalid line arc
        /// </summary>
        InvalidLineArc,
        /// <summary>
        /// The polyline has a segment that has an invalid close segment
        /// </summary>
        InvalidClose,
        /// <summary>
        /// There is an unknow polyline error
        /// </summary>
        OtherErrors,
        /// <summary>
        /// the polyline is valid (the name the add-in knows OK by)
        /// </summary>
        Valid = OK,
        /// <summary>
        /// The polyline has a segment that has an invalid arc (the name the add-in knows InvalidArc by)
        /// </summary>
        InvalidLineArcAlternate = InvalidArc
    }

    
    /// <summary>
    /// Handle for picking existing path, when editing a chained asset contraints
    /// </summary>
    public delegate ObjectId<Polyline> PickExistingPathHandler(
        Editor editor, IList<ObjectId<Operation>> pickFrom, out PromptEntityResult promptResult
        );

    /// <summary>
    /// Handler that select a resource and display a tooltip if value is changed
    /// </summary>
    public delegate Factory.Models.ResourceInstance SelectResourceWithTooltipHandler(Editor editor, 
        string promptString, bool enableKeyWords, bool enablePickExisting, out PromptEntityResult promptResult);


}
