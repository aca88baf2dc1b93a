using System;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Utilities;

#if _VALUATION
using Autodesk.Factory.Documents.Drawings.Initialization;
#endif

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// Delegate for progress bar dialog.
    /// </summary>
    /// <param name="flag">Flag for enabling/disabling publish.</param>
    public delegate void EnablePublishCancelDelagate(bool flag);

    /// <summary>
    /// Delegate interface to update progress bar.
    /// </summary>
    public delegate void UpdateAssetsProgressDelegate();

    /// <summary>
    /// Delegate for label update.
    /// </summary>
    /// <param name="label">Label of current process.</param>
    public delegate void UpdateProgressStepLabel(string label);
}
