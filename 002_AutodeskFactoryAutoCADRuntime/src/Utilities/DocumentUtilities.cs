/*
 * Static helpers that read state from an AutoCAD document without changing its database.
 * FindDocument picks an open document by name. GetLastEntityInModelSpace returns the id of the
 * last model space entry. GetCurrentView returns the graphics view of the active viewport. Each
 * helper works from the application's DocumentManager or from a Document passed in.
 */
namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    using System;
    using System.Linq;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.GraphicsSystem;
    using Autodesk.Factory.AutoCAD.Core.DwgResources;
    using Autodesk.Factory.Utils;
    using Autodesk.Factory.AutoCAD.Runtime.Objects;

    public static class DocumentUtilities
    {
        /// <summary>
        /// Finds the document.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        /// Autodesk.AutoCAD.ApplicationServices.Document.
        /// </returns>
        public static Document FindDocument(string path)
        {
            // Null or empty paths return null before the document collection is enumerated.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // The name match ignores case. No match gives null, but SingleOrDefault throws
            // InvalidOperationException if two open documents have names that differ only by case.
            return Application.DocumentManager.OfType<Document>().SingleOrDefault(doc => doc.Name.Equals(path, StringComparison.OrdinalIgnoreCase));
        }

        public static ObjectId GetLastEntityInModelSpace(Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            var database = doc.Database;
            // The transaction is only read through and is disposed without a commit, so nothing in
            // the database changes.
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
                // The result is the last id in model space iteration order. An empty model space
                // yields the default ObjectId, which is ObjectId.Null.
                return modelSpace.OfType<ObjectId>().LastOrDefault();
            }
        }

        public static View GetCurrentView(Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // CVPORT holds the number of the active viewport. GetSystemVariable returns a boxed
            // object, so Convert.ToInt32 turns it into the int that GetCurrentAcGsView expects.
            var viewPortNumber = Convert.ToInt32(Application.GetSystemVariable("CVPORT"));
            var graphicsManager = doc.GraphicsManager;
            return graphicsManager.GetCurrentAcGsView(viewPortNumber);
        }
    }
}
