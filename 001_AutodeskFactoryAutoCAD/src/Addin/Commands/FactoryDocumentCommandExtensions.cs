using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin.Analysis.ManualPackagingHeuristic;
using Autodesk.Factory.AutoCAD.Addin.AutomotiveToolingEngineeringOptimization;
using Autodesk.Factory.AutoCAD.Addin.AutomotiveToolingEngineeringOptimization.Commands;
using Autodesk.Factory.AutoCAD.Addin.AutomotiveToolingEngineeringOptimization.Modules;
using Autodesk.Factory.AutoCAD.Addin.AutomotiveToolingEngineeringOptimization.ViewModels;
using Autodesk.Factory.AutoCAD.Addin.Dialogs;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.ReportGeneration;
using Autodesk.Factory.AutoCAD.Common.Dwg;
using Autodesk.Factory.AutoCAD.Common.Extensions;
using Autodesk.Factory.AutoCAD.Managers;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Transformations;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.Common.Spatial;
using Autodesk.Factory.Common.Utilities;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Controls.Dialogs;
using Autodesk.Factory.Core.Controls.Navigation;
using Autodesk.Factory.Core.Messaging;
using Autodesk.Factory.Core.ModularControls.Palettes;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.ModelsContainerInterfaces;
using Autodesk.Factory.Models.Resources;
using Microsoft.Win32;
using System.Windows;
using Xceed.Wpf.Toolkit;
using IO = System.IO;
#if !ARES
using Autodesk.Factory.Automation.View.Compilation;
#endif


namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Defines the document layout optimization report format.
    /// </summary>
    public enum OptimizationReportFormat
    {
        /// <summary>
        /// XLSX file
        /// </summary>
        Excel,
        /// <summary>
        /// XML file
        /// </summary>
        XML
    }

    internal enum UriType
    {
        /// <summary>
        /// Facebook
        /// </summary>
        eFacebookUri,
        /// <summary>
        /// Twitter
        /// </summary>
        eTwitterUri,
        /// <summary>
        /// Watch Plant Design Automation Tutorial Video
        /// </summary>
        eYouTubeUri,
        /// <summary>
        /// Share your Plant Design Automation ideas
        /// </summary>
        eDiscussionForumUri,
        /// <summary>
        /// Submit ideas for the Plant Design Automation
        /// </summary>
        eIdeaStationUri
    }
}
