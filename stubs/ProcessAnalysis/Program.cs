// Stand-in for the process-analysis program: started with --model FILE it opens the layout's model (its layout data file, XML) and writes what it opened to standard output (no window); a missing or unreadable file fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ProcessAnalysis
{
    static class Program
    {
        static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i]] = args[i + 1];
            if (!options.TryGetValue("--model", out var model))
            {
                Console.Error.WriteLine("No model was given: --model FILE.");
                return 1;
            }
            XElement layout;
            string unitType;
            try
            {
                var data = XDocument.Load(model).Root;
                unitType = (string)data.Element("UnitType");
                layout = data.Element("Model")?.Element("LayoutDomain") ?? new XElement("LayoutDomain");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The model could not be opened: " + model + ": " + e.Message);
                return 1;
            }
            var layers = layout.Elements("FactoryLayerList").Elements("FactoryLayerModel").Select(l => (string)l.Element("LayerName")).ToList();
            var assetInstances = layout.Elements("AssetInstanceList").Elements().Count();
            Console.WriteLine("Model " + Path.GetFullPath(model) + (unitType == null ? "" : " (" + unitType + ")") + ": " +
                layers.Count + " layers (" + string.Join(", ", layers) + "), " + assetInstances + " asset instances");
            return 0;
        }
    }
}
