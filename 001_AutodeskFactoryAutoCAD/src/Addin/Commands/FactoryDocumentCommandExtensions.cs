using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Models;
using Microsoft.Win32;
using System.Windows;
using IO = System.IO;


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
