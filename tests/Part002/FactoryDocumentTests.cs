/*
 * Saves a database that holds a models container and opens it as a document. The test then checks
 * that a factory document is created and announced through FactoryDocumentCreated, that Add with
 * false returns the same instance, that a blank drawing gets none, and that closing disposes the
 * factory document and ends the lookup.
 */
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD;
using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Xunit;

namespace Tests.Part002
{
    public class FactoryDocumentTests
    {
        [Fact]
        public void AnOpenedDrawingWithAModelGetsItsFactoryDocumentUntilClosedAndABlankOneNone()
        {
            var manager = FactoryApplication.DocumentManager;
            var path = Path.Combine(Path.GetTempPath(), "part002-factorydoc.dwg");
            var db = new Database(true, true);
            // Creating the container on the database before saving is what gives the reopened
            // drawing a model.
            new ModelsContainer(db);
            db.SaveAs(path, DwgVersion.Current);
            FactoryDocument created = null;
            manager.FactoryDocumentCreated += (s, e) => created = e.FactoryDocument;
            var doc = Application.DocumentManager.Open(path);
            var factoryDoc = FactoryDocument.Find(doc);
            Assert.NotNull(factoryDoc);
            Assert.Same(factoryDoc, created);
            Assert.Same(factoryDoc, FactoryDocument.Add(doc, false));
            var blank = Application.DocumentManager.Add(null);
            Assert.Null(FactoryDocument.Find(blank));
            blank.CloseAndDiscard();
            doc.CloseAndDiscard();
            Assert.True(factoryDoc.IsDisposed);
            Assert.Null(FactoryDocument.Find(doc));
        }
    }
}
