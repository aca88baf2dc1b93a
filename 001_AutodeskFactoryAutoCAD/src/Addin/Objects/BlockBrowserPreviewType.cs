using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Models;
using KDTree;
using IO = System.IO;
using System.Windows.Controls.Primitives;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.FactoryApiCurrency;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using System.Windows;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.AutoCAD.EditorInput;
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
