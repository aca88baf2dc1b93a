/*
 * Implements IFactoryDocumentUtility for AutoCAD by registering a Document with
 * FactoryDocument.Add and working with its Database. GetCADDataContainer takes a Document, returns
 * null for anything else, and hands back the document's Database as the data container.
 * MarkDocumentAsFactoryDocument takes a Database instead, finds the Document that owns it through
 * the document manager, and throws when either step fails. Both paths end in the same
 * FactoryDocument.Add call.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Data.Interfaces;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    public class AutoCADFactoryDocumentUtility : IFactoryDocumentUtility
    {
        public object GetCADDataContainer(object cadDocument)
        {
            // A non-Document input returns null without throwing and marks nothing.
            var doc = cadDocument as Document;
            if (doc == null)
            {
                return null;
            }

            //Mark the document as factory document. 
            FactoryDocument.Add(doc, true);
            //Factory doesn't need to store datamodel in document. 
            //Just return database as the data container
            return doc.Database;
        }

        public void MarkDocumentAsFactoryDocument(object cadDocument)
        {
            if(cadDocument == null)
            {
                throw new System.ArgumentNullException("cadDocument");
            }
            var database = cadDocument as Database;
            if(null == database)
            {
                throw new System.ArgumentOutOfRangeException("cadDocument", "cadDocument must be a Database");
            }
            // The owning Document is looked up because FactoryDocument.Add is called with a
            // Document, not a Database; a database with no open document gets the out-of-range
            // exception below.
            var doc = Application.DocumentManager.GetDocument(database);
            if (null == doc)
            {
                throw new System.ArgumentOutOfRangeException("cadDocument", "cadDocument database must be associated with a Document");
            }
            //Mark the document as factory document. 
            FactoryDocument.Add(doc, true);
        }
    }
}
