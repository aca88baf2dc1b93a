using System;
using System.IO;
using System.Xml.Serialization;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.Core.Settings
{
    /// <summary>How content settings were changed: set by the user, or to be read again from the active drawing.</summary>
    public enum ContentSettingsUpdateAction { Update, AutoDetect }

    public class ContentSettingsUpdatedEventArgs : EventArgs
    {
        public ContentSettingsUpdatedEventArgs(ContentSettingsUpdateAction action, ContentSettings oldSettings)
        {
            Action = action;
            OldSettings = oldSettings;
        }

        public ContentSettingsUpdateAction Action { get; }

        /// <summary>The settings as they were before the change.</summary>
        public ContentSettings OldSettings { get; }
    }

    /// <summary>
    /// The settings of the asset content: the Inventor project its libraries are resolved with (the active drawing's) and the
    /// blocks batch publishing leaves out. The current settings are kept in the user's folder (SettingsManager saves them).
    /// </summary>
    public partial class ContentSettings
    {
        static ContentSettings s_current;

        public ContentSettings()
        {
        }

        public ContentSettings(ContentSettings other)
        {
            ActiveDocumentName = other.ActiveDocumentName;
            InventorDocumentProjectForLibraries = other.InventorDocumentProjectForLibraries;
            BatchPublishBlocksToExclude = other.BatchPublishBlocksToExclude;
        }

        internal static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Factory", "ContentSettings.xml");

        public static ContentSettings CurrentSettings =>
            s_current ?? (s_current = File.Exists(FilePath) ? SerializableUtil.Load<ContentSettings>(FilePath) : new ContentSettings());

        /// <summary>Raised on the current settings when they were changed through UpdateContentSettings (the sender is them).</summary>
        public event EventHandler<ContentSettingsUpdatedEventArgs> ContentSettingsUpdated;

        /// <summary>The drawing the settings were last taken from; not kept.</summary>
        [XmlIgnore]
        public string ActiveDocumentName { get; set; }

        public string InventorDocumentProjectForLibraries { get; set; }

        /// <summary>The names of the blocks batch publishing leaves out, as one delimited list.</summary>
        public string BatchPublishBlocksToExclude { get; set; }

        /// <summary>Takes the new settings into the current ones and tells their listeners, with the settings as they were.</summary>
        public static void UpdateContentSettings(ContentSettings newSettings, ContentSettingsUpdateAction action = ContentSettingsUpdateAction.Update)
        {
            var current = CurrentSettings;
            var old = new ContentSettings(current);
            current.InventorDocumentProjectForLibraries = newSettings.InventorDocumentProjectForLibraries;
            current.BatchPublishBlocksToExclude = newSettings.BatchPublishBlocksToExclude;
            current.ContentSettingsUpdated?.Invoke(current, new ContentSettingsUpdatedEventArgs(action, old));
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            SerializableUtil.Save(this, FilePath, SerializableUtil.XmlSettings.PrettyXml);
        }
    }

    /// <summary>Keeps the user's settings: saved when the product ends.</summary>
    public static class SettingsManager
    {
        public static void Save() => ContentSettings.CurrentSettings.Save();
    }
}
