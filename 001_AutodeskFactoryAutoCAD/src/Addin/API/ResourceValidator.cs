/*
 * Reports whether the active drawing's factory model holds a resource instance with a given
 * display name, by searching only the direct children of the model's root resource instance.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Models;
using System.Linq;

namespace Autodesk.Factory.AutoCAD.Addin.API
{
    public static class ResourceValidator
    {
        public static bool HasStation(string name)
        {
            // A null or empty name returns false before the active document is read.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            var document = AcApplication.DocumentManager.MdiActiveDocument;
            FactoryDocument factoryDoc = FactoryDocument.Add(document);
            var rootResourceInstance = factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance;
            if (rootResourceInstance == null)
            {
                return false;
            }

            // string.Equals compares ordinally, so letter case must match.
            if (rootResourceInstance.ChildInstances.FirstOrDefault(r => r.DisplayName.Equals(name)) == null)
            {
                return false;
            }

            return true;
        }
    }
}
