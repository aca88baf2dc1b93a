using System;
using System.IO;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.Core.Settings
{
    /// <summary>The settings of replacing objects with an asset, kept in the user's folder.</summary>
    public class ReplaceWithAssetSettings
    {
        static ReplaceWithAssetSettings s_current;

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Factory", "ReplaceWithAssetSettings.xml");

        public static ReplaceWithAssetSettings CurrentSettings =>
            s_current ?? (s_current = File.Exists(FilePath) ? SerializableUtil.Load<ReplaceWithAssetSettings>(FilePath) : new ReplaceWithAssetSettings());

        /// <summary>Whether an asset instance replaced by another asset hands its key parameter values on to it.</summary>
        public bool CopyAssetInstanceParameterValues { get; set; }

        /// <summary>Saves the current settings.</summary>
        public static void UpdateCurrentSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            SerializableUtil.Save(CurrentSettings, FilePath, SerializableUtil.XmlSettings.PrettyXml);
        }
    }
}
