// Stand-in for the mechanical design program, reached through automation (ProgId Inventor.Application): its main window's handle and the automation object of this product's add-in in it, which opens layouts (recorded), converts the program's model files into drawings (in the CAD host stand-in's own file format) and edits assets (their model files saved again).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MechanicalDesign
{
    /// <summary>The program's application object.</summary>
    [ProgId("Inventor.Application")]
    public sealed class Application
    {
        readonly FactoryAddInAutomation m_factoryAddIn = new FactoryAddInAutomation();

        /// <summary>The handle of the program's main window (which draws nothing).</summary>
        public long MainWindowHandle => RuntimeHelpers.GetHashCode(this);

        /// <summary>The automation object of the add-in known by the name; null for one the program doesn't have.</summary>
        public object GetAddInAutomation(string addInName) => addInName == "Factory" ? m_factoryAddIn : null;
    }

    /// <summary>The automation object of this product's add-in in the program.</summary>
    public sealed class FactoryAddInAutomation
    {
        /// <summary>The model files of the program: parts and assemblies.</summary>
        static readonly string[] ModelExtensions = { ".ipt", ".iam" };

        static readonly List<string> s_openedLayouts = new List<string>();

        /// <summary>The full paths of the layouts opened in the program, in order.</summary>
        public static IList<string> OpenedLayouts { get { lock (s_openedLayouts) return s_openedLayouts.ToList(); } }

        /// <summary>Opens the layout file in the program.</summary>
        public void OpenLayout(string layoutPath)
        {
            if (!File.Exists(layoutPath)) throw new FileNotFoundException(null, layoutPath);
            lock (s_openedLayouts) s_openedLayouts.Add(Path.GetFullPath(layoutPath));
        }

        /// <summary>
        /// Converts the model file into a drawing beside it (the model's name, .dwg): the model as a block of its name, with
        /// a reference to it in model space and no asset data. The drawing's path.
        /// </summary>
        public string InventorToDwg(string modelPath)
        {
            if (!File.Exists(modelPath)) throw new FileNotFoundException(null, modelPath);
            var drawingPath = Path.ChangeExtension(Path.GetFullPath(modelPath), ".dwg");
            CadHost.Translator.ToDrawing(modelPath, drawingPath);
            return drawingPath;
        }

        /// <summary>
        /// Edits the asset in the folder: each of its model files is opened and saved again with the edit noted at its end,
        /// so the file changes.
        /// </summary>
        public void EditInvAsset(string assetFolder)
        {
            foreach (var modelFile in Directory.GetFiles(assetFolder).Where(f => ModelExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())))
                File.AppendAllText(modelFile, "Edited in the mechanical design program" + System.Environment.NewLine);
        }
    }
}
