using System;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    /// <summary>
    /// Builds prompt options with keywords.
    /// </summary>
    public static class AcadPromptUtil
    {
        /// <summary>
        /// Options of the given kind with the message and one keyword per entry: the keyword comes
        /// back by its name, is typed by its hot key and is shown by its display text.
        /// </summary>
        public static T CreatePromptOptions<T>(this string message, string[] keywords, string[] displayNames, char[] hotKeys) where T : PromptOptions
        {
            var options = (T)Activator.CreateInstance(typeof(T), message);
            for (int i = 0; i < keywords.Length; i++)
            {
                options.Keywords.Add(keywords[i], hotKeys[i].ToString(), displayNames[i]);
            }
            return options;
        }
    }
}
