using System;
using System.Threading;

namespace Autodesk.Factory.Core.Misc
{
    /// <summary>
    /// Runs work on the application's UI thread: the thread that called Initialize. Work asked for from another thread
    /// waits until the UI thread has run it; on the UI thread (or before Initialize, or where that thread has no
    /// synchronization context) it runs at once.
    /// </summary>
    public static class RunInUiThread
    {
        static SynchronizationContext s_context;
        static int s_threadId;

        /// <summary>Takes the calling thread as the UI thread; called at start on the host's UI thread.</summary>
        public static void Initialize()
        {
            s_context = SynchronizationContext.Current;
            s_threadId = Thread.CurrentThread.ManagedThreadId;
        }

        public static void WrapperInvoke(Action action)
        {
            if (s_context == null || Thread.CurrentThread.ManagedThreadId == s_threadId)
                action();
            else
                s_context.Send(state => action(), null);
        }
    }
}
