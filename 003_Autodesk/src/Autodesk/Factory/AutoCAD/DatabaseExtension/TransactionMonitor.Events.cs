/*
 * Forwards the database transaction manager's four transaction events to this monitor's own
 * events, with the monitor as the sender. The monitor subscribes to the manager only when the
 * first handler of any of its events is added, and unsubscribes in cleanUp. Removing handlers
 * never unsubscribes; cleanUp alone does.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.DatabaseExtension
{
    public partial class TransactionMonitor
    {
        /// <summary>
        /// Backing delegates of the four events; each stays null until a handler is added to it.
        /// </summary>
        TransactionEventHandler m_started, m_ended, m_aborted, m_endCalledOnOutermost;
        /// <summary>
        /// True while the four handlers are on the manager's events. It keeps Attach from
        /// subscribing twice and cleanUp from removing handlers that were never added.
        /// </summary>
        bool m_attached;

        /// <summary>
        /// Adding a handler attaches first. Removing one leaves the manager subscription in place,
        /// even when no handlers remain.
        /// </summary>
        public event TransactionEventHandler TransactionStarted { add { Attach(); m_started += value; } remove { m_started -= value; } }
        public event TransactionEventHandler TransactionEnded { add { Attach(); m_ended += value; } remove { m_ended -= value; } }
        public event TransactionEventHandler TransactionAborted { add { Attach(); m_aborted += value; } remove { m_aborted -= value; } }
        public event TransactionEventHandler TransactionEndCalledOnOutermostTransaction
        {
            add { Attach(); m_endCalledOnOutermost += value; }
            remove { m_endCalledOnOutermost -= value; }
        }

        /// <summary>
        /// The database's transaction manager is watched from the first handler added until clean-up.
        /// </summary>
        void Attach()
        {
            if (m_attached)
                return;
            var manager = m_database.TransactionManager;
            manager.TransactionStarted += OnStarted;
            manager.TransactionEnded += OnEnded;
            manager.TransactionAborted += OnAborted;
            manager.EndCalledOnOutermostTransaction += OnEndCalledOnOutermost;
            m_attached = true;
        }

        /// <summary>
        /// Clears m_attached, so a handler added after clean-up attaches again.
        /// </summary>
        void cleanUp()
        {
            if (!m_attached)
                return;
            var manager = m_database.TransactionManager;
            manager.TransactionStarted -= OnStarted;
            manager.TransactionEnded -= OnEnded;
            manager.TransactionAborted -= OnAborted;
            manager.EndCalledOnOutermostTransaction -= OnEndCalledOnOutermost;
            m_attached = false;
        }

        void OnStarted(object sender, EventArgs e) => Raise(m_started);
        void OnEnded(object sender, EventArgs e) => Raise(m_ended);
        void OnAborted(object sender, EventArgs e) => Raise(m_aborted);
        void OnEndCalledOnOutermost(object sender, EventArgs e) => Raise(m_endCalledOnOutermost);

        /// <summary>
        /// Does nothing when the event has no handlers. Each raise makes fresh arguments and
        /// disposes them once every handler has returned, so a handler must not keep them.
        /// </summary>
        void Raise(TransactionEventHandler handler)
        {
            if (handler == null)
                return;
            using (var args = new TransactionEventArgs())
                handler(this, args);
        }
    }
}
