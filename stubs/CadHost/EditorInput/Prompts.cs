// Stand-in for the host's prompt keywords and jigs (part 002's needs): keywords matched in the typed input, a jig sampled once per input line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadHost;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName) { GlobalName = globalName; LocalName = localName; DisplayName = displayName; }
        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
    }

    public partial class KeywordCollection : IEnumerable<Keyword>
    {
        readonly List<Keyword> m_keywords = new List<Keyword>();

        public void Add(string globalName, string localName, string displayName) => m_keywords.Add(new Keyword(globalName, localName, displayName));
        public void Add(string globalName) => Add(globalName, globalName, globalName);
        public int Count => m_keywords.Count;

        /// <summary>The keyword the input names: its local, global or display name, in any case.</summary>
        internal Keyword Match(string input) => m_keywords.FirstOrDefault(k =>
            new[] { k.LocalName, k.GlobalName, k.DisplayName }.Any(n => string.Equals(n, input, StringComparison.OrdinalIgnoreCase)));

        public IEnumerator<Keyword> GetEnumerator() => m_keywords.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class PromptOptions
    {
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; }

        /// <summary>The prompt as shown: the message, with the keywords' display names when asked for.</summary>
        internal string Shown => AppendKeywordsToMessage && Keywords.Count > 0
            ? Message + " [" + string.Join("/", Keywords.Select(k => k.DisplayName)) + "]: " : Message;
    }

    public partial class PromptPointOptions
    {
        public bool AllowArbitraryInput { get; set; }
        /// <summary>
        /// The base point settings are stored but never read in this stub, so no rubber-band line
        /// is drawn; AutoCAD draws one from the base point when UseBasePoint is set.
        /// </summary>
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseDashedLine { get; set; }
    }

    public partial class PromptPointResult
    {
        internal PromptPointResult(PromptStatus status, string keyword) : base(status, keyword) { }
    }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 0x80, NoZeroResponseAccepted = 0x10, NoNegativeResponseAccepted = 0x20, NullResponseAccepted = 0x8,
        GovernedByOrthoMode = 0x2000, AcceptMouseUpAsPoint = 0x100, AnyBlankTerminatesInput = 0x200, GovernedByUCSDetect = 0x8000,
        UseBasePointElevation = 0x40
    }

    public enum SamplerStatus { OK = 0, NoChange = -6, Cancel = -4 }

    public abstract partial class JigPromptOptions : PromptOptions
    {
        protected JigPromptOptions(string message) : base(message) { }
        public UserInputControls UserInputControls { get; set; }
    }

    public partial class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions() : base("") { }
        public JigPromptPointOptions(string message) : base(message) { }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    /// <summary>What a jig asks for; each request reads one line of the input.</summary>
    public partial class JigPrompts
    {
        internal PromptResult Last { get; private set; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var result = PromptInput.Point(options, (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0);
            Last = result;
            return result;
        }
    }

    public abstract partial class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        internal abstract bool Apply();

        internal PromptResult Run()
        {
            var prompts = new JigPrompts();
            var status = Sampler(prompts);
            if (status == SamplerStatus.OK) Apply();
            return status == SamplerStatus.Cancel && prompts.Last.Status == PromptStatus.OK ? new PromptResult(PromptStatus.Cancel, null) : prompts.Last;
        }
    }

    public abstract partial class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; }
        protected abstract bool Update();
        internal override bool Apply() => Update();
    }

    public sealed partial class Editor
    {
        /// <summary>The input line is where the user lets go: the jig samples it, updates on OK, and the drag ends there.</summary>
        /// <summary>Whether a jig is being dragged.</summary>
        public bool IsDragging { get; private set; }

        /// <summary>
        /// Calls the jig's sampler once, for the single typed line, and this stub has no drag
        /// preview. AutoCAD's Drag calls the sampler again on each cursor move until the user picks
        /// or cancels.
        /// </summary>
        public PromptResult Drag(Jig jig)
        {
            IsDragging = true;
            PromptResult result;
            try { result = jig.Run(); } finally { IsDragging = false; }
            RaiseDraggingEnded(result.Status);
            return result;
        }
    }
}

namespace CadHost
{
    using Autodesk.AutoCAD.EditorInput;

    /// <summary>Reads a prompt's answer from the command line: a point "x,y[,z]", a keyword, Enter (None where allowed).</summary>
    static class PromptInput
    {
        internal static PromptPointResult Point(PromptOptions options, bool allowNone)
        {
            for (string line; (line = CommandLine.Prompt(options.Shown)) != null;)
            {
                line = line.Trim();
                if (line.Length == 0 && allowNone) return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                var keyword = line.Length > 0 ? options.Keywords.Match(line) : null;
                if (keyword != null) return new PromptPointResult(PromptStatus.Keyword, keyword.GlobalName);
                var parts = line.Split(',');
                // Only absolute "x,y" or "x,y,z" with invariant-culture numbers is read here.
                // AutoCAD's point prompt also takes relative and polar input such as @2,3 or 5<45,
                // which this stub rejects as an invalid point.
                if (parts.Length >= 2 && parts.Length <= 3 && parts.All(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                {
                    var v = parts.Select(p => double.Parse(p, CultureInfo.InvariantCulture)).Concat(new[] { 0.0 }).ToArray();
                    var point = new Point3d(v[0], v[1], v[2]);
                    Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument?.Editor.RaisePointMonitor(point);
                    return new PromptPointResult(PromptStatus.OK, point);
                }
                Console.Write(line.Length > 0 ? "\nInvalid point.\n" : "");
            }
            return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
        }
    }
}
