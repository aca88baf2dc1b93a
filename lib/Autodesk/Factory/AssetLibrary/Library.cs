using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Factory.AssetLibrary.Objects.Public;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.AssetLibrary
{
    /// <summary>Changes to the families of the asset library (the library folder, one "id.xml" file per family).</summary>
    public static class Library
    {
        /// <summary>
        /// Adds a representation to the family: its file is copied into the library folder and the family's file lists it
        /// (element Representations) with its format and properties. A family missing from the library fails.
        /// </summary>
        public static void AddAssetRepresentationDefinition(Guid familyId, SimpleRepresentationDefinition definition)
        {
            string folder = FactoryCore.AssetDataService.LibraryFolder;
            string familyFile = Path.Combine(folder, familyId + ".xml");
            if (!File.Exists(familyFile))
                throw new FileNotFoundException("The family is not in the asset library.", familyFile);

            string fileName = Path.GetFileName(definition.FilePath);
            string target = Path.Combine(folder, fileName);
            if (!string.Equals(Path.GetFullPath(definition.FilePath), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                File.Copy(definition.FilePath, target, true);

            XDocument document = XDocument.Load(familyFile);
            XElement list = document.Root.Element("Representations");
            if (list == null)
                document.Root.Add(list = new XElement("Representations"));
            list.Add(new XElement("Representation",
                new XAttribute("File", fileName),
                new XAttribute("Format", definition.Format.Name),
                definition.Properties.Select(p => new XElement("Property", new XAttribute("Category", p.Category), new XAttribute("Name", p.Name), p.Value))));
            document.Save(familyFile);
        }
    }
}
