/*
 * Event data handed to rollover point monitor handlers. It keeps the native input point and offers
 * a lazily created context for reading it. It also carries a result object created up front and a
 * settable tool tip string.
 */
using System;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;
using System.Security;


#pragma warning disable CA1060 // Move pinvokes to native methods class


namespace Autodesk.Factory.AutoCAD.EditorExtension
{
    public unsafe sealed class RolloverPointMonitorEventArgs : EventArgs, IDisposable
    {
        AcEdInputPoint* m_pInputParams;

        RolloverPointMonitorContext m_inputContext;

        /// <summary>
        /// Created in the constructor, so Result is not null when a handler reads it.
        /// </summary>
        RolloverPointMonitorResult m_result;

        string m_toolTipText;

        internal RolloverPointMonitorEventArgs(AcEdInputPoint* pInputParams)
        {
            m_pInputParams = pInputParams;
            m_result = new RolloverPointMonitorResult();
        }

        private void CleanUp()
        {
        }

        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                CleanUp();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public RolloverPointMonitorContext Context
        {
            get
            {
                // The context wraps the same native pointer; it is built on first access and the
                // same instance is returned afterwards.
                if (m_inputContext == null)
                    m_inputContext = new RolloverPointMonitorContext(m_pInputParams);
                return m_inputContext;
            }
        }

        public RolloverPointMonitorResult Result => m_result;
   
        /// <summary>
        /// Null until a value is assigned.
        /// </summary>
        public string ToolTipText { get => m_toolTipText; set => m_toolTipText = value; }
    }
}
