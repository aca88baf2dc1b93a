/*
 * Exports a drawing's factory model to a file path supplied by a callback. Before exporting, it
 * checks that every direct child of the root resource instance has a non-blank identifier that no
 * other child shares. If any identifier is blank or shared, a second callback decides whether to
 * repair them or cancel the export. The repair runs inside a transaction that is committed even
 * when no file is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Core.Requests
{
    public sealed class ExportDataRequest
    {
        /// <summary>
        /// Returns true to let blank or duplicate station identifiers be rewritten before the
        /// export, and false to abandon the export.
        /// </summary>
        private readonly Func<bool> BlankOrNonUniqueIdsPrompt;
        /// <summary>
        /// Returns the target path for the given drawing database, or null to skip saving.
        /// </summary>
        private readonly Func<Database, string> GetExportFileName;

        public ExportDataRequest(Func<bool> blankOrNonUniqueIdsPrompt, Func<Database, string> getExportFileName)
        {
            if (blankOrNonUniqueIdsPrompt == null)
            {
                throw new ArgumentNullException("blankOrNonUniqueIdsPrompt");
            }
            if (getExportFileName == null)
            {
                throw new ArgumentNullException("getExportFileName");
            }

            this.BlankOrNonUniqueIdsPrompt = blankOrNonUniqueIdsPrompt;
            this.GetExportFileName = getExportFileName;
        }

        public void Execute(FactoryDatabase factoryDb)
        {
            if (factoryDb == null)
            {
                throw new ArgumentNullException("factoryDb");
            }

            ResourceService resourceService = factoryDb.ResourceService;
            ModelsContainer models = resourceService.FactoryModel.ModelsContainer;
            using (Transaction trans = factoryDb.NativeDatabase.TransactionManager.StartTransaction())
            {
                IEnumerable<Autodesk.Factory.Models.ResourceInstance> stations = models.RootResourceInstance.ChildInstances;
                if (MakeUniqueIds(stations))
                {
                    string fileName = GetExportFileName.Invoke(factoryDb.NativeDatabase);
                    if (fileName != null)
                    {
                        resourceService.FactoryModel.SaveModel(fileName);
                    }
                }

                // The commit runs whether or not the model was saved, so identifiers rewritten by
                // CreateUniqueIds persist even when the file prompt returns null.
                trans.Commit();
            }
        }

        /// <summary>
        /// A blank identifier is filled from DisplayName, or from Id if that is blank too. Any
        /// station whose identifier another station still holds is then renamed. Example: with
        /// identifiers "A", "A" and a blank one whose display name is "B", the first becomes the
        /// MakeUniqueNameFormat result for "A" and index 1. The second keeps "A" because no other
        /// station holds it any more. The third becomes "B".
        /// </summary>
        private static void CreateUniqueIds(IEnumerable<Autodesk.Factory.Models.ResourceInstance> stations)
        {
            foreach (Autodesk.Factory.Models.ResourceInstance station in stations)
            {
                if (string.IsNullOrWhiteSpace(station.Identifier))
                {
                    string id = station.DisplayName;
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        id = station.Id.ToString();
                    }
                    station.Identifier = id;
                }

                if (PropertyNaming.HasPropertyValue(stations, station, s => s.Identifier == station.Identifier))
                {
                    station.Identifier = PropertyNaming.GetUniqueName(stations, station, s => s.Identifier);
                }
            }
        }

        private bool MakeUniqueIds(IEnumerable<Autodesk.Factory.Models.ResourceInstance> stations)
        {
            if (!stations.Select(station => new { station, id = station.Identifier })
                              .Where(c => string.IsNullOrWhiteSpace(c.id) || PropertyNaming.HasPropertyValue(stations, c.station, s => s.Identifier == c.id))
                              .Select(c => c.station)
                              .Any())
                return true;

            // Reached only when at least one identifier is blank or shared.
            if (!BlankOrNonUniqueIdsPrompt())
                return false;

            CreateUniqueIds(stations);
            return true;
        }
    }
}
