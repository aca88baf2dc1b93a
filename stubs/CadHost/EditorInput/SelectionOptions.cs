// Stand-in for the host's selection options (part 001's asset builder needs): duplicates, a single selection, objects
// of other spaces and locked layers refused, keywords typed at the selection prompt.
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptSelectionOptions
    {
        /// <summary>An object named again joins the selection again.</summary>
        public bool AllowDuplicates { get; set; }

        /// <summary>Parts of objects may be picked (the stand-in picks whole objects only).</summary>
        public bool AllowSubSelections { get; set; }

        /// <summary>The selection ends with the first line that selects anything.</summary>
        public bool SingleOnly { get; set; }

        public bool RejectObjectsFromNonCurrentSpace { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }

        /// <summary>A keyword of the options was typed at the selection prompt.</summary>
        public event SelectionTextInputEventHandler KeywordInput;

        /// <summary>Whether the entity may join: not one outside the current space or on a locked layer, where those are refused.</summary>
        internal bool Accepts(Entity entity) => entity.Read(() =>
            (!RejectObjectsFromNonCurrentSpace || entity.OwnerId == entity.Database.CurrentSpaceId)
            && (!RejectObjectsOnLockedLayers || !(entity.Database.Find(entity.LayerId) is LayerTableRecord layer && layer.Read(() => layer.IsLocked))));

        /// <summary>Raises KeywordInput when the line is one of the keywords; false when it is none.</summary>
        internal bool TakeKeyword(string line)
        {
            var keyword = Keywords.Match(line.Trim());
            if (keyword == null) return false;
            KeywordInput?.Invoke(this, new SelectionTextInputEventArgs(keyword.GlobalName));
            return true;
        }
    }

    public partial class SelectionTextInputEventArgs : EventArgs
    {
        internal SelectionTextInputEventArgs(string input) { Input = input; }
        public string Input { get; }
    }

    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);
}
