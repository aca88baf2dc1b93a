// Stand-in for the host's native tool-palette manager: the palette window's visibility and palette groups kept by name.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Runtime
{
    public struct CAcTcUiToolPaletteGroup { long data; }
}

namespace CadHost
{
    public sealed class ToolPaletteManager
    {
        public static ToolPaletteManager Current { get; } = new ToolPaletteManager();

        /// <summary>1 when the tool palette window is shown, 0 when hidden.</summary>
        public int WindowVisibility { get; set; }
        public ToolPaletteSet ToolPaletteSet { get; } = new ToolPaletteSet();
    }

    public sealed unsafe class ToolPaletteSet
    {
        CAcTcUiToolPaletteGroup* m_group;

        /// <summary>The set's top group, made on first request when create is set.</summary>
        public CAcTcUiToolPaletteGroup* GetGroup(bool create)
        {
            if (m_group == null && create)
                m_group = ToolPaletteGroup.Construct(AsdkMemoryManagement.Allocate<CAcTcUiToolPaletteGroup>());
            return m_group;
        }
    }

    public sealed unsafe class ToolPaletteGroup
    {
        readonly List<IntPtr> m_groups = new List<IntPtr>();

        public string Name { get; set; }

        public static ToolPaletteGroup At(CAcTcUiToolPaletteGroup* p) => NativeObjects.Get<ToolPaletteGroup>((IntPtr)p);

        /// <summary>Builds a group in the memory given.</summary>
        public static CAcTcUiToolPaletteGroup* Construct(CAcTcUiToolPaletteGroup* p) =>
            (CAcTcUiToolPaletteGroup*)NativeObjects.Put((IntPtr)p, new ToolPaletteGroup());

        public void Add(CAcTcUiToolPaletteGroup* group) => m_groups.Add((IntPtr)group);

        /// <summary>The child group with the name, searching the children's groups too when recursive.</summary>
        public CAcTcUiToolPaletteGroup* Find(string name, bool recursive)
        {
            foreach (var g in m_groups)
            {
                var group = (CAcTcUiToolPaletteGroup*)g;
                if (string.Equals(At(group).Name, name, StringComparison.OrdinalIgnoreCase)) return group;
                var found = recursive ? At(group).Find(name, true) : null;
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Removes the child group and destroys it.</summary>
        public void Delete(CAcTcUiToolPaletteGroup* group)
        {
            m_groups.Remove((IntPtr)group);
            AsdkMemoryManagement.Free(group);
        }
    }
}
