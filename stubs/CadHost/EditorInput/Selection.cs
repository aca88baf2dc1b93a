// Stand-in for the host's selection (part 002's needs): the implied (pickfirst) set, entity and selection prompts answered with entity handles, selection events.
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
    public partial class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public partial class SelectionSet : IEnumerable<SelectedObject>
    {
        readonly ObjectId[] m_ids;

        SelectionSet(IEnumerable<ObjectId> ids) { m_ids = ids.ToArray(); }

        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids);

        public int Count => m_ids.Length;
        public SelectedObject this[int index] => new SelectedObject(m_ids[index]);
        public ObjectId[] GetObjectIds() => (ObjectId[])m_ids.Clone();

        public IEnumerator<SelectedObject> GetEnumerator() => m_ids.Select(id => new SelectedObject(id)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [Flags]
    public enum SelectionFlags { Normal = 0, PickPoints = 1, Duplicates = 2, NestedEntities = 4, SubEntities = 8, SinglePick = 16, PickfirstSet = 32, PreviousSet = 64 }

    /// <summary>Objects about to join a selection; a handler may take some out again.</summary>
    public partial class SelectionAddedEventArgs : EventArgs
    {
        internal readonly HashSet<int> Removed = new HashSet<int>();

        internal SelectionAddedEventArgs(SelectionSet added, SelectionFlags flags) { AddedObjects = added; Flags = flags; }
        public SelectionSet AddedObjects { get; }
        public SelectionFlags Flags { get; }
        public void Remove(int index) => Removed.Add(index);
    }

    public delegate void SelectionAddedEventHandler(object sender, SelectionAddedEventArgs e);

    public partial class SelectionRemovedEventArgs : EventArgs
    {
        internal SelectionRemovedEventArgs(SelectionSet removed, SelectionSet selection) { RemovedObjects = removed; Selection = selection; }
        public SelectionSet RemovedObjects { get; }
        public SelectionSet Selection { get; }
    }

    public delegate void SelectionRemovedEventHandler(object sender, SelectionRemovedEventArgs e);

    public partial class PromptSelectionOptions : PromptOptions
    {
        public PromptSelectionOptions() : base("Select objects: ") { }
    }

    public partial class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) : base(status, null) { Value = value; }
        public SelectionSet Value { get; }
    }

    public partial class PromptEntityOptions : PromptOptions
    {
        internal readonly List<(Type Type, bool ExactMatch)> Allowed = new List<(Type, bool)>();
        internal string RejectMessage = "";

        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public void SetRejectMessage(string message) => RejectMessage = message;
        /// <summary>
        /// Accepts a class even when no reject message was set. AutoCAD throws unless
        /// SetRejectMessage was called first.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => Allowed.Add((type, exactMatch));

        internal bool Allows(DBObject obj) => Allowed.Count == 0 || Allowed.Any(a => a.ExactMatch ? obj.GetType() == a.Type : a.Type.IsInstanceOfType(obj));
    }

    public partial class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string keyword, ObjectId id) : base(status, keyword) { ObjectId = id; }
        public ObjectId ObjectId { get; }
        /// <summary>
        /// Always the origin in this stub, unlike AutoCAD, which gives the point where the entity
        /// was picked.
        /// </summary>
        public Point3d PickedPoint => Point3d.Origin;
    }

    public sealed partial class Editor
    {
        ObjectId[] m_implied = new ObjectId[0];

        public event SelectionAddedEventHandler SelectionAdded;
        public event SelectionRemovedEventHandler SelectionRemoved;
        public event EventHandler EnteringQuiescentState;

        /// <summary>No command is running (the host program sets this around each command).</summary>
        public bool IsQuiescent => string.IsNullOrEmpty(Document.CommandInProgress);

        /// <summary>
        /// Does nothing in this stub, unlike AutoCAD, which refreshes the display.
        /// </summary>
        public void UpdateScreen() { }

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            m_implied = selectedObjects.Where(id => id.IsValid && !id.IsErased).ToArray();
            Document.RaiseImpliedSelectionChanged();
        }

        public PromptSelectionResult SelectImplied()
        {
            var ids = m_implied.Where(id => id.IsValid && !id.IsErased).ToArray();
            return ids.Length > 0 ? new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(ids)) : new PromptSelectionResult(PromptStatus.Error, null);
        }

        /// <summary>Each line names entities by handle (hexadecimal, separated by spaces or commas) or is a keyword of the
        /// options; the entities the options and the filter (if any) accept join the selection unless a SelectionAdded
        /// handler takes them out. Enter ends it, and so does the first line that selects anything where the options ask
        /// for a single selection: an empty selection is an error.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var selected = new List<ObjectId>();
            for (string line; (line = CommandLine.Prompt(options.Message)) != null;)
            {
                if (line.Trim().Length > 0)
                {
                    if (options.TakeKeyword(line)) continue;
                    var found = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Entity)
                        .Where(id => !id.IsNull && (options.AllowDuplicates || !selected.Contains(id)) && options.Accepts((Entity)Document.Database.Find(id))
                                     && (filter == null || filter.Allows(Document.Database.Find(id)))).ToArray();
                    var e = new SelectionAddedEventArgs(SelectionSet.FromObjectIds(found), SelectionFlags.Normal);
                    SelectionAdded?.Invoke(this, e);
                    selected.AddRange(found.Where((id, i) => !e.Removed.Contains(i)));
                    WriteMessage($"{found.Length} found\n");
                    if (!options.SingleOnly || selected.Count == 0) continue;
                }
                var set = SelectionSet.FromObjectIds(selected.ToArray());
                RaisePromptForSelectionEnding(set);
                return set.Count > 0 ? new PromptSelectionResult(PromptStatus.OK, set) : new PromptSelectionResult(PromptStatus.Error, null);
            }
            return new PromptSelectionResult(PromptStatus.Cancel, null);
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        /// <summary>Reads an entity handle (or a keyword); an entity of a class not allowed shows the reject message and asks again.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            for (string line; (line = CommandLine.Prompt(options.Shown)) != null;)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    if (options.AllowNone) return new PromptEntityResult(PromptStatus.None, null, ObjectId.Null);
                    continue;
                }
                var keyword = options.Keywords.Match(line);
                if (keyword != null) return new PromptEntityResult(PromptStatus.Keyword, keyword.GlobalName, ObjectId.Null);
                var id = Entity(line);
                if (id.IsNull) { WriteMessage("\nNo object found.\n"); continue; }
                if (options.Allows(Document.Database.Find(id))) return new PromptEntityResult(PromptStatus.OK, null, id);
                WriteMessage(options.RejectMessage);
            }
            return new PromptEntityResult(PromptStatus.Cancel, null, ObjectId.Null);
        }

        /// <summary>The entity of the drawing under the handle, or null.</summary>
        ObjectId Entity(string handle)
        {
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value)) return ObjectId.Null;
            var id = new ObjectId(Document.Database, value);
            return id.IsValid && !id.IsErased && Document.Database.Find(id) is Entity ? id : ObjectId.Null;
        }

        internal void RaiseEnteringQuiescentState() => EnteringQuiescentState?.Invoke(this, EventArgs.Empty);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        /// <summary>The global names of the commands running, separated by spaces ("" when none).</summary>
        public string CommandInProgress { get; internal set; } = "";
    }
}
