using System;
using System.Diagnostics;
using Autodesk.AutoCAD.ApplicationServices;
using acad = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Diagnostics
{
    /// <summary>
    /// Redirect Trace messages to a autocad document
    /// </summary>
    /// <remarks>
    /// By default, messages appear in MdiActiveDocument, but it is possible to specify a document for exclusive output
    /// </remarks>
    public class WriteMessageTraceListener : TraceListener
    {
        private Document Document;

        public WriteMessageTraceListener()
        {
        }

        /// <summary>
        /// Pins output to one document. Use the parameterless constructor to follow the active
        /// document.
        /// </summary>
        public WriteMessageTraceListener(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            Document = document;
        }

        // write message to the configured output document, or to the active document if none is set
        private void WriteMessage(string message)
        {
            Document mdiActiveDocument = acad.Application.DocumentManager.MdiActiveDocument;
            // With no pinned document and no active document, the message is dropped.
            Document doc = Document ?? mdiActiveDocument;
            if (doc != null)
                doc.Editor.WriteMessage(message);
        }

        public override void Write(string message)
        {
            WriteMessage(message);
        }

        public override void WriteLine(string message)
        {
            // The newline is written separately, so the text and the line break can end up in
            // different documents if the active one changes in between.
            Write(message);
            WriteMessage("\n");
        }
    }
}
