/*
 * Manages tool palette groups and the tool palette window through native calls. Each call starts
 * from the global tool palette manager returned by AcTcUiGetManager. Groups are found or deleted
 * by name within group 1 of that manager's palette set. New groups are allocated, constructed,
 * named and then added under a parent group. Window visibility is read and written as an integer
 * flag.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using System.Runtime.InteropServices;

namespace Autodesk.Factory.AutoCAD.ToolPaletteExtension
{
    ///<summary>
    /// 
    /// Класс представляет основные способы управления панелью Инструментов.
    /// 
    ///</summary>
    #pragma warning disable CA1060

    public class AcTcUiManager : IDisposable
    {
        public AcTcUiManager()
        {

        }

        public unsafe bool ToolPaletteWindowVisibility
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => NativeMethods.GetToolPaletteWindowVisibility(NativeMethods.AcTcUiGetManager()) == 1;
            [param: MarshalAs(UnmanagedType.U1)]
            set => NativeMethods.SetToolPaletteWindowVisibility(NativeMethods.AcTcUiGetManager(), value ? 1 : 0);
        }


        private unsafe CAcTcUiToolPaletteGroup* CreateNewGroup(char* name, CAcTcUiToolPaletteGroup* parentGroup)
        {
            // Without a parent there is nowhere to add the group, so null is returned before
            // anything is allocated.
            if (null == parentGroup)
                return null;

            CAcTcUiToolPaletteGroup* pTmp =
                    AsdkMemoryManagement.Allocate<CAcTcUiToolPaletteGroup>();
            CAcTcUiToolPaletteGroup* pNewGroup;
            // If the native constructor throws, the raw block is freed before the exception is
            // rethrown; a null allocation gives a null group.
            try
            {
                pNewGroup = null != pTmp ?
                        NativeMethods.ConstructToolPaletteGroup(pTmp) : null;
            }
            catch (System.Exception)
            {
                AsdkMemoryManagement.Free(pTmp);
                throw;
            }
            // Set the group name
            NativeMethods.SetToolPaletteGroupName(pNewGroup, name);
            // Add the new group to the parent, this will create the
            // group in the UI when it is added
            NativeMethods.AddToolPaletteGroup(parentGroup, pNewGroup);
            return pNewGroup;
        }

        private unsafe CAcTcUiToolPaletteGroup* FindGroup(char* name) =>
                NativeMethods.FindToolPaletteGroup(
                    NativeMethods.GetToolPaletteGroup(NativeMethods.GetToolPaletteSet(NativeMethods.AcTcUiGetManager()), 1),
                    name, 1);

        unsafe void DeleteGroupInternal(char* name)
        {
            // The lookup uses group 1 of the palette set and passes 1 as the search's last
            // argument, the same values FindGroup uses.
            CAcTcUiToolPaletteGroup* pPalette =
                NativeMethods.GetToolPaletteGroup(NativeMethods.GetToolPaletteSet(NativeMethods.AcTcUiGetManager()), 1);
            CAcTcUiToolPaletteGroup* pToolPaletteGroup =
                NativeMethods.FindToolPaletteGroup(pPalette, name, 1);
            // A name that is not found leaves the palettes unchanged.
            if (pToolPaletteGroup != null)
            {
                NativeMethods.DeleteToolPaletteGroup(pPalette, pToolPaletteGroup);
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        #region IDisposable Members
        protected virtual void
        Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Members

    }
}
