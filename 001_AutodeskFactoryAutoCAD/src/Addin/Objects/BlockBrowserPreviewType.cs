using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Dialogs;
using Autodesk.Factory.AutoCAD.Addin.Logging;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Common.Dwg;
using Autodesk.Factory.AutoCAD.Common.Extensions;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Browser.ContentManager;
using Autodesk.Factory.Core.Controls.Browser;
using Autodesk.Factory.Core.Controls.Dialogs;
using Autodesk.Factory.Core.Controls.Tree;
using Autodesk.Factory.Core.Model;
using Autodesk.Factory.Core.ModularControls.Palettes;
using Autodesk.Factory.Core.View;
using Autodesk.Factory.Models;
using Autodesk.Factory.PublicAPI.Common;
using Ceres.Controls.Protocol;
using KDTree;
using Security.Common;
using IO = System.IO;
using System.Windows.Controls.Primitives;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.Browser.AssetLibrary;
using Autodesk.Factory.FactoryApiCurrency;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using System.Windows;
using Autodesk.Factory.Models.ModelsContainerInterfaces;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Managers;
using Autodesk.Factory.Dialogs;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.Core.Interfaces.DataHandling.Classes;
using Autodesk.Factory.AutoCAD.Addin.Badges;
using Autodesk.Factory.AutoCAD.Runtime.Commands;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// Preview type for block browser palette
    /// </summary>
    public enum BlockBrowserPreviewType
    {
        /// <summary>
        /// None.
        /// </summary>
        None,

        /// <summary>
        /// Preview block
        /// </summary>
        BlockPreview,

        /// <summary>
        /// No block warning
        /// </summary>
        NoBlockWarning
    }
}
