// Stand-in for the host's editor (part 001's needs): commands run from code, keyword prompts, selection filters, the view's screen points.
using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadHost;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class KeywordCollection
    {
        /// <summary>The global name of the keyword Enter chooses (null for none).</summary>
        public string Default { get; set; }
    }

    public partial class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string messageAndKeywords) : base(messageAndKeywords) { AppendKeywordsToMessage = true; }
        public bool AllowNone { get; set; }
    }

    public partial class PromptSelectionOptions
    {
        /// <summary>The prompt shown while objects are added.</summary>
        public string MessageForAdding { get => Message; set => Message = value; }
    }

    /// <summary>Which objects a selection takes: the stand-in filters by object type (code 0, names separated by commas,
    /// matched against the class's DXF name); all of them must match, or any of those grouped by "&lt;OR" ... "OR&gt;"
    /// (code -4; "&lt;AND" ... "AND&gt;" groups likewise).</summary>
    public partial class SelectionFilter
    {
        readonly TypedValue[] m_values;

        public SelectionFilter(TypedValue[] value) { m_values = (TypedValue[])value.Clone(); }

        public TypedValue[] GetFilter() => (TypedValue[])m_values.Clone();

        internal bool Allows(DBObject obj)
        {
            int i = 0;
            return Allows(obj, ref i, true);
        }

        /// <summary>The group from i on (to its closing operator, where i is left): all of its tests, or any.</summary>
        bool Allows(DBObject obj, ref int i, bool all)
        {
            bool allowed = all;
            for (; i < m_values.Length; i++)
            {
                var v = m_values[i];
                bool test;
                if (v.TypeCode == (int)DxfCode.Operator)
                {
                    var op = ((string)v.Value).Trim();
                    if (!op.StartsWith("<")) return allowed;
                    i++;
                    test = Allows(obj, ref i, !op.Equals("<OR", StringComparison.OrdinalIgnoreCase));
                }
                else if (v.TypeCode == (int)DxfCode.Start)
                    test = ((string)v.Value).Split(',').Any(name => string.Equals(name.Trim(), Runtime.RXObject.GetClass(obj.GetType()).DxfName, StringComparison.OrdinalIgnoreCase));
                else continue;
                allowed = all ? allowed && test : allowed || test;
            }
            return allowed;
        }
    }

    public sealed partial class Editor
    {
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);

        /// <summary>Reads a keyword (its local, global or display name); Enter takes the default keyword, else it is None
        /// where allowed; anything else asks again. The result holds the keyword's global name.</summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            for (string line; (line = CommandLine.Prompt(options.Shown)) != null;)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    if (options.Keywords.Default != null) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    if (options.AllowNone) return new PromptResult(PromptStatus.None, null);
                    continue;
                }
                var keyword = options.Keywords.Match(line);
                if (keyword != null) return new PromptResult(PromptStatus.OK, keyword.GlobalName);
                WriteMessage("\nInvalid option keyword.\n");
            }
            return new PromptResult(PromptStatus.Cancel, null);
        }

        /// <summary>Runs the command (the first value) now, its prompts answered by the other values in turn (a point as
        /// "x,y,z", a number or text as written, "" as Enter); answers the command leaves are dropped.</summary>
        public void Command(params object[] parameter)
        {
            if (parameter == null || parameter.Length == 0) return;
            var answers = parameter.Skip(1).Select(Answer).ToArray();
            var taken = CommandLine.Taken;
            CommandLine.Push(answers);
            Host.Run(Answer(parameter[0]).TrimStart('_', '.'));
            CommandLine.Drop((int)Math.Max(0, answers.Length - (CommandLine.Taken - taken)));
        }

        static string Answer(object value)
        {
            switch (value)
            {
                case null: return "";
                case Point3d p: return FormattableString.Invariant($"{p.X},{p.Y},{p.Z}");
                case ObjectId id: return id.Handle.ToString();
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        /// <summary>The stand-in's view is a plan view at one pixel per drawing unit, the screen's top left corner at the
        /// origin and its y axis pointing down.</summary>
        public Point3d PointToWorld(System.Drawing.Point pt, int viewportNumber) => new Point3d(pt.X, -pt.Y, 0);

        /// <summary>Shows the viewports as the drawing has them: the stand-in draws nothing, so there is nothing to update.</summary>
        public void UpdateTiledViewportsFromDatabase() { }
    }
}
