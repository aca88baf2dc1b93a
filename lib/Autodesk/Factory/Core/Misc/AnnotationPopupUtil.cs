using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Factory.Core.Misc
{
    /// <summary>
    /// The property popup shown over an asset: its title and rows (name, value, check mark), a second section shown after
    /// the progressive delay, and the delays. One popup shows at a time; Current is null while none shows.
    /// </summary>
    public sealed class AnnotationPopup
    {
        public string Title { get; internal set; }
        public IList<(string Name, string Value, bool CheckMark)> Rows { get; internal set; }
        public IList<(string Name, string Value)> SecondRows { get; internal set; }
        public bool IsProgressiveDisplayEnabled { get; internal set; }
        public int InitialShowDelay { get; internal set; }
        public int ProgressiveDisplayDelay { get; internal set; }
    }

    public static class AnnotationPopupUtil
    {
        public static AnnotationPopup Current { get; private set; }

        public static void ShowPopup(string title, IList<string> names, IList<string> values, IList<bool> checkMarks,
            IList<string> secondNames, IList<string> secondValues, bool isProgressiveDisplayEnabled, int initialShowDelay, int progressiveDisplayDelay)
        {
            Current = new AnnotationPopup
            {
                Title = title,
                Rows = names.Select((name, i) => (name, values[i], checkMarks[i])).ToList(),
                SecondRows = secondNames.Select((name, i) => (name, secondValues[i])).ToList(),
                IsProgressiveDisplayEnabled = isProgressiveDisplayEnabled,
                InitialShowDelay = initialShowDelay,
                ProgressiveDisplayDelay = progressiveDisplayDelay
            };
        }

        public static void HidePopup() => Current = null;
    }
}
