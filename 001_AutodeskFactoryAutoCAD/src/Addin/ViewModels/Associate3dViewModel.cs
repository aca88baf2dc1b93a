using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using Wf = System.Windows.Forms;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    /// <summary>
    /// The associate 3D dialog's choices for the asset block being built: the 3D model file linked to it, and whether
    /// (and how high, in which unit) its 3D is extruded from its 2D instead. They start as the block's asset data keeps them
    /// (read through the block's id, in a transaction of its own, as the record the command hands over is closed); keeping
    /// the original 3D is offered only while an existing asset is edited.
    /// </summary>
    internal class Associate3dViewModel : ObservableObject
    {
        private string m_associated3dPath;

        public Associate3dViewModel(BlockTableRecord blockTableRecord, bool inEditMode)
        {
            ShowKeepOriginal3D = inEditMode;
            ExtrusionHeight = 0d.ToString(CultureInfo.CurrentCulture);

            var assetData = ACADAssetPublishUtils.GetAssetDataFromBlockId(blockTableRecord.ObjectId, true);
            if (assetData != null)
            {
                Associated3dPath = assetData.Associate3DPath;
                IsExtrude3d = assetData.EnableExtrusion;
                ExtrusionHeight = assetData.ExtrusionHeight.ToString(CultureInfo.CurrentCulture);
                Unit = assetData.Unit.ToDisplayStringInShort();
                IsKeepOriginal3D = assetData.KeepOriginal3D;
            }
        }

        /// <summary>The linked 3D model file; null or empty for none.</summary>
        public string Associated3dPath
        {
            get { return m_associated3dPath; }
            set
            {
                if (m_associated3dPath == value)
                    return;

                m_associated3dPath = value;
                OnPropertyChanged(nameof(Associated3dPath));
            }
        }

        /// <summary>The asset's 3D preview (while an existing asset is edited).</summary>
        public string DWFFilePath { get; set; }

        public bool IsExtrude3d { get; set; }

        /// <summary>The extrusion height as the user writes it (current culture).</summary>
        public string ExtrusionHeight { get; set; }

        /// <summary>The short name of the extrusion height's length unit; null when none was chosen.</summary>
        public string Unit { get; set; }

        public bool IsKeepOriginal3D { get; set; }

        public bool ShowKeepOriginal3D { get; private set; }

        public void BreakLink()
        {
            Associated3dPath = null;
        }

        /// <summary>Asks for the 3D model file, starting in the folder of the linked one; a cancelled choice changes nothing.</summary>
        public void PromptToSelectFile()
        {
            using (var dialog = new Wf.OpenFileDialog())
            {
                dialog.Title = Resources.Associate3dDlg_Title;
                if (!string.IsNullOrEmpty(Associated3dPath))
                    dialog.InitialDirectory = Path.GetDirectoryName(Associated3dPath);
                if (dialog.ShowDialog() == Wf.DialogResult.OK)
                    Associated3dPath = dialog.FileName;
            }
        }

        /// <summary>Tidies the choices before they are taken: the path without surrounding blanks, a height that is no number as 0.</summary>
        public void PolishResult()
        {
            Associated3dPath = Associated3dPath?.Trim();
            double height;
            if (!double.TryParse(ExtrusionHeight, NumberStyles.Float, CultureInfo.CurrentCulture, out height))
                ExtrusionHeight = 0d.ToString(CultureInfo.CurrentCulture);
        }
    }
}
