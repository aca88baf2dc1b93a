// Stand-in for the host's console program (accoreconsole.exe: this program under that name, or given /i and /s): it
// opens a drawing, runs a script's lines on it as commands, and ends. Its -PUBLISH writes the 3D view file a publish
// sheet list names, in the stand-in's own format (see WriteViewFile).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace CadHost
{
    public static class ScriptConsole
    {
        static bool s_failed;

        /// <summary>Whether the program was started as the console: /i DRAWING /s SCRIPT.</summary>
        public static bool IsConsole(string[] args) => args.Any(a => a.Equals("/i", StringComparison.OrdinalIgnoreCase) || a.Equals("/s", StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Opens the drawing and runs the script: each line a command, the text after its first space the answer to the
        /// command's prompt. The exit code is 0 when each command ran, 1 otherwise (or when the drawing or script is missing).
        /// </summary>
        public static int Run(string[] args)
        {
            string drawing = Argument(args, "/i"), script = Argument(args, "/s");
            if (drawing == null || script == null || !File.Exists(drawing) || !File.Exists(script))
            {
                Console.WriteLine("; error: a drawing (/i) and a script (/s) are needed");
                return 1;
            }

            Host.AddCommand("FILEDIA", () => SetVariable("FILEDIA"));
            Host.AddCommand("-PUBLISH", Publish);
            Host.CommandFailed += () => s_failed = true;
            Application.DocumentManager.Open(drawing);
            foreach (string line in File.ReadAllLines(script).Where(l => l.Trim().Length > 0))
            {
                int space = line.Trim().IndexOf(' ');
                CommandLine.Enqueue(space < 0 ? new[] { line.Trim() } : new[] { line.Trim().Substring(0, space), line.Trim().Substring(space + 1) });
            }
            CommandLine.Input = TextReader.Null;
            for (string line; (line = Host.NextCommand()) != null;)
                Host.Run(line);
            return s_failed ? 1 : 0;
        }

        static string Argument(string[] args, string name)
        {
            int i = Array.FindIndex(args, a => a.Equals(name, StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        }

        static void SetVariable(string name)
        {
            string value = CommandLine.Prompt($"Enter new value for {name} <{Application.GetSystemVariable(name)}>: ");
            if (!string.IsNullOrEmpty(value)) Application.SetSystemVariable(name, value);
        }

        /// <summary>
        /// Reads the publish sheet list (sections [Sheet:NAME] with Drawing= and Layout=, and [Target] with File=) and
        /// writes the target's 3D view file of its model space sheets; a list without a target file or sheets fails.
        /// </summary>
        static void Publish()
        {
            string listFile = CommandLine.Prompt("Enter name of sheet list: ");
            var sections = new List<(string Name, Dictionary<string, string> Values)>();
            foreach (string raw in File.ReadAllLines(listFile))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) sections.Add((line.Substring(1, line.Length - 2), new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)));
                else if (sections.Count > 0 && line.Contains("=")) sections[sections.Count - 1].Values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }

            string target = sections.Where(s => s.Name == "Target").Select(s => s.Values.TryGetValue("File", out var f) ? f : null).FirstOrDefault();
            var sheets = sections.Where(s => s.Name.StartsWith("Sheet:") && s.Values.ContainsKey("Drawing")).ToList();
            if (string.IsNullOrEmpty(target) || sheets.Count == 0)
                throw new InvalidOperationException("the sheet list names no target file or no sheet");

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
            using (var writer = new StreamWriter(target))
            {
                writer.WriteLine("# CadHost 3D view file: per sheet, its drawing's model space entities (type, handle, extents min and max)");
                foreach (var (name, values) in sheets)
                    WriteViewFile(writer, name.Substring("Sheet:".Length), values["Drawing"]);
            }
            Console.WriteLine("Publish of " + sheets.Count + " sheet(s) to " + target + " done.");
        }

        /// <summary>A sheet of the view file: "sheet NAME DRAWING", then "entity TYPE HANDLE MIN MAX" for each model space entity (without extents, "-").</summary>
        static void WriteViewFile(StreamWriter writer, string sheetName, string drawing)
        {
            Document active = Application.DocumentManager.MdiActiveDocument;
            bool isActive = active != null && string.Equals(Path.GetFullPath(active.Name), Path.GetFullPath(drawing), StringComparison.OrdinalIgnoreCase);
            Database db = isActive ? active.Database : new Database(false, true);
            if (!isActive) db.ReadDwgFile(drawing, FileOpenMode.OpenForReadAndAllShare, false, null);

            writer.WriteLine("sheet " + sheetName + " " + drawing);
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId id in modelSpace)
                {
                    var entity = (Entity)transaction.GetObject(id, OpenMode.ForRead);
                    var bounds = entity.Bounds;
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "entity {0} {1} {2}", entity.GetType().Name, id.Handle,
                        bounds.HasValue ? Point(bounds.Value.MinPoint) + " " + Point(bounds.Value.MaxPoint) : "-"));
                }
                transaction.Commit();
            }
        }

        static string Point(Autodesk.AutoCAD.Geometry.Point3d p) => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", p.X, p.Y, p.Z);
    }
}
