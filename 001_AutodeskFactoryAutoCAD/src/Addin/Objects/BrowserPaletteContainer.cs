using System;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.PublicAPI.Common;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.Core.Messaging;
using Autodesk.Factory.Core.Controls.Dialogs;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Core.Model;
using Autodesk.Factory.Core.ModularControls.Palettes;
using Autodesk.Factory.AutoCAD.Addin.GestureCommands;
using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.Addin.Logging;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.View;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.LayerManager;
using Autodesk.Factory.Models.Settings;
using Autodesk.Factory.Shared.Dialogs;
using Autodesk.Factory.AutoCAD.Managers;
using Autodesk.Factory.Dialogs;
using Autodesk.Factory.AutoCAD.Runtime.Commands;
using Autodesk.Factory.Core.Controls.Navigation;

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
