/*
 * Declares a COM interop view of a drawing document with save, save-as and activate calls. Each
 * member is bound by its DispId, so those numbers, not the declaration order, must match the COM
 * type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Interop
{
    [ComImport]
    [TypeIdentifier("7F63D215-73CE-4BC0-80EA-83EBC7CFF905", "Autodesk.AutoCAD.Interop.IAcadDocument")]
    [Guid("7F63D215-73CE-4BC0-80EA-83EBC7CFF905")]
    public interface IAcadDocument : Autodesk.AutoCAD.Interop.Common.IAcadDatabase
    {
        [DispId(47)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save();

        /// <summary>
        /// The optional parameters marshal as VARIANTs and may be omitted by callers.
        /// </summary>
        [DispId(48)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SaveAs(
            [In, MarshalAs(UnmanagedType.BStr)] string FullFileName,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] object SaveAsType,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] object vSecurityParams);

        [DispId(57)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Activate();
    }
}
