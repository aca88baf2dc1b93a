/*
 * Exposes host calls behind pointer-shaped signatures for three areas: the tool palette manager
 * and its groups, the rollover tooltip point monitor, and input point queries. Each method finds
 * the host's record for the pointer (At, Current) or registers one (Put), then forwards the call.
 * Int flags become bools by comparing them with zero. The monitor is built and registered first,
 * then attached to a document and given handlers. Each handler's result becomes the tooltip text
 * handed back to the host.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.EditorExtension;
using CadHost;

namespace Autodesk.Factory.AutoCAD
{
    /// <summary>
    /// The calls into the host's native side. Each hands on to the host's own record behind the
    /// pointer; the types of this assembly (the managed monitor and its event arguments) are joined
    /// to the host here.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        #region Tool palettes
        internal static ToolPaletteManager AcTcUiGetManager() => ToolPaletteManager.Current;

        internal static int GetToolPaletteWindowVisibility(ToolPaletteManager manager) => manager.WindowVisibility;

        internal static void SetToolPaletteWindowVisibility(ToolPaletteManager manager, int visible) => manager.WindowVisibility = visible;

        internal static ToolPaletteSet GetToolPaletteSet(ToolPaletteManager manager) => manager.ToolPaletteSet;

        /// <summary>
        /// Any nonzero create counts as true; for example, 2 asks for the group to be created.
        /// </summary>
        internal static CAcTcUiToolPaletteGroup* GetToolPaletteGroup(ToolPaletteSet set, int create) => set.GetGroup(create != 0);

        internal static CAcTcUiToolPaletteGroup* ConstructToolPaletteGroup(CAcTcUiToolPaletteGroup* p) => ToolPaletteGroup.Construct(p);

        /// <summary>
        /// The name is read as a null-terminated char string and copied into a managed string
        /// before it is set.
        /// </summary>
        internal static void SetToolPaletteGroupName(CAcTcUiToolPaletteGroup* group, char* name) => ToolPaletteGroup.At(group).Name = new string(name);

        internal static void AddToolPaletteGroup(CAcTcUiToolPaletteGroup* parent, CAcTcUiToolPaletteGroup* group) => ToolPaletteGroup.At(parent).Add(group);

        /// <summary>
        /// The name is copied the same way, and recursive is passed on as true when nonzero.
        /// </summary>
        internal static CAcTcUiToolPaletteGroup* FindToolPaletteGroup(CAcTcUiToolPaletteGroup* parent, char* name, int recursive) =>
            ToolPaletteGroup.At(parent).Find(new string(name), recursive != 0);

        internal static void DeleteToolPaletteGroup(CAcTcUiToolPaletteGroup* parent, CAcTcUiToolPaletteGroup* group) => ToolPaletteGroup.At(parent).Delete(group);
        #endregion

        #region Rollover point monitor
        /// <summary>
        /// Registers a new managed monitor for the editor under the pointer p and returns the
        /// pointer that Put gives back.
        /// </summary>
        internal static AcMgRolloverPointMonitor* ConstructRolloverPointMonitor(AcMgRolloverPointMonitor* p, Editor editor) =>
            (AcMgRolloverPointMonitor*)NativeObjects.Put((IntPtr)p, new RolloverToolTipPointMonitor(editor));

        internal static void AttachRolloverToolTipPointMonitor(AcApDocument* document, AcEdRolloverToolTipPointMonitor* monitor) =>
            RolloverToolTipPointMonitor.Attach(document, monitor);

        internal static void DetachRolloverToolTipPointMonitor(AcApDocument* document, AcEdRolloverToolTipPointMonitor* monitor) =>
            RolloverToolTipPointMonitor.Detach(document, monitor);

        /// <summary>The handler gets the input point wrapped in event arguments; the tooltip it sets goes
        /// back to the host unless it skipped the result.</summary>
        internal static void AddRolloverPointMonitorHandler(AcMgRolloverPointMonitor* monitor, RolloverPointMonitorEventHandler handler)
        {
            // Looks up the record by the same monitor pointer, cast to the tooltip monitor type.
            var native = RolloverToolTipPointMonitor.At((AcEdRolloverToolTipPointMonitor*)monitor);
            // Each call adds a separate entry, so adding the same handler twice runs it twice for
            // one input point.
            native.Handlers.Add(inputPoint =>
            {
                // The arguments wrap the input point pointer and are disposed when this block
                // ends. The tooltip text is therefore read before disposal.
                using (var e = new RolloverPointMonitorEventArgs((AcEdInputPoint*)inputPoint))
                {
                    handler(native.Editor, e);
                    // A skipped result gives null; otherwise the handler's tooltip text, which may
                    // itself be null, goes back.
                    return e.Result.Skipped ? null : e.ToolTipText;
                }
            });
        }
        #endregion

        #region Input point
        internal static bool InputPointComputed(AcEdInputPoint* p) => InputPoint.At(p).PointComputed;

        /// <summary>
        /// The history value is cast to int.
        /// </summary>
        internal static int InputPointHistory(AcEdInputPoint* p) => (int)InputPoint.At(p).History;

        internal static ObjectSnapMasks InputPointObjectSnapMask(AcEdInputPoint* p) => InputPoint.At(p).ObjectSnapMask;

        internal static ObjectSnapMasks InputPointObjectSnapOverrides(AcEdInputPoint* p) => InputPoint.At(p).ObjectSnapOverrides;

        internal static char* InputPointToolTipString(AcEdInputPoint* p) => InputPoint.At(p).ToolTipString;

        internal static IntPtr[] InputPointCustomObjectSnapModes(AcEdInputPoint* p) => InputPoint.At(p).CustomObjectSnapModes;

        internal static IntPtr[] InputPointCustomObjectSnapOverrides(AcEdInputPoint* p) => InputPoint.At(p).CustomObjectSnapOverrides;

        /// <summary>
        /// The draw context is handed back as an untyped pointer.
        /// </summary>
        internal static void* InputPointDrawContext(AcEdInputPoint* p) => (void*)InputPoint.At(p).DrawContext;

        internal static Autodesk.AutoCAD.DatabaseServices.FullSubentityPath[] InputPointPickedEntities(AcEdInputPoint* p) => InputPoint.At(p).PickedEntities;
        #endregion
    }
}
