using System;
using CadHost;

namespace Autodesk.Factory.Core.Misc
{
    /// <summary>The kinds of thread hooks (the window system's numbers).</summary>
    public enum WindowsHookType { KeyboardHook = 2, MouseHook = 7 }

    /// <summary>What a hook is called for (the window system's numbers; 0 is a message to act on).</summary>
    public enum HookCode { Action = 0, NoError = 0, GetNext = 1, Skip = 2, NoRemove = 3 }

    public enum WindowsMessage { WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_LBUTTONDBLCLK = 0x203, WM_RBUTTONDOWN = 0x204, WM_RBUTTONUP = 0x205 }

    public class HookEventArgs : EventArgs
    {
        public HookEventArgs(HookCode hookCode, IntPtr wParam, IntPtr lParam)
        {
            HookCode = hookCode;
            this.wParam = wParam;
            this.lParam = lParam;
        }

        public HookCode HookCode { get; }
        public IntPtr wParam { get; }
        public IntPtr lParam { get; }
    }

    /// <summary>A hook on the messages of this thread: while installed, HookInvoked sees each one before it goes on to other hooks.</summary>
    public sealed class LocalWindowsHook : IDisposable
    {
        readonly WindowsHookType m_type;
        readonly HookProc m_proc;
        IntPtr m_handle;

        public LocalWindowsHook(WindowsHookType type)
        {
            m_type = type;
            m_proc = OnHook;
        }

        public event EventHandler<HookEventArgs> HookInvoked;

        public void Install()
        {
            if (m_handle == IntPtr.Zero) m_handle = WindowsHooks.SetWindowsHookEx((int)m_type, m_proc);
        }

        public void Uninstall()
        {
            if (m_handle == IntPtr.Zero) return;
            WindowsHooks.UnhookWindowsHookEx(m_handle);
            m_handle = IntPtr.Zero;
        }

        public void Dispose() => Uninstall();

        IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
        {
            HookInvoked?.Invoke(this, new HookEventArgs((HookCode)code, wParam, lParam));
            return WindowsHooks.CallNextHookEx(m_handle, code, wParam, lParam);
        }
    }
}
