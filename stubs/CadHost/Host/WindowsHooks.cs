// Stand-in for the window system's thread hooks (mouse, keyboard): hooks are kept per kind and called, newest first, with each message the host passes in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CadHost
{
    public delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

    public static class WindowsHooks
    {
        static readonly List<(IntPtr Handle, int Kind, HookProc Proc)> s_hooks = new List<(IntPtr, int, HookProc)>();
        static long s_next;

        public static IntPtr SetWindowsHookEx(int kind, HookProc proc)
        {
            lock (s_hooks)
            {
                var handle = new IntPtr(++s_next);
                s_hooks.Insert(0, (handle, kind, proc));
                return handle;
            }
        }

        public static bool UnhookWindowsHookEx(IntPtr handle)
        {
            lock (s_hooks) return s_hooks.RemoveAll(h => h.Handle == handle) > 0;
        }

        /// <summary>Hands a message on to the hook installed before the given one; 0 when none is left.</summary>
        public static IntPtr CallNextHookEx(IntPtr handle, int code, IntPtr wParam, IntPtr lParam)
        {
            (IntPtr Handle, int Kind, HookProc Proc) next;
            lock (s_hooks)
            {
                var i = s_hooks.FindIndex(h => h.Handle == handle);
                next = i < 0 ? default : s_hooks.Skip(i + 1).FirstOrDefault(h => h.Kind == s_hooks[i].Kind);
            }
            return next.Proc?.Invoke(code, wParam, lParam) ?? IntPtr.Zero;
        }

        /// <summary>A message of the window system (e.g. a mouse button) going through the hooks of its kind.</summary>
        public static IntPtr Raise(int kind, int code, IntPtr wParam, IntPtr lParam)
        {
            HookProc first;
            lock (s_hooks) first = s_hooks.FirstOrDefault(h => h.Kind == kind).Proc;
            return first?.Invoke(code, wParam, lParam) ?? IntPtr.Zero;
        }
    }
}
