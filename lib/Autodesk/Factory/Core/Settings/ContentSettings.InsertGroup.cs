using System.IO;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.Core.Settings
{
    public partial class ContentSettings
    {
        /// <summary>The folder an asset group was last inserted from.</summary>
        public string InsertAssetGroupDirectory { get; set; }

        /// <summary>Reads the settings again from the user's folder (those kept there; none when it holds no file).</summary>
        public void Read()
        {
            if (!File.Exists(FilePath)) return;
            var saved = SerializableUtil.Load<ContentSettings>(FilePath);
            InventorDocumentProjectForLibraries = saved.InventorDocumentProjectForLibraries;
            BatchPublishBlocksToExclude = saved.BatchPublishBlocksToExclude;
            InsertAssetGroupDirectory = saved.InsertAssetGroupDirectory;
        }

        /// <summary>Sets the folder an asset group was last inserted from and saves the settings.</summary>
        public void SetInsertAssetGroupDirectory(string directory)
        {
            InsertAssetGroupDirectory = directory;
            Save();
        }
    }
}
