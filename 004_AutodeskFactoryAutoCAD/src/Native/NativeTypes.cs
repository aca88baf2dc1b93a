// The native types of part 004 as the wrappers see them: opaque handles (never dereferenced) to records
// kept in the host stand-in's NativeObjects, and the few cells the module code reads as raw memory.
using System;

internal struct AcRxObject { }
internal struct AcDbObject { }
internal struct AcDbDatabase { }
internal struct AcDbDwgFiler { }
internal struct AcDbExtents { }
internal struct AcDbPoint { }
internal struct AcDbXrefFileLocker { }
internal struct AcGiViewportDraw { }
internal struct AcMgObjectFactoryBase { }
internal struct AcGiDrawable { internal enum DrawableType { kGeometry, kDistantLight, kPointLight, kSpotLight } }
/// <summary>An id array held by a record.</summary>
internal struct AcDbObjectIdArray { }

internal struct FactObject { }
internal struct FactObjectTree { }
internal struct FactContainer { }
internal struct FactBasePoint { }
internal struct FactResource { }
internal struct FactProduct { }
internal struct FactOperation { }
internal struct FactProcessProduct { }
internal struct FactProcessProductRef { }
internal struct FactProcessOperator { }
internal struct FactProcessStatisticalDistribution { }
internal struct FactProcessStation { }
internal struct FactProcessStationConnection { }
internal struct FactProcessStationOperation { }
internal struct FactProcessOperation { }
internal struct FactProcessOperationConnection { }
internal struct FactProcessTask { }
internal struct FactoryDwgFilerHandler { }

/// <summary>Cells holding a GCHandle in their first 8 bytes.</summary>
internal struct GcHandleCell { long m_handle; }
internal struct GcHandleCellAlt { long m_handle; }
internal struct FilerHandleCell { long m_handle; }
internal struct MessageHandleCell { long m_handle; }
/// <summary>A 24-byte block: a buffer and its used and reserved ends.</summary>
internal struct NativeBlock24 { internal IntPtr Begin, End, Capacity; }

namespace std
{
    internal struct NativeBufferOwner { IntPtr m_block; }
    internal struct NativeVectorBuffer { }
    internal struct NativeStringValue { internal struct NativeStringBuffer { } }
}

namespace Fact
{
    internal struct FloatCollection { }
    internal struct OperationProduct { }
    internal struct OperationConnection { }
    /// <summary>Same numbers as Autodesk.Factory.AutoCAD.Models.ConnectionMode.</summary>
    internal enum ConnectionPathMode { Direct, Path, Network, Polyline, ExplicitPath, ExplictIDCollection }
}

namespace Acad
{
    internal enum ErrorStatus { eOk = 0, eFileNotFound, eFileAccessErr }
}

namespace b
{
    internal class ModuleLoadException : Exception
    {
        internal ModuleLoadException(string message) : base(message) { }
        internal ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    internal sealed class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException) { NestedException = nestedException; }

        internal Exception NestedException { get; }
    }

    /// <summary>Runs the module's handlers when the app domain unloads or the process exits.</summary>
    internal sealed class ModuleUninitializer
    {
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        internal void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
    }

    internal enum Progress { NotStarted, Started, Finished }

    /// <summary>The load handle: a message cell naming the load stage under way.</summary>
    internal struct LanguageSupport { long m_message; }

    internal static class ThisModule { }
}
