/*
 * Two AutoCAD commands attach and detach a listener bound to the active document, so
 * System.Diagnostics trace output is written there; one listener is held at a time.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Diagnostics;
using diag = System.Diagnostics;
using AA = Autodesk.Factory.AutoCAD.Addin.Properties.Resources;
using System.Windows.Forms;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    public sealed class TraceCommands : IDisposable
    {
        private WriteMessageTraceListener TraceListener;

        [CommandMethod("FACT_TraceOn")]
        public void TraceOn()
        {
            // A repeated TraceOn while a listener exists does nothing, so the listener is not
            // added twice.
            if (TraceListener != null)
            return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            TraceListener = new WriteMessageTraceListener(doc);
            diag.Trace.Listeners.Add(TraceListener);
        }

        [CommandMethod("FACT_TraceOff")]
        public void TraceOff()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            // With no listener the user gets a message instead of a removal attempt.
            if (TraceListener == null)
            {
                doc.Editor.WriteMessage(AA.Trace_NoListener);
                return;
            }
            diag.Trace.Listeners.Remove(TraceListener);
            TraceListener = null;
        }

        /// <summary>
        /// The listener is released and the field cleared, so a later Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (TraceListener != null)
            {
                TraceListener.Dispose();
                TraceListener = null;
            }
        }
    }
}
