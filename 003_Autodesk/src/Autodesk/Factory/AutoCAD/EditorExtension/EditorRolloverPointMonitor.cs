/*
 * Bridges a managed RolloverPointMonitor event to a native rollover point monitor for one Editor.
 * The native monitor is created lazily the first time a handler is added: memory is allocated,
 * constructed against the editor and attached to the editor's document. Each added delegate is
 * then registered with that native object, and later additions reuse it. Disposal, explicit or
 * not, runs cleanUp.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Security;
using System.Security.Permissions;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

#pragma warning disable CA1060 // Move pinvokes to native methods class

namespace Autodesk.Factory.AutoCAD.EditorExtension
{
    public unsafe partial class EditorRolloverPointMonitor : IDisposable
    {
        AcMgRolloverPointMonitor* m_rolloverPointMonitor;

        Editor m_editor;

        public event RolloverPointMonitorEventHandler RolloverPointMonitor
        {
            add
            {
                // Only the first subscriber creates and attaches the native monitor; a non-null
                // pointer means it already exists.
                if (m_rolloverPointMonitor == null)
                {
                    // New
                    AcMgRolloverPointMonitor* pTemp = AsdkMemoryManagement.Allocate<AcMgRolloverPointMonitor>();
                    // If construction throws, the raw allocation is freed and the exception
                    // rethrown; a null allocation leaves the field null.
                    try
                    {
                        m_rolloverPointMonitor = pTemp != null ?
                            NativeMethods.ConstructRolloverPointMonitor(pTemp, m_editor) : null;
                    }
                    catch (System.Exception)
                    {
                        AsdkMemoryManagement.Free(pTemp);
                        throw;
                    }    
        
                    // The document's unmanaged pointer is cast to the native document type so the
                    // monitor can be attached to that document.
                    IntPtr db = m_editor.Document.UnmanagedObject;
                    // Create the peer.
                    NativeMethods.AttachRolloverToolTipPointMonitor((AcApDocument*)db.ToPointer(),
                        (AcEdRolloverToolTipPointMonitor*)m_rolloverPointMonitor);
                }

                // Atach the delegate.
                NativeMethods.AddRolloverPointMonitorHandler(m_rolloverPointMonitor, value);
            }
            remove
            {
            }
        }

        public EditorRolloverPointMonitor(Editor editor)
        {
            m_rolloverPointMonitor = null;
            m_editor = editor;
        }

        void CleanUp()
        {
            cleanUp();
        }

        void FinalCleanUp()
        {
            cleanUp();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void
    Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                CleanUp();
            else
                FinalCleanUp();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
