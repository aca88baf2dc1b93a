/*
 * Draws and clears transient connection lines for a chain of operations in one factory document.
 * The constructor stores the document, creates a ConnectionLineManager and subscribes to the
 * native document's implied-selection event. Dispose clears the lines, unsubscribes and then nulls
 * the document, so a second call does nothing. Show walks the NextOperation chain from
 * RootOperation and hands each connection to the line manager, and any selection change hides the
 * lines unless IsInNodeSelection is set.
 */
using System;
using Autodesk.Factory.AutoCAD.Models;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Class that controls the state of the factory graph.
    /// </summary>
    public sealed class ConnectionController : IDisposable
    {
        FactoryDocument m_factoryDoc;
        ConnectionLineManager m_connectionManager;

        Autodesk.AutoCAD.ApplicationServices.Document Document
        {
            get
            {
                // Null after Dispose, so Start and Stop only work while the document is still set.
                return m_factoryDoc == null ? null : m_factoryDoc.NativeDocument;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="factoryDoc"></param>
        public ConnectionController(FactoryDocument factoryDoc)
        {
            if (factoryDoc == null)
            {
                throw new ArgumentNullException("factoryDoc");
            }

            m_factoryDoc = factoryDoc;
            Start();
        }

        public void Dispose()
        {
            if (m_factoryDoc != null)
            {
                Stop();
                m_factoryDoc = null;
            }
        }

        public Autodesk.Factory.Models.OperationInstance RootOperation { get; set; }

        public bool IsInNodeSelection { get; set; }

        void Start()
        {
            //create line manager
            m_connectionManager = new ConnectionLineManager(m_factoryDoc);

            //register event handlers
            Document.ImpliedSelectionChanged += ActiveDocument_ImpliedSelectionChanged;
        }

        void Stop()
        {
            // Lines are cleared before the handler is removed, so no drawn lines outlive the
            // controller.
            Hide();

            //unregister event handlers
            Document.ImpliedSelectionChanged -= ActiveDocument_ImpliedSelectionChanged;
        }

        public void Show(bool bClearTransients = false)
        {
            if (RootOperation == null)
            {
                return;
            }

            // Without clearing, lines from an earlier Show stay, and ConnectOperations adds
            // connections to lines already indexed for the same path.
            if (bClearTransients)
            {
                m_connectionManager.ClearTransients();
            }

            ConnectNextOperations(RootOperation.ObjectId);
        }

        public void Hide()
        {
            m_connectionManager.ClearTransients();
        }

        void ActiveDocument_ImpliedSelectionChanged(object sender, EventArgs e)
        {
            // While IsInNodeSelection is true, selection changes leave the drawn lines in place.
            if (IsInNodeSelection) { return; }

            Hide();
        }

        /// <summary>
        /// Recursive walk: each step reads the operation's outgoing connection, draws it, then
        /// moves to its target, stopping when there is no connection or the target id is null.
        /// </summary>
        void ConnectNextOperations(DatabaseServices.ObjectId<Operation> operationId)
        {
            var connection = operationId.Use(r => r.NextOperation);
            if (connection == null)
            {
                return;
            }

            var nextOp = connection.NextOperation;
            m_connectionManager.ConnectOperations(connection);
            if (!nextOp.IsNull)
            {
                ConnectNextOperations(nextOp);
            }
        }

    }
}
