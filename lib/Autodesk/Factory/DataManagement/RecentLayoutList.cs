/*
 * Keeps one shared list in memory that Load fills from a text file of one path per line and each
 * InsertLayout writes back whole, so Load has to run first or the earlier entries are lost.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Factory.DataManagement
{
    /// <summary>The layout data files the user worked on last, newest first (at most ten), kept in the user's folder.</summary>
    public sealed class RecentLayoutList
    {
        const int Capacity = 10;
        readonly List<string> m_layouts = new List<string>();

        public static RecentLayoutList Instance { get; } = new RecentLayoutList();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Factory", "RecentLayouts.txt");

        public IReadOnlyList<string> Layouts => m_layouts;

        public void Load()
        {
            m_layouts.Clear();
            // Blank lines are dropped before the cap, so a file of twelve lines with two blank
            // ones still gives ten paths.
            if (File.Exists(FilePath)) m_layouts.AddRange(File.ReadAllLines(FilePath).Where(line => line.Length > 0).Take(Capacity));
        }

        public void InsertLayout(string layoutPath)
        {
            // Paths that differ only in case count as one, so a path already listed moves to the
            // front and the count stays the same.
            m_layouts.RemoveAll(path => string.Equals(path, layoutPath, StringComparison.OrdinalIgnoreCase));
            m_layouts.Insert(0, layoutPath);
            if (m_layouts.Count > Capacity) m_layouts.RemoveRange(Capacity, m_layouts.Count - Capacity);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, m_layouts);
        }
    }
}
