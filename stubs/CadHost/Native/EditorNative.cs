// Stand-in for the host's native side reached through pointers (input points, rollover monitors, documents):
// pointee types and the records kept behind them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Runtime
{
    public struct AcApDocument { long data; }
    public struct AcEdInputPoint { long data; }
    public struct AcEdRolloverToolTipPointMonitor { long data; }
}

namespace CadHost
{
    /// <summary>The input point of a prompt's answer, as the point monitors see it.</summary>
    public sealed unsafe class InputPoint
    {
        IntPtr m_toolTip = Marshal.StringToHGlobalUni("");

        InputPoint(FullSubentityPath[] picked) { PickedEntities = picked; }

        public bool PointComputed => true;
        public PointHistoryBits History => PointHistoryBits.FromKeyboard;
        public ObjectSnapMasks ObjectSnapMask => ObjectSnapMasks.None;
        public ObjectSnapMasks ObjectSnapOverrides => ObjectSnapMasks.None;
        public IntPtr[] CustomObjectSnapModes { get; } = new IntPtr[0];
        public IntPtr[] CustomObjectSnapOverrides { get; } = new IntPtr[0];
        public IntPtr DrawContext => IntPtr.Zero;
        /// <summary>The entities of the current space under the point.</summary>
        public FullSubentityPath[] PickedEntities { get; }
        /// <summary>The tooltip built so far by the monitors (native text).</summary>
        public char* ToolTipString => (char*)m_toolTip;

        public static InputPoint At(AcEdInputPoint* p) => NativeObjects.Get<InputPoint>((IntPtr)p);

        void SetToolTip(string text)
        {
            Marshal.FreeHGlobal(m_toolTip);
            m_toolTip = text == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(text);
        }

        /// <summary>Shows the point to the document's rollover monitors; each tooltip given is added to the point's.</summary>
        internal static void Monitor(Document document, Point3d point)
        {
            const double aperture = 1e-6;
            var db = document.Database;
            var space = (BlockTableRecord)db.Find(db.CurrentSpaceId);
            var picked = space.m_entities.Select(db.Find).OfType<Entity>().Where(e => !e.IsErased)
                .Where(e => e.Read(() => e.Bounds) is Extents3d x
                    && x.MinPoint.X - aperture <= point.X && point.X <= x.MaxPoint.X + aperture
                    && x.MinPoint.Y - aperture <= point.Y && point.Y <= x.MaxPoint.Y + aperture
                    && x.MinPoint.Z - aperture <= point.Z && point.Z <= x.MaxPoint.Z + aperture)
                .Select(e => new FullSubentityPath(new[] { e.ObjectId })).ToArray();
            var record = new InputPoint(picked);
            var p = NativeObjects.Add(record);
            try
            {
                var tips = new List<string>();
                foreach (var m in document.RolloverMonitors.ToList())
                    foreach (var handler in NativeObjects.Get<RolloverToolTipPointMonitor>(m).Handlers.ToList())
                    {
                        var tip = handler(p);
                        if (!string.IsNullOrEmpty(tip)) { tips.Add(tip); record.SetToolTip(string.Join("\n", tips)); }
                    }
            }
            finally
            {
                record.SetToolTip(null);
                NativeObjects.Remove(p);
            }
        }
    }

    /// <summary>A rollover tooltip monitor: its handlers get the input point's handle and may give a tooltip.</summary>
    public sealed unsafe class RolloverToolTipPointMonitor
    {
        public RolloverToolTipPointMonitor(Editor editor) { Editor = editor; }

        public Editor Editor { get; }
        public List<Func<IntPtr, string>> Handlers { get; } = new List<Func<IntPtr, string>>();

        public static RolloverToolTipPointMonitor At(AcEdRolloverToolTipPointMonitor* p) => NativeObjects.Get<RolloverToolTipPointMonitor>((IntPtr)p);

        public static void Attach(AcApDocument* document, AcEdRolloverToolTipPointMonitor* monitor) =>
            NativeObjects.Get<Document>((IntPtr)document).RolloverMonitors.Add((IntPtr)monitor);

        public static void Detach(AcApDocument* document, AcEdRolloverToolTipPointMonitor* monitor) =>
            NativeObjects.Get<Document>((IntPtr)document)?.RolloverMonitors.Remove((IntPtr)monitor);
    }
}
