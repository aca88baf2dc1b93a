internal partial class Module1 {
  /// <summary>
  /// Converts the 64-bit value stored in the cell back into a GCHandle and frees it. The cell then
  /// holds 0, which marks it as empty. The cell must hold a handle allocated the same way as in
  /// AllocFilerHandle or AllocHandleMessage. If it still held 0, the conversion from IntPtr.Zero
  /// would throw InvalidOperationException.
  /// </summary>
  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static unsafe void FreeGcHandleE(global::GcHandleCell* @this) {
    global::System.IntPtr pHandle = new global::System.IntPtr(*(long*)@this);

    global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)pHandle;
    gch.Free();

    *(long*)@this = 0L;
  }

  /// <summary>
  /// Same release sequence as FreeGcHandleE, applied to the other cell type. Both read and clear
  /// the cell as a single 64-bit slot.
  /// </summary>
  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static unsafe void FreeGcHandleF(global::GcHandleCellAlt* @this) {
    global::System.IntPtr pHandle = new global::System.IntPtr(*(long*)@this);

    global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)pHandle;
    gch.Free();

    *(long*)@this = 0L;
  }

  [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
  internal static unsafe bool CanCreateFactoryObject(global::AcMgObjectFactoryBase* @this) {
    return false;
  }

  internal static unsafe void ReleaseRxObject(global::AcRxObject* @this) {
  }

  /// <summary>
  /// The owner's first pointer-sized field holds the block. A null field means nothing is owned, so
  /// nothing happens. Otherwise the block is destroyed first and only then handed to delete, so
  /// teardown runs while the memory is still in place.
  /// </summary>
  internal static unsafe void DisposeNativeBuffer(global::std.NativeBufferOwner* @this) {
    global::NativeBlock24* t0 = *(global::NativeBlock24**)@this;
    if (t0 != null) {
      Module1.DestroyNativeBlock(t0, 0);
      // The size 24 is passed as the second argument.
      Module1.delete(t0, (void*)24);
    }
  }

  internal static unsafe void delete(void* @this, void* size) {
  }

  [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
  internal static unsafe bool IsPointValid(global::AcDbPoint* @this) {
    return true;
  }

  internal static unsafe uint GetDrawableTraits(global::AcGiDrawable* @this, global::AcGiViewportDraw* pVd) {
    return 0;
  }

  [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
  internal static unsafe bool IsDrawableHit(global::AcGiDrawable* @this, ulong pTraits, ulong pMaterial, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool pMapper) {
    return false;
  }

  internal static unsafe global::AcGiDrawable.DrawableType GetDrawableType(global::AcGiDrawable* @this) {
    return global::AcGiDrawable.DrawableType.kGeometry;
  }

  /// <summary>
  /// Null is skipped, so an empty pointer can be passed safely. Any other pointer is returned
  /// through acHeapFree, with null as the first argument.
  /// </summary>
  internal static unsafe void ReleaseHeapBlock(void* @this) {
    if (@this != null) {
      Module1.acHeapFree(null, @this);
    }
  }

  /// <summary>
  /// Performs the same null check and acHeapFree call as ReleaseHeapBlock.
  /// </summary>
  internal static unsafe void ReleaseHeapBlockChecked(void* @this) {
    if (@this != null) {
      Module1.acHeapFree(null, @this);
    }
  }

  [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
  internal static unsafe bool TryGetBounds(global::AcGiDrawable* @this, global::AcDbExtents* aBoundingBox) {
    return false;
  }

  internal static unsafe void ReleaseStringStorage(global::std.NativeStringValue.NativeStringBuffer* @this) {
  }

  internal static unsafe void ReleaseVectorStorage(global::std.NativeVectorBuffer* @this) {
  }

  internal static unsafe void NotifyDwgFiler(global::FactoryDwgFilerHandler* @this, global::AcDbDwgFiler* pFiler) {
  }

  /// <summary>
  /// Reads the handle from the cell and casts its target to IDwgFilerHandler. A null target yields
  /// null, and a target of another type throws InvalidCastException. The cell must have been filled
  /// by AllocFilerHandle and not yet freed, because a zeroed cell makes the GCHandle conversion
  /// throw.
  /// </summary>
  [System.Security.SecuritySafeCritical]
  internal static unsafe global::Autodesk.Factory.AutoCAD.Models.IDwgFilerHandler GetFilerHandler(global::FilerHandleCell* @this) {
    global::System.IntPtr pHandle = new global::System.IntPtr(*(long*)@this);

    global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)pHandle;
    return ((global::Autodesk.Factory.AutoCAD.Models.IDwgFilerHandler)gch.Target);
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static unsafe global::FilerHandleCell* SetFilerHandler(global::FilerHandleCell* @this, global::Autodesk.Factory.AutoCAD.Models.IDwgFilerHandler pObj) {
    global::System.IntPtr pHandle = new global::System.IntPtr(*(long*)@this);

    global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)pHandle;
    gch.Target = pObj;
    return @this;
  }

  /// <summary>
  /// Frees the handle and then zeroes the cell. Call it only after AllocFilerHandle has filled the
  /// cell.
  /// </summary>
  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static unsafe void FreeFilerHandle(global::FilerHandleCell* @this) {
    global::System.IntPtr pHandle = new global::System.IntPtr(*(long*)@this);

    global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)pHandle;
    gch.Free();

    *(long*)@this = 0L;
  }

  /// <summary>
  /// Allocates a normal GCHandle with a null target and stores its IntPtr in the cell as a 64-bit
  /// value. The expected order is this call, then any number of SetFilerHandler/GetFilerHandler
  /// calls, then FreeFilerHandle.
  /// </summary>
  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecuritySafeCritical]
  internal static unsafe global::FilerHandleCell* AllocFilerHandle(global::FilerHandleCell* @this) {
    global::System.IntPtr pHandle = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(null);

    *(long*)@this = pHandle.ToInt64();
    return @this;
  }

  /// <summary>
  /// RollbackLoad calls this when cleaning up after a failed load itself throws. It carries both
  /// the first failure and the cleanup failure. The cleanup failure is null when the cleanup threw
  /// something that is not a System.Exception.
  /// </summary>
  internal static void ThrowNestedLoadFailure(global::System.Exception innerException, global::System.Exception nestedException) {
    throw new global::b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
  }

  /// <summary>
  /// Raises the module load failure with only a message. LoadNativeModule uses the overload below,
  /// which also keeps the cause.
  /// </summary>
  internal static void ThrowModuleLoadFailure(string errorMessage) {
    throw new global::b.ModuleLoadException(errorMessage);
  }

  internal static void ThrowModuleLoadFailure(string errorMessage, global::System.Exception innerException) {
    throw new global::b.ModuleLoadException(errorMessage, innerException);
  }

  /// <summary>
  /// Hands the handler to ModuleUninitializer.AddHandler. RegisterUnloadEvents uses this to hook
  /// OnUnloadEvent.
  /// </summary>
  internal static void RegisterUninitializer(global::System.EventHandler handler) {
    global::b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
  }

  [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
  internal static bool __scrt_is_safe_for_managed_code() {
    // Values 0 and 1 give false, and any value of 2 or more gives true.
    return __scrt_native_dllmain_reason > 1;
  }

  [System.Security.SecuritySafeCritical]
  internal static unsafe int KeepAliveCookie(void* cookie) {
    global::System.GC.KeepAlive(int.MaxValue);
    return 0;
  }

  [System.Security.SecuritySafeCritical]
  [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
  internal static bool IsNativeShutdownPending() {
    // True in either of two cases. The first is when an app-exit callback exists and
    // s_exitCallbackFlag is false. The second is when an exit callback exists, s_shutdownFlag is
    // false, and the native startup state is uninitialized. After RunExitCallbacks both flags are
    // false and the state may be uninitialized, so either clause can then hold.
    return (HasAppExitCallback() && !s_exitCallbackFlag)
      || (HasExitCallback() && !s_shutdownFlag && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
  }

  [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
  internal static bool IsModuleReady() {
    return s_moduleReady;
  }

  /// <summary>
  /// OnUnloadEvent checks s_unloadArmed first. Once this sets it to 0, a later unload event does
  /// nothing.
  /// </summary>
  internal static void DisarmUnload() {
    s_unloadArmed = 0;
  }

  /// <summary>
  /// Putting the guard back to 0 lets the next OnUnloadEvent win its Interlocked.Exchange again.
  /// Until then, only the first armed event after load runs the teardown.
  /// </summary>
  internal static void ResetUnloadGuard() {
    s_unloadGuard = 0;
  }

  internal static void ClearRegistrationFlag() {
    s_registered = false;
  }

  /// <summary>
  /// This and the three methods below return their progress fields to NotStarted.
  /// </summary>
  internal static void ResetInitProgress() {
    s_initProgress = global::b.Progress.NotStarted;
  }

  internal static void ResetFinalProgress() {
    s_finalProgress = global::b.Progress.NotStarted;
  }

  internal static void ResetRegisterProgress() {
    s_registerProgress = global::b.Progress.NotStarted;
  }

  internal static void ResetHandlerProgress() {
    s_handlerProgress = global::b.Progress.NotStarted;
  }

  [System.Security.SecuritySafeCritical]
  internal static unsafe void InitializeAppDomain(global::b.LanguageSupport* @this) {
    // The LoadSupport pointer is reinterpreted as its message cell, so its first 8 bytes must
    // already hold the handle from CreateLoadHandle. The text is stored before the step runs. If
    // InitializeDefaultDomain throws and the exception reaches LoadNativeModule's catch, this is
    // the message the catch reports.
    SetHandleMessage((global::MessageHandleCell*)@this, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
    InitializeDefaultDomain();
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static unsafe void RegisterUnloadEvents(global::b.LanguageSupport* @this) {
    // Records which stage is running before hooking OnUnloadEvent. A failure during registration
    // is then reported with this text.
    SetHandleMessage((global::MessageHandleCell*)@this, "The C++ module failed to load during registration for the unload events.\n");
    RegisterUninitializer(new global::System.EventHandler(OnUnloadEvent));
  }

  [System.Security.SecurityCritical]
  internal static void InvokeAppExitCallback() {
    _app_exit_callback();
  }

  [System.Security.SecurityCritical]
  internal static unsafe int RunExitCallbacks(void* cookie) {
    // Order matters here. The exit callback runs first and then its flag is cleared. Only if
    // native startup had been recorded does _cexit run, after which the startup state is set to
    // uninitialized and the started flag cleared. The shutdown flag is cleared last, and the
    // result is always 0.
    _exit_callback();
    s_exitCallbackFlag = false;
    if (s_nativeStartedFlag)
    {
      _cexit();
      __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
      s_nativeStartedFlag = false;
    }
    s_shutdownFlag = false;
    return 0;
  }

  [System.Security.SecurityCritical]
  [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
  [global::System.Runtime.ConstrainedExecution.PrePrepareMethod]
  internal static void OnUnloadEvent(object sender, global::System.EventArgs e) {
    // Two checks must pass. s_unloadArmed must be nonzero, and Interlocked.Exchange lets through
    // only the caller that saw the guard at 0. Even if several unload events arrive together, only
    // one runs the teardown until ResetUnloadGuard.
    if (s_unloadArmed != 0 && (System.Threading.Interlocked.Exchange(ref s_unloadGuard, 1) == 0))
    {
      // The decrement tells whether this was the last counted load. The app-exit callback runs
      // either way, but UninitializeModule runs only when the count reaches 0. For example, a
      // count of 2 drops to 1: the callback runs and the module is not uninitialized.
      bool bUninit = System.Threading.Interlocked.Decrement(ref s_uninitCount) == 0;
      InvokeAppExitCallback();
      if (bUninit)
        UninitializeModule();
    }
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
  internal static unsafe void RollbackLoad(global::b.LanguageSupport* @this, global::System.Exception innerException) {
    try
    {
      // Reverses the increment made in LoadNativeModule, using the same decrement, callback and
      // uninitialize sequence as OnUnloadEvent but without the arm/guard checks.
      bool bUninit = (System.Threading.Interlocked.Decrement(ref s_uninitCount) == 0);
      InvokeAppExitCallback();
      if (bUninit)
        UninitializeModule();
    }
    catch (global::System.Exception e64)
    {
      // ThrowNestedLoadFailure always throws. A failing rollback therefore leaves
      // LoadNativeModule's catch with the nested exception, and the ThrowModuleLoadFailure that
      // follows is not reached.
      ThrowNestedLoadFailure(innerException, e64);
    }
    catch
    {
      ThrowNestedLoadFailure(innerException, null);
    }
  }

  [System.Security.SecurityCritical]
  internal static unsafe global::b.LanguageSupport* CreateLoadHandle(global::b.LanguageSupport* @this) {
    // Must run before SetHandleMessage or GetHandleMessage touch this LanguageSupport, because
    // both convert the cell's value into a GCHandle. ReleaseLoadHandle is the matching release.
    AllocHandleMessage((global::MessageHandleCell*)@this);
    return @this;
  }

  [System.Security.SecurityCritical]
  internal static unsafe void ReleaseLoadHandle(global::b.LanguageSupport* @this) {
    // Frees the message handle and leaves the cell at 0.
    FreeHandleMessage((global::MessageHandleCell*)@this);
  }

  [System.Security.SecurityCritical]
  [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
  [System.Diagnostics.DebuggerStepThrough]
  internal static unsafe void LoadNativeModule(global::b.LanguageSupport* @this) {
    // Records whether s_uninitCount was incremented, so the catch blocks roll back only what was
    // actually counted.
    bool initedInitalizer = false;
    System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      // Generic message, used if DoInitialize fails before any later stage stores a more specific
      // one.
      SetHandleMessage((global::MessageHandleCell*)@this, "The C++ module failed to load.\n");
      System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
      // The try is empty and the work sits in finally. Inside a prepared constrained region, a
      // finally block is not interrupted by a thread abort, so the counter increment and the flag
      // always change together.
      try
      {
      }
      finally
      {
        System.Threading.Interlocked.Increment(ref s_uninitCount);
        initedInitalizer = true;
      }
      // Stages reached from here, such as InitializeAppDomain or RegisterUnloadEvents, may
      // overwrite the stored message.
      DoInitialize(@this);
    }
    catch (global::System.Exception e10)
    {
      if (initedInitalizer)
      {
        RollbackLoad(@this, e10);
      }
      // Reports whichever message was stored last. For example, if RegisterUnloadEvents stored its
      // text and the registration then threw, the load failure carries the text about unload-event
      // registration, with the cause as inner exception.
      ThrowModuleLoadFailure(GetHandleMessage((global::MessageHandleCell*)@this), e10);
    }
    catch
    {
      if (initedInitalizer)
      {
        RollbackLoad(@this, null);
      }
      ThrowModuleLoadFailure(GetHandleMessage((global::MessageHandleCell*)@this), null);
    }
  }

  [System.Security.SecuritySafeCritical]
  internal static unsafe string GetHandleMessage(global::MessageHandleCell* @this) {
    global::System.IntPtr pHandle = new global::System.IntPtr(*(long*)@this);

    global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)pHandle;
    // A string target is returned as is. A cell whose handle has no target yet returns null.
    return ((string)gch.Target);
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static unsafe global::MessageHandleCell* SetHandleMessage(global::MessageHandleCell* @this, string szMessage) {
    global::System.IntPtr pHandle = new global::System.IntPtr(*(long*)@this);

    global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)pHandle;
    gch.Target = szMessage;
    return @this;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static unsafe void FreeHandleMessage(global::MessageHandleCell* @this) {
    global::System.IntPtr pHandle = new global::System.IntPtr(*(long*)@this);

    global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)pHandle;
    gch.Free();

    *(long*)@this = 0L;
  }

  [System.Security.SecuritySafeCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static unsafe global::MessageHandleCell* AllocHandleMessage(global::MessageHandleCell* @this) {
    global::System.IntPtr pHandle = (global::System.IntPtr)global::System.Runtime.InteropServices.GCHandle.Alloc(null);

    *(long*)@this = pHandle.ToInt64();
    return @this;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static unsafe System.ValueType GetStoredValue() {
    // When s_storedHandle is set, a GCHandle is rebuilt from it and returned boxed as a ValueType.
    // The handle itself is returned, not its target. A null s_storedHandle gives null.
    if (s_storedHandle != null)
    {
      System.IntPtr pHandle = new System.IntPtr(s_storedHandle);
      return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(pHandle);
    }
    return null;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static unsafe void SetStoredValue(object value) {
    // s_storedHandle is cleared before StoreValue receives the new value.
    s_storedHandle = null;
    StoreValue(value);
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
  internal static bool HasStoredValue() {
    // The test is made against ReadStoredValue, not GetStoredValue.
    return ReadStoredValue() != null;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static void EnterRefScope() {
    // On first entry nothing is stored yet, so a fresh object is stored as a marker and the count
    // restarts at 0. Every entry then adds one. For example, an empty store becomes stored with
    // count 0→1; a second call finds the value and counts 2.
    if (!HasStoredValue())
    {
      SetStoredValue(new object());
      s_refCount = 0;
    }
    s_refCount++;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static void ExitRefScope() {
    // Each exit subtracts one, and the exit that reaches 0 clears the stored value. The next
    // EnterRefScope then stores a new marker. For example, 2→1 keeps the value and 1→0 clears it.
    s_refCount--;
    if (s_refCount == 0)
    {
      ClearStoredValue();
    }
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
  internal static bool EnterScopeChecked() {
    // Reports whether a value is stored after entering. The two _initatexit methods allocate their
    // lists only when this is true.
    EnterRefScope();
    return HasStoredValue();
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static void ExitScope() {
    ExitRefScope();
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static unsafe int _initatexit_m() {
    bool wasFetchedUninitData = true;
    int ret = 0;
    // The on-exit list is allocated only when a stored value is present after entering the scope.
    // The 256 unmanaged bytes hold 32 eight-byte function pointers, which is the capacity recorded
    // in s_exitListSize. Begin is kept encoded through EncodePointer. End starts equal to begin,
    // meaning the list is empty. The result is 1 on this path and 0 otherwise.
    if (EnterScopeChecked() == wasFetchedUninitData)
    {
      global::System.IntPtr begin = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
      s_onExitBegin = (delegate*<void>*)EncodePointer(begin.ToPointer());
      s_onExitEnd = s_onExitBegin;
      s_exitListSize = 32;
      ret = 1;
    }
    return ret;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static unsafe int _initatexit_app_domain() {
    bool wasFetchedUninitData = true;
    // Same allocation as _initatexit_m, for the app-domain list fields. Unlike that method, it
    // returns 1 even when nothing was allocated.
    if (EnterScopeChecked() == wasFetchedUninitData)
    {
      global::System.IntPtr begin = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
      __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(begin.ToPointer());
      __onexitend_app_domain = __onexitbegin_app_domain;
      __exit_list_size_app_domain = 32;
    }
    return 1;
  }

  [System.Diagnostics.DebuggerStepThrough]
  internal static global::System.ModuleHandle GetThisModuleHandle() {
    // Gets the handle of the module that defines ThisModule. ResolveMethodPointer resolves method
    // tokens against this module.
    return typeof(global::b.ThisModule).Module.ModuleHandle;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken) {
    global::System.IntPtr methodPointer;
    {
      // The incoming pointer value is a metadata method token, not an address. It is narrowed to
      // int and resolved in this module, and the resulting method's function pointer is returned
      // in its place. A token this module does not define makes ResolveMethodHandle throw.
      global::System.RuntimeMethodHandle runtimeMethodHandle = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken);
      methodPointer = runtimeMethodHandle.GetFunctionPointer();
    }
    return (delegate*<void*>)methodPointer.ToPointer();
  }
}

namespace Autodesk.Factory.AutoCAD.Models {
  [global::Autodesk.AutoCAD.Runtime.Wrapper("FactObject")]
  public partial class Object : global::Autodesk.AutoCAD.DatabaseServices.DBObject {
    /// <summary>
    /// The native pointer and the ownership flag go straight to the DBObject base. No extra state
    /// is set up here.
    /// </summary>
    internal Object(global::System.IntPtr unmanagedPointer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool autoDelete) : base(unmanagedPointer, autoDelete) { }

    public unsafe void AssertWriteEnabled() {
      // Goes through GetWriteEnabledImpObj, so a wrapper not open for write throws NotOpenForWrite
      // before the native assert runs. The two true arguments are passed as given.
      Module1.FactObject_AssertWrite((global::AcDbObject*)this.GetWriteEnabledImpObj(), true, true);
    }

    internal unsafe global::FactObject* GetReadEnabledImpObj() {
      // Every wrapper's read accessor has this shape. It checks the open mode on the managed side
      // and throws NotOpenForRead, so no native call is made on an object that cannot be read.
      // Only then is the native pointer fetched.
      if (!base.IsReadEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForRead);
      }
      return Module1.FactObject_(this);
    }

    internal unsafe global::FactObject* GetWriteEnabledImpObj() {
      // Write counterpart of the check above. Every property setter and mutating method in these
      // wrappers reaches native code only through this check.
      if (!base.IsWriteEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForWrite);
      }
      return Module1.FactObject_(this);
    }
  }

  [global::Autodesk.AutoCAD.Runtime.Wrapper("FactBasePoint")]
  public sealed class BasePoint : global::Autodesk.AutoCAD.DatabaseServices.DBPoint {
    /// <summary>
    /// Derives from DBPoint, not from Object, so it carries its own pair of open-mode accessors.
    /// </summary>
    internal BasePoint(global::System.IntPtr unmanagedPointer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool autoDelete) : base(unmanagedPointer, autoDelete) { }

    internal unsafe global::FactBasePoint* GetReadEnabledImpObj() {
      if (!base.IsReadEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForRead);
      }
      return Module1.FactBasePoint_(this);
    }

    internal unsafe global::FactBasePoint* GetWriteEnabledImpObj() {
      if (!base.IsWriteEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForWrite);
      }
      return Module1.FactBasePoint_(this);
    }

  }

  [global::Autodesk.AutoCAD.Runtime.Wrapper("FactResource")]
  public sealed partial class Resource : global::Autodesk.Factory.AutoCAD.Models.Object {
    internal Resource(global::System.IntPtr unmanagedPointer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool autoDelete) : base(unmanagedPointer, autoDelete) { }

    public unsafe double SetupCostRate {
      get {
        // Reads need read access and writes need write access. The double is passed to and from
        // the native object unchanged, with no range check on the managed side.
        return Module1.getSetupCostRate(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setSetupCostRate(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double ProcessingCostRate {
      get {
        return Module1.getProcessingCostRate(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setProcessingCostRate(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double IdleCostRate {
      get {
        return Module1.getIdleCostRate(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setIdleCostRate(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double EnergyConsumptionRate {
      get {
        return Module1.getEnergyConsumptionRate(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setEnergyConsumptionRate(this.GetWriteEnabledImpObj(), value);
      }
    }

    /// <summary>
    /// The same get/set pattern as the cost rates. Any bounds on a percentage would have to be
    /// enforced natively.
    /// </summary>
    public unsafe double PercentUptime {
      get {
        return Module1.getPercentUptime(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setPercentUptime(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe global::Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<Autodesk.Factory.AutoCAD.Models.Resource>[] Children {
      get {
        global::FactResource* pImpObj = this.GetReadEnabledImpObj();
        // Converts the native child collection into a typed ObjectId<Resource> array, passing the
        // resource's own object along to AsArray. There is no setter, so children are added one at
        // a time through AddChild.
        return global::ObjectIdCollection.AsArray<Autodesk.Factory.AutoCAD.Models.Resource>(Module1.getChildren(pImpObj), (global::AcDbObject*)pImpObj);
      }
    }

    public unsafe void AddChild(global::Autodesk.Factory.AutoCAD.Models.Resource factoryResource) {
      // A null child is rejected before either object is touched natively.
      if (factoryResource == null) {
        throw new global::System.ArgumentNullException("factoryResource");
      }
      // The child's write check runs before this object's. A child not open for write therefore
      // throws NotOpenForWrite even when this resource is open for write.
      global::FactResource* pResource = factoryResource.GetWriteEnabledImpObj();
      Module1.addResource(this.GetWriteEnabledImpObj(), pResource);
    }

    public unsafe global::Autodesk.AutoCAD.DatabaseServices.ObjectId[] Entities {
      get {
        global::FactResource* pImpObj = this.GetReadEnabledImpObj();
        // Returns plain ObjectIds rather than typed ones, since entities can be of any kind.
        return global::ObjectIdCollection.AsArray(Module1.getEntities(pImpObj), (global::AcDbObject*)pImpObj);
      }
      set {
        // The exception names "entities", not "value".
        if (value == null) {
          throw new global::System.ArgumentNullException("entities");
        }
        global::FactResource* pImpObj = this.GetWriteEnabledImpObj();
        // The setter writes through the entities accessor after a write check, while the getter
        // uses getEntities after a read check.
        global::ObjectIdCollection.FromArray(value, Module1.entities(pImpObj), (global::AcDbObject*)pImpObj);
      }
    }

    internal unsafe global::FactResource* GetReadEnabledImpObj() {
      if (!base.IsReadEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForRead);
      }
      return Module1.FactResource_(this);
    }

    internal unsafe global::FactResource* GetWriteEnabledImpObj() {
      if (!base.IsWriteEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForWrite);
      }
      return Module1.FactResource_(this);
    }

  }

  [global::Autodesk.AutoCAD.Runtime.Wrapper("FactProduct")]
  public sealed class Product : global::Autodesk.Factory.AutoCAD.Models.Object {
    internal Product(global::System.IntPtr unmanagedPointer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool autoDelete) : base(unmanagedPointer, autoDelete) { }

    public unsafe global::Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<Autodesk.Factory.AutoCAD.Models.Product>[] Children {
      get {
        global::FactProduct* pImpObj = this.GetReadEnabledImpObj();
        // Same conversion as Resource.Children, typed to ObjectId<Product>.
        return global::ObjectIdCollection.AsArray<Autodesk.Factory.AutoCAD.Models.Product>(Module1.getChildren(pImpObj), (global::AcDbObject*)pImpObj);
      }
    }

    public unsafe void AddChild(global::Autodesk.Factory.AutoCAD.Models.Product factoryProduct) {
      if (factoryProduct == null) {
        throw new global::System.ArgumentNullException("factoryProduct");
      }
      // As with Resource.AddChild, the child must be open for write and is checked first. The
      // native call here is addChild.
      global::FactProduct* pChild = factoryProduct.GetWriteEnabledImpObj();
      Module1.addChild(this.GetWriteEnabledImpObj(), pChild);
    }

    internal unsafe global::FactProduct* GetReadEnabledImpObj() {
      if (!base.IsReadEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForRead);
      }
      return Module1.FactProduct_(this);
    }

    internal unsafe global::FactProduct* GetWriteEnabledImpObj() {
      if (!base.IsWriteEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForWrite);
      }
      return Module1.FactProduct_(this);
    }

  }

  [global::Autodesk.AutoCAD.Runtime.Wrapper("FactOperation")]
  public sealed partial class Operation : global::Autodesk.Factory.AutoCAD.Models.Object {
    internal Operation(global::System.IntPtr unmanagedPointer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool autoDelete) : base(unmanagedPointer, autoDelete) { }

    /// <summary>
    /// Times are passed to and from the native object as plain doubles. No unit conversion or
    /// validation happens here.
    /// </summary>
    public unsafe double ProcessingTime {
      get {
        return Module1.getProcessingTime(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setProcessingTime(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double SetupTime {
      get {
        return Module1.getSetupTime(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setSetupTime(this.GetWriteEnabledImpObj(), value);
      }
    }

    /// <summary>
    /// Per-minute and per-day rates each have their own native getter and setter. The managed side
    /// does not convert one into the other.
    /// </summary>
    public unsafe double DesiredProductionRateUnitPerMin {
      get {
        return Module1.getDesProdUnitPerMin(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setDesProdUnitPerMin(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double DesiredProductionRateUnitPerDay {
      get {
        return Module1.getDesProdUnitPerDay(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setDesProdUnitPerDay(this.GetWriteEnabledImpObj(), value);
      }
    }

    /// <summary>
    /// Requires write access. Otherwise NotOpenForWrite is thrown before any native change.
    /// </summary>
    public unsafe void RemoveRootOperation() {
      Module1.removeRootOperation(this.GetWriteEnabledImpObj());
    }

    public unsafe global::Autodesk.Factory.AutoCAD.Models.OperationConnection NextOperation {
      get {
        // The native accessor is chosen by open mode. A write-enabled object uses nextOperation,
        // and any other object goes through the read check and getNextOperation. The connection
        // wrapper gets this Operation as owner. A closed object takes the read path and throws
        // NotOpenForRead.
        if (this.IsWriteEnabled) {
          return new global::Autodesk.Factory.AutoCAD.Models.OperationConnection(Module1.nextOperation(this.GetWriteEnabledImpObj()), this);
        }
        return new global::Autodesk.Factory.AutoCAD.Models.OperationConnection(Module1.getNextOperation(this.GetReadEnabledImpObj()), this);
      }
    }

    public unsafe global::Autodesk.Factory.AutoCAD.Models.OperationProduct InputProduct {
      get {
        // Same open-mode choice as NextOperation: inputProduct when open for write,
        // getInputProduct otherwise.
        if (this.IsWriteEnabled) {
          return new global::Autodesk.Factory.AutoCAD.Models.OperationProduct(Module1.inputProduct(this.GetWriteEnabledImpObj()), this);
        }
        return new global::Autodesk.Factory.AutoCAD.Models.OperationProduct(Module1.getInputProduct(this.GetReadEnabledImpObj()), this);
      }
    }

    public unsafe void AddInputProduct(int quantity) {
      // The quantity is passed unchecked, so zero or negative values reach native code as given.
      Module1.addInputProduct(this.GetWriteEnabledImpObj(), quantity);
    }

    internal unsafe global::FactOperation* GetReadEnabledImpObj() {
      if (!base.IsReadEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForRead);
      }
      return Module1.FactOperation_(this);
    }

    internal unsafe global::FactOperation* GetWriteEnabledImpObj() {
      if (!base.IsWriteEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForWrite);
      }
      return Module1.FactOperation_(this);
    }

  }

  [global::Autodesk.AutoCAD.Runtime.Wrapper("FactProcessProduct")]
  public sealed class ProcessProduct : global::Autodesk.Factory.AutoCAD.Models.Object {
    /// <summary>
    /// Built once in the constructor and returned by Children. Every call therefore sees the same
    /// ProcessProductRefs instance.
    /// </summary>
    readonly global::Autodesk.Factory.AutoCAD.Models.ProcessProductRefs m_children;

    internal ProcessProduct(global::System.IntPtr unmanagedPointer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool autoDelete) : base(unmanagedPointer, autoDelete) {
      // If constructing ProcessProductRefs throws, the finally block sees hookupDone still false.
      // It then disposes the base, so the half-built wrapper does not keep its native object, and
      // the exception still propagates. On success the flag is already set and the finally block
      // does nothing.
      bool hookupDone = false;
      try {
        this.m_children = new Autodesk.Factory.AutoCAD.Models.ProcessProductRefs(this);
        hookupDone = true;
      }
      finally {
        if (!hookupDone) {
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// An integer value passed straight through to and from the native object.
    /// </summary>
    public unsafe int Visibility {
      get {
        return Module1.getVisibility(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setVisibility(this.GetWriteEnabledImpObj(), value);
      }
    }

    public global::Autodesk.Factory.AutoCAD.Models.ProcessProductRefs Children {
      get {
        return this.m_children;
      }
    }

    internal unsafe global::FactProcessProduct* GetReadEnabledImpObj() {
      if (!base.IsReadEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForRead);
      }
      return Module1.FactProcessProduct_(this);
    }

    internal unsafe global::FactProcessProduct* GetWriteEnabledImpObj() {
      if (!base.IsWriteEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForWrite);
      }
      return Module1.FactProcessProduct_(this);
    }

  }

  [global::Autodesk.AutoCAD.Runtime.Wrapper("FactProcessOperator")]
  public sealed class ProcessOperator : global::Autodesk.Factory.AutoCAD.Models.Object {
    internal ProcessOperator(global::System.IntPtr unmanagedPointer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool autoDelete) : base(unmanagedPointer, autoDelete) { }

    public unsafe double CostRate {
      get {
        return Module1.getCostRate(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setCostRate(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double GradeLevel {
      get {
        return Module1.getGradeLevel(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setGradeLevel(this.GetWriteEnabledImpObj(), value);
      }
    }

    /// <summary>
    /// Uses the getPercentUptime/setPercentUptime names that Resource uses, called here with a
    /// FactProcessOperator pointer.
    /// </summary>
    public unsafe double PercentUptime {
      get {
        return Module1.getPercentUptime(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setPercentUptime(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double Speed {
      get {
        return Module1.getSpeed(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setSpeed(this.GetWriteEnabledImpObj(), value);
      }
    }

    internal unsafe global::FactProcessOperator* GetReadEnabledImpObj() {
      if (!base.IsReadEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForRead);
      }
      return Module1.FactProcessOperator_(this);
    }

    internal unsafe global::FactProcessOperator* GetWriteEnabledImpObj() {
      if (!base.IsWriteEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForWrite);
      }
      return Module1.FactProcessOperator_(this);
    }

  }

  [global::Autodesk.AutoCAD.Runtime.Wrapper("FactProcessStatisticalDistribution")]
  public sealed class ProcessStatisticalDistribution : global::Autodesk.Factory.AutoCAD.Models.Object {
    internal ProcessStatisticalDistribution(global::System.IntPtr unmanagedPointer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool autoDelete) : base(unmanagedPointer, autoDelete) { }

    /// <summary>
    /// Each statistic is stored separately through its own native accessor. This code neither
    /// derives one from another nor checks that Minimum ≤ Maximum.
    /// </summary>
    public unsafe double Mean {
      get {
        return Module1.getMean(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setMean(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double Minimum {
      get {
        return Module1.getMinimum(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setMinimum(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double Maximum {
      get {
        return Module1.getMaximum(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setMaximum(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double Median {
      get {
        return Module1.getMedian(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setMedian(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double Variance {
      get {
        return Module1.getVariance(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setVariance(this.GetWriteEnabledImpObj(), value);
      }
    }

    public unsafe double Mode {
      get {
        return Module1.getMode(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setMode(this.GetWriteEnabledImpObj(), value);
      }
    }

    /// <summary>
    /// Maps to the native getDeviation/setDeviation pair.
    /// </summary>
    public unsafe double StandardDeviation {
      get {
        return Module1.getDeviation(this.GetReadEnabledImpObj());
      }
      set {
        Module1.setDeviation(this.GetWriteEnabledImpObj(), value);
      }
    }

    internal unsafe global::FactProcessStatisticalDistribution* GetReadEnabledImpObj() {
      if (!base.IsReadEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForRead);
      }
      return Module1.FactProcessStatisticalDistribution_(this);
    }

    internal unsafe global::FactProcessStatisticalDistribution* GetWriteEnabledImpObj() {
      if (!base.IsWriteEnabled) {
        throw new global::Autodesk.AutoCAD.Runtime.Exception(global::Autodesk.AutoCAD.Runtime.ErrorStatus.NotOpenForWrite);
      }
      return Module1.FactProcessStatisticalDistribution_(this);
    }

  }

  internal static class FloatCollection {
    /// <summary>
    /// The count is read once and narrowed to int, then each index is read through
    /// FloatCollection_At. For example, a count of 3 reads indices 0, 1 and 2, and a count of 0
    /// yields an empty array.
    /// </summary>
    internal static unsafe float[] AsArray(global::Fact.FloatCollection* p, global::AcDbObject* o) {
      int count = (int)Module1.FloatCollection_Count(p, o);
      float[] ar = new float[count];

      for (int i = 0; i < count; ++i)
      {
        ar[i] = Module1.FloatCollection_At(p, o, (ulong)i);
      }
      return ar;
    }

    internal static unsafe void FromArray(System.Collections.Generic.IEnumerable<float> ar, global::Fact.FloatCollection* p, global::AcDbObject* o) {
      // The native collection is cleared first and then each value is appended in enumeration
      // order, so the result replaces the old contents instead of merging with them. An empty
      // sequence leaves the collection empty.
      Module1.FloatCollection_Clear(p, o);

      foreach (float i in ar)
      {
        Module1.FloatCollection_Add(p, o, i);
      }
    }
  }

}
