// Stand-in for the host's editor (part 001's placing and editing of assets): a jig's angle, file names and strings read
// from the command line, the view's screen points; a document's current view and read-only state.
using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using CadHost;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum CursorType { NotSpecified = 0, RubberBand }

    public partial class PromptKeywordOptions
    {
        /// <summary>Whether text other than a keyword is taken (the stand-in takes keywords only).</summary>
        public bool AllowArbitraryInput { get; set; }
    }

    public partial class JigPromptAngleOptions : JigPromptOptions
    {
        double? m_defaultValue;

        public JigPromptAngleOptions(string message) : base(message) { }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public CursorType Cursor { get; set; }

        /// <summary>The angle (radians) Enter gives, once set.</summary>
        public double DefaultValue { get => m_defaultValue ?? 0; set => m_defaultValue = value; }

        internal bool HasDefaultValue => m_defaultValue.HasValue;
    }

    public partial class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value) : base(status, null) { Value = value; }
        public double Value { get; }
    }

    public partial class JigPrompts
    {
        /// <summary>Reads an angle: a number of degrees, or with a base point "x,y[,z]" (the angle from the base point to
        /// it); the value is in radians. Enter gives the default value if one is set, else None where allowed; end of input cancels.</summary>
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            var result = Angle(options);
            Last = result;
            return result;
        }

        static PromptDoubleResult Angle(JigPromptAngleOptions options)
        {
            for (string line; (line = CommandLine.Prompt(options.Shown)) != null;)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    if (options.HasDefaultValue) return new PromptDoubleResult(PromptStatus.OK, options.DefaultValue);
                    if ((options.UserInputControls & UserInputControls.NullResponseAccepted) != 0) return new PromptDoubleResult(PromptStatus.None, 0);
                    continue;
                }
                if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var degrees))
                    return new PromptDoubleResult(PromptStatus.OK, degrees * Math.PI / 180);
                var parts = line.Split(',');
                if (options.UseBasePoint && parts.Length >= 2 && parts.Length <= 3 && parts.All(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                {
                    var v = parts.Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                    var angle = Math.Atan2(v[1] - options.BasePoint.Y, v[0] - options.BasePoint.X);
                    return new PromptDoubleResult(PromptStatus.OK, angle < 0 ? angle + 2 * Math.PI : angle);
                }
                Console.Write("\nInvalid angle.\n");
            }
            return new PromptDoubleResult(PromptStatus.Cancel, 0);
        }
    }

    public partial class PromptFileNameResult : PromptResult
    {
        internal PromptFileNameResult(PromptStatus status, string fileName) : base(status, fileName) { }
    }

    /// <summary>A file name prompt; the stand-in has no file dialog, so the name is always asked on the command line.</summary>
    public abstract partial class PromptFileOptions : PromptOptions
    {
        protected PromptFileOptions(string message) : base(message) { }
        public string DialogCaption { get; set; }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public bool PreferCommandLine { get; set; }
    }

    public partial class PromptOpenFileOptions : PromptFileOptions
    {
        public PromptOpenFileOptions(string message) : base(message) { }
        public int FilterIndex { get; set; }
    }

    public partial class PromptSaveFileOptions : PromptFileOptions
    {
        public PromptSaveFileOptions(string message) : base(message) { }
        public string InitialFileName { get; set; }
    }

    public partial class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }

        /// <summary>Whether a space is part of the text; otherwise it ends the input.</summary>
        public bool AllowSpaces { get; set; }

        public bool UseDefaultValue { get; set; }
    }

    public sealed partial class Editor
    {
        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options) => FileName(options);

        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions options) => FileName(options);

        /// <summary>Reads a file name (quotes around it dropped); Enter is None, end of input cancels.</summary>
        static PromptFileNameResult FileName(PromptFileOptions options)
        {
            var line = CommandLine.Prompt(options.Message);
            if (line == null) return new PromptFileNameResult(PromptStatus.Cancel, null);
            line = line.Trim().Trim('"');
            return line.Length == 0 ? new PromptFileNameResult(PromptStatus.None, null) : new PromptFileNameResult(PromptStatus.OK, line);
        }

        /// <summary>Reads text (Enter gives the empty text); without spaces allowed, the text ends at the first space.
        /// End of input cancels.</summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            var line = CommandLine.Prompt(options.Message);
            if (line == null) return new PromptResult(PromptStatus.Cancel, null);
            return new PromptResult(PromptStatus.OK, options.AllowSpaces ? line : line.TrimStart().Split(' ')[0]);
        }

        /// <summary>The screen point of a drawing point in the stand-in's plan view (see PointToWorld).</summary>
        public System.Windows.Point PointToScreen(Point3d pt, int viewportNumber) => new System.Windows.Point(pt.X, -pt.Y);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        /// <summary>Whether the drawing was opened read-only.</summary>
        public bool IsReadOnly { get; internal set; }

        /// <summary>The view of the active viewport (CVPORT).</summary>
        public GraphicsSystem.View GetCurrentView() => GraphicsManager.GetCurrentAcGsView(Convert.ToInt32(Application.GetSystemVariable("CVPORT")));
    }
}
