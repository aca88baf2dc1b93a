/*
 * Declares fixed-size, opaque value types that let managed code hold, copy and pass native C++
 * objects without seeing their fields, plus two public event-handler delegates. Each struct gets
 * its byte size from its StructLayout Size and marks itself as a native C++ class; its single
 * private field only sets alignment. Code that uses these types can move them as raw memory of the
 * right size, and only native code reads their contents.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.Factory.AutoCAD.DatabaseExtension;
using Autodesk.Factory.AutoCAD.EditorExtension;

/// <summary>
/// Size = 16 fixes the footprint at 16 bytes whatever the field holds, so copies and pointer
/// arithmetic match the native size; the int field gives 4-byte alignment, and UnsafeValueType
/// marks a buffer that could overrun, asking the runtime to guard it on the stack.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct _GUID
{
  private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
[UnsafeValueType]
internal struct _IMAGE_DOS_HEADER
{
  private short data;
}

/// <summary>
/// Without UnsafeValueType this gets no overrun guard; the long field raises alignment to 8 bytes
/// inside the 40.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct __s_GUID
{
  private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct _s__CatchableType
{
  private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct _s__RTTIBaseClassDescriptor2
{
  private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct _s__RTTIClassHierarchyDescriptor
{
  private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct _s__RTTICompleteObjectLocator2
{
  private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct _s__ThrowInfo
{
  private int data;
}

/// <summary>
/// At 8 bytes the one long fills the whole struct, so size and alignment are both 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CookieHandle
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ResourceToken
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Timestamp
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct OffsetRecord
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct Checksum
{
  private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ProcessIdentifier
{
  private long data;
}

namespace b
{
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct LanguageSupport
  {
    private long data;
  }
}

namespace ATL
{
  /// <summary>
  /// 96 bytes with 8-byte alignment; nothing managed reads inside it.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 96)]
  [NativeCppClass]
  internal struct CAtlBaseModule
  {
    private long data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 72)]
  [NativeCppClass]
  internal struct CAtlComModule
  {
    private long data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct ModuleHandle
  {
    private long data;
  }

  [StructLayout(LayoutKind.Sequential, Size = 64)]
  [NativeCppClass]
  internal struct _ATL_OBJMAP_ENTRY110
  {
    private long data;
  }
}

namespace Autodesk.Factory.AutoCAD.DatabaseExtension
{
  [StructLayout(LayoutKind.Sequential, Size = 80)]
  [NativeCppClass]
  internal struct AcMgTransactionReactor
  {
    private long data;
  }

  /// <summary>
  /// Follows the usual (sender, args) event pattern, so handlers receive the raising object and a
  /// TransactionEventArgs.
  /// </summary>
  public delegate void TransactionEventHandler(
    object sender,
    TransactionEventArgs e);
}

namespace Autodesk.Factory.AutoCAD.EditorExtension
{
  [StructLayout(LayoutKind.Sequential, Size = 32)]
  [NativeCppClass]
  internal struct AcMgRolloverPointMonitor
  {
    private long data;
  }

  /// <summary>
  /// Same pattern, carrying RolloverPointMonitorEventArgs.
  /// </summary>
  public delegate void RolloverPointMonitorEventHandler(
    object sender,
    RolloverPointMonitorEventArgs e);
}

namespace std
{
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct ErrorCode
  {
    private long data;
  }
}
