// The rest of Module1: the module's start-up and shutdown state, and the native heap it frees.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// The three stages of native start-up; InitializeDefaultDomain sets initializing before
    /// registering the record classes and initialized after, so a throw during registration leaves
    /// the state at initializing.
    /// </summary>
    internal enum __scrt_native_startup_state { uninitialized, initializing, initialized }

    internal static int __scrt_native_dllmain_reason;
    internal static __scrt_native_startup_state __scrt_current_native_startup_state;
    static bool s_exitCallbackFlag, s_shutdownFlag, s_moduleReady, s_registered, s_nativeStartedFlag;
    static int s_unloadArmed, s_unloadGuard, s_uninitCount, s_refCount;
    /// <summary>
    /// Each progress field is set to Started before its stage and Finished after it, so one left at
    /// Started shows which stage did not complete.
    /// </summary>
    static b.Progress s_initProgress, s_finalProgress, s_registerProgress, s_handlerProgress;
    /// <summary>
    /// A GCHandle kept as a raw pointer; null means nothing is stored, which ReadStoredValue and
    /// ClearStoredValue both test first.
    /// </summary>
    static unsafe void* s_storedHandle;
    /// <summary>The exit lists: arrays of function pointers, from begin up to end.</summary>
    static unsafe void* s_onExitBegin, s_onExitEnd, __onexitbegin_app_domain, __onexitend_app_domain;
    static int s_exitListSize, __exit_list_size_app_domain;

    /// <summary>Loads the module when the assembly is first used, as the module constructor does.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static unsafe void LoadModule()
    {
        // The load handle lives on this stack frame and is released in the finally block even when
        // loading throws.
        b.LanguageSupport languageSupport;
        CreateLoadHandle(&languageSupport);
        try { LoadNativeModule(&languageSupport); }
        finally { ReleaseLoadHandle(&languageSupport); }
    }

    /// <summary>
    /// The flags at the end are set only after both stages return; if InitializeAppDomain throws,
    /// s_initProgress stays Started and unload events are never registered.
    /// </summary>
    static unsafe void DoInitialize(b.LanguageSupport* @this)
    {
        s_initProgress = b.Progress.Started;
        InitializeAppDomain(@this);
        s_initProgress = b.Progress.Finished;
        s_registerProgress = b.Progress.Started;
        RegisterUnloadEvents(@this);
        s_registerProgress = b.Progress.Finished;
        s_registered = true;
        s_unloadArmed = 1;
        s_moduleReady = true;
    }

    /// <summary>The native start-up of the default domain: the record classes become known to the host.</summary>
    static void InitializeDefaultDomain()
    {
        __scrt_current_native_startup_state = __scrt_native_startup_state.initializing;
        FactoryNative.Records.Register();
        __scrt_current_native_startup_state = __scrt_native_startup_state.initialized;
        __scrt_native_dllmain_reason = 1;
        s_nativeStartedFlag = true;
    }

    /// <summary>
    /// s_moduleReady is cleared before anything is disarmed or reset.
    /// </summary>
    static void UninitializeModule()
    {
        s_finalProgress = b.Progress.Started;
        s_moduleReady = false;
        DisarmUnload();
        ClearRegistrationFlag();
        ResetInitProgress();
        ResetRegisterProgress();
        ResetHandlerProgress();
        s_finalProgress = b.Progress.Finished;
    }

    /// <summary>
    /// A list exists only while its begin pointer is set; RunExitList nulls it after running.
    /// </summary>
    static unsafe bool HasExitCallback() => s_onExitBegin != null;

    static unsafe bool HasAppExitCallback() => __onexitbegin_app_domain != null;

    static unsafe void _exit_callback() => RunExitList(ref s_onExitBegin, ref s_onExitEnd);

    static unsafe void _app_exit_callback() => RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);

    /// <summary>Calls the registered exit functions, last first, and frees the list.</summary>
    static unsafe void RunExitList(ref void* begin, ref void* end)
    {
        // Each slot between begin and end holds a function pointer; the walk goes down from end,
        // so entries added as A, B, C run as C, B, A.
        if (begin == null) return;
        for (var p = (IntPtr*)end; p > (IntPtr*)begin;)
            ((delegate*<void>)(void*)*--p)();
        // The list block must come from AllocHGlobal; nulling both ends afterwards makes a second
        // run a no-op.
        Marshal.FreeHGlobal((IntPtr)begin);
        begin = end = null;
    }

    static void _cexit() => Console.Out.Flush();

    /// <summary>
    /// The pointer comes back unchanged.
    /// </summary>
    static unsafe void* EncodePointer(void* p) => p;

    static unsafe void StoreValue(object value) => s_storedHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();

    static unsafe object ReadStoredValue() => s_storedHandle == null ? null : GCHandle.FromIntPtr((IntPtr)s_storedHandle).Target;

    /// <summary>
    /// Frees the handle and nulls the pointer, so a second call returns at once.
    /// </summary>
    static unsafe void ClearStoredValue()
    {
        if (s_storedHandle == null) return;
        GCHandle.FromIntPtr((IntPtr)s_storedHandle).Free();
        s_storedHandle = null;
    }

    /// <summary>
    /// The heap argument is not read; p must have come from AllocHGlobal.
    /// </summary>
    internal static unsafe void acHeapFree(void* heap, void* p) => Marshal.FreeHGlobal((IntPtr)p);

    internal static unsafe void DestroyNativeBlock(NativeBlock24* block, int flags)
    {
        // Only Begin is freed, since End and Capacity are ends of that same buffer; zeroing the
        // block makes a repeated destroy free nothing.
        if (block->Begin != IntPtr.Zero) Marshal.FreeHGlobal(block->Begin);
        *block = default;
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler recognizes the attribute by its full name, so this declaration lets LoadModule
    /// run as a module initializer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
