using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.EditorExtension
{
    public unsafe partial class EditorRolloverPointMonitor
    {
        /// <summary>
        /// Detaches the native monitor from the document and frees it; its handlers go with it.
        /// </summary>
        void cleanUp()
        {
            if (m_rolloverPointMonitor == null)
                return;
            NativeMethods.DetachRolloverToolTipPointMonitor((AcApDocument*)m_editor.Document.UnmanagedObject.ToPointer(),
                (AcEdRolloverToolTipPointMonitor*)m_rolloverPointMonitor);
            AsdkMemoryManagement.Free(m_rolloverPointMonitor);
            m_rolloverPointMonitor = null;
        }
    }
}
