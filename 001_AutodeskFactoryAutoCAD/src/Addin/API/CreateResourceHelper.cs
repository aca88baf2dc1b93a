using Autodesk.AutoCAD.ApplicationServices.Core;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using SelectionSet = Autodesk.AutoCAD.EditorInput.SelectionSet;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Factory.AutoCAD.Addin.API
{
    /// <summary>
    /// Helper class for creating resources.
    /// </summary>
    public static class CreateResourceHelper
    {
        /// <summary>
        /// Stores a value indicating whether the request has been canceled by the user.
        /// </summary>
        private static bool Canceled = false;

        /// <summary>
        /// Requests the user to select CAD geometries and create a resource instance with them.
        /// </summary>
        /// <param name="factoryDoc">The factory document associated with the creation of the resource instance.</param>
        /// <exception cref="System.ArgumentNullException">Factory document is null.</exception>
        public static void CreateResource(FactoryDocument factoryDoc)
        {
            if (factoryDoc is null)
            {
                throw new ArgumentNullException(nameof(factoryDoc));
            }

            // The request is executed here, so selection prompts run before any resource instance
            // exists.
            CreateResourceRequest req = InitializeResourceRequest(factoryDoc);
            SelectionSet selectedEntities = req.SelectedEntities;
            bool hasStations = req.HasStations;
            List<ObjectId> OBJResourceGeometryIds = new();
            int numberOfStation = factoryDoc.StationIndex;
            // numberOfStation is passed by ref and may be advanced; the updated value is what
            // SetConnectionPoint receives.
            ResourceInstance resourceInstance = req.CreateResourceInstance(OBJResourceGeometryIds, ref numberOfStation);

            // request canceled
            Canceled = false;
            req.ProcessSelection(selectedEntities, OBJResourceGeometryIds, resourceInstance, hasStations);
            // Stop here so no connection point is set and no browser node is added for a canceled
            // selection.
            if (Canceled)
            {
                return;
            }

            // Takes the first selected node, so this throws if the request left no node selected
            // in the Resources tab.
            var newNode = factoryDoc.GetBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Resources).ElementAt(0);
            req.SetConnectionPoint(resourceInstance,
                OBJResourceGeometryIds,
                hasStations,
                numberOfStation,
                () =>
                {
                    // Runs only as the callback after the connection point is set, so the node is
                    // added last.
                    AddNode(factoryDoc, newNode);
                });
        }

        /// <summary>
        /// Same flow as CreateResource but with given geometry and an optional connection point,
        /// and no cancel check; returns the new node's name.
        /// </summary>
        public static string CreateResourceWithoutInteraction(FactoryDocument factoryDoc, ICollection<ObjectId> resourceGeometryIds, Point3d? connectionPt)
        {
            if (factoryDoc is null)
            {
                throw new ArgumentNullException(nameof(factoryDoc));
            }

            CreateResourceRequest req = InitializeResourceRequest(factoryDoc);
            int numberOfStation = factoryDoc.StationIndex;
            ResourceInstance resourceInstance = req.CreateResourceInstance(resourceGeometryIds, ref numberOfStation);
            // The node is read before the callback runs, so its name can be returned even though
            // adding it is deferred.
            var newNode = factoryDoc.GetBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Resources).ElementAt(0);
            req.SetConnectionPointWithoutInteraction(resourceInstance, resourceGeometryIds, connectionPt, numberOfStation, () =>
            {
                AddNode(factoryDoc, newNode);
            });

            return newNode.Name;
        }

        /// <summary>
        /// Entry point taking raw handles and a boxed coordinate array, e.g. a double[] {x, y, z};
        /// a null point is passed on as no connection point.
        /// </summary>
        public static string CreateResourceWithoutInteractionSimple(ICollection<long> resourceGeometriesHandles, object connectionPt)
        {
            var document = AcApplication.DocumentManager.MdiActiveDocument;
            // Uses the active drawing, adding a factory document for it if needed.
            FactoryDocument factoryDoc = FactoryDocument.Add(document);
            // Create Selection Set
            var selectedObjIds = factoryDoc.NativeDatabase.Convert(resourceGeometriesHandles);
            // Create Connection Pt
            Point3d? selectedConnectionPt = connectionPt is not null ? new Point3d((double[])connectionPt) : null;

            return CreateResourceWithoutInteraction(factoryDoc, selectedObjIds, selectedConnectionPt);
        }

        private static CreateResourceRequest InitializeResourceRequest(FactoryDocument factoryDoc)
        {
            // ClearPropertyPalette is the request's callback, which is how the Canceled flag gets
            // set.
            CreateResourceRequest req = new(ClearPropertyPalette, AutoCAD.Addin.Properties.Resources.Station, AutoCAD.Addin.Properties.Resources.StationCreateFailed, AutoCAD.Addin.Properties.Resources.StationCreateFailedDetailLockedLayer, AutoCAD.Addin.Properties.Resources.SelectConnector_Prompt);
            req.Execute(factoryDoc);
            return req;
        }

        /// <summary>
        /// Invokes actions to add a new node to the resources browser palette.
        /// If there are no errors the new node is selected for a later assignment.
        /// </summary>
        /// <param name="factoryDoc">The factory document accessed to add new node in the view model of the browser palette.</param>
        /// <param name="newNode">The instance of <see cref="BrowserNodeViewModel"/> to add to the browser tree view.</param>
        private static void AddNode(FactoryDocument factoryDoc, BrowserNodeViewModel newNode)
        {
            PaletteContainer.GetPaletteSet<ResourceBrowserPalette>().ActivateTab(ResourceBrowserPalette.ResourceBrowserTab.Resources, true);
            factoryDoc.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Resources).AddSelectedNode(newNode, raiseSelectChangeEvent: false);
        }

        /// <summary>
        /// Requests refresh for the property palette.
        /// </summary>
        /// <param name="factoryDoc">The active factory document.</param>
        private static void ClearPropertyPalette(FactoryDocument factoryDoc)
        {
            factoryDoc.ClearBrowserViewModelSelectedNodes(Objects.ResourceBrowserPalette.ResourceBrowserTab.Resources);
            // Reaching this marks the current request as canceled for CreateResource.
            Canceled = true;
            FactoryApplication.DocumentManager.OnDocumentNeedsRefresh(factoryDoc, RefreshOptions.RefreshPropertyGrid);
        }
    }
}
