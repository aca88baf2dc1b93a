// Stand-in for the host's prompt keywords as shown and an entity drawn on request (part 001's asset chains).
using System.Linq;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class KeywordCollection
    {
        /// <summary>The keywords as a prompt shows them, " [A/B]", followed by the default's " &lt;C&gt;" unless
        /// showNoDefault; empty when there are none.</summary>
        public string GetDisplayString(bool showNoDefault)
        {
            if (Count == 0) return "";
            var shown = " [" + string.Join("/", this.Select(k => k.DisplayName)) + "]";
            var fallback = this.FirstOrDefault(k => k.GlobalName == Default);
            return showNoDefault || fallback == null ? shown : shown + " <" + fallback.DisplayName + ">";
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Entity
    {
        /// <summary>Draws the entity now, through the display and its overrules (the stand-in shows nothing).</summary>
        public void Draw() => CadHost.Display.Draw(this);
    }
}
