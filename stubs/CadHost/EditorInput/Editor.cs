// Stand-in for the host's editor: messages to standard output, prompts answered from the command line's input.
using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadHost;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK = 5100, None = 5000, Cancel = -5002, Error = -5001, Keyword = -5005 }

    public partial class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public partial class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }

    public partial class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public partial class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null) { Value = value; }
        public Point3d Value { get; }
    }

    public sealed partial class Editor
    {
        internal Editor(Document document) { Document = document; }

        public Document Document { get; }

        public void WriteMessage(string message) => Console.Write(message);

        public void WriteMessage(string message, params object[] parameter) => Console.Write(message, parameter);

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        /// <summary>Reads "x,y[,z]" or a keyword; Enter is None where allowed, end of input cancels, anything else asks again.
        /// A point given is shown to the rollover monitors attached to the document.</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            for (string line; (line = CommandLine.Prompt(options.Message)) != null;)
            {
                if (line.Length == 0 && options.AllowNone)
                    return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                var keyword = options.Keywords.Match(line.Trim());
                if (keyword != null) return new PromptPointResult(PromptStatus.Keyword, keyword.GlobalName);
                var parts = line.Split(',');
                // Only absolute "x,y" or "x,y,z" numbers in invariant culture count as a point
                // here, while AutoCAD's prompt also takes relative (@) and polar (distance<angle)
                // entry and points picked in the view.
                if (parts.Length >= 2 && parts.Length <= 3 && parts.All(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                {
                    var v = parts.Select(p => double.Parse(p, CultureInfo.InvariantCulture)).Concat(new[] { 0.0 }).ToArray();
                    var point = new Point3d(v[0], v[1], v[2]);
                    InputPoint.Monitor(Document, point);
                    return new PromptPointResult(PromptStatus.OK, point);
                }
                if (line.Length > 0) WriteMessage("\nInvalid point.\n");
            }
            return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
        }
    }
}
