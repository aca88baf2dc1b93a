using System;

namespace Autodesk.Factory.Core.Misc
{
    /// <summary>Shows the wait cursor on the application's windows until disposed; nested ones keep it until the outermost ends.</summary>
    public sealed class WaitCursor : IDisposable
    {
        static int s_count;
        bool m_disposed;

        public WaitCursor()
        {
            if (s_count++ == 0) System.Windows.Forms.Application.UseWaitCursor = true;
        }

        public void Dispose()
        {
            if (m_disposed) return;
            m_disposed = true;
            if (--s_count == 0) System.Windows.Forms.Application.UseWaitCursor = false;
        }
    }
}
