/*
 * Runs a palette that lists the asset instances in a drawing's model space and selects the chosen
 * ones there. The list is rebuilt from the document in m_document, which OnRefresh sets, when the
 * palette is created, on each refresh and on each change of the search text. Choosing entries in
 * the list makes them the editor's implied selection. A search matches the trimmed text anywhere
 * in an instance's asset name, its annotation results or any instance property's expression
 * result, ignoring case in the current culture. Empty text lists every instance.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// The asset instance search palette: the asset instances of the active drawing's model space whose asset name,
    /// annotation results or property values hold the text searched for (all of them for no text); choosing some in
    /// the list selects them in the drawing.
    /// </summary>
    internal class AssetInstanceSearchPalette : FactoryPaletteSet
    {
        private readonly TextBox m_searchBox = new TextBox { Dock = DockStyle.Top };
        private readonly ListBox m_resultList = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
        private Document m_document;

        public AssetInstanceSearchPalette()
            : base(PaletteContainer.WhichPalette.InstanceSearch, "InstanceSearch")
        {
            PaletteSetId = new Guid("DF71A909-5813-4D6D-A76E-AC26554BCF1C");
        }

        protected override string DisplayName => Resources.AssetInstanceSearch_Title;

        protected override Control CreateDefaultPaletteControl()
        {
            m_searchBox.TextChanged += (sender, e) => Search();
            m_resultList.SelectedIndexChanged += (sender, e) => SelectFoundInstances();

            var panel = new Panel();
            // The search box is added last because WinForms lays out docked controls from the last
            // added back. The top-docked box therefore takes the top edge, and the list fills the
            // rest.
            panel.Controls.Add(m_resultList);
            panel.Controls.Add(m_searchBox);
            return panel;
        }

        protected override void OnCreatePalette()
        {
            OnRefresh(AcAp.DocumentManager.MdiActiveDocument);
        }

        protected override void OnRefresh(Document document)
        {
            m_document = document;
            Search();
        }

        /// <summary>Lists the instances that match the search text, each by its asset name and handle.</summary>
        private void Search()
        {
            m_resultList.Items.Clear();
            // With no document, or a closed one, the list stays empty instead of failing.
            if (m_document == null || m_document.IsDisposed)
                return;

            Database database = m_document.Database;
            string text = m_searchBox.Text.Trim();
            var dataModelUtility = new AutoCADFactoryDataModelUtility();
            // The whole scan runs in one transaction, and each model-space object is opened
            // read-only inside it.
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);
                foreach (ObjectId id in modelSpace)
                {
                    if (!DwgAssetIdentifier.IsAssetInstance(transaction.GetObject(id, OpenMode.ForRead)))
                        continue;

                    DwgAssetIdentifier.GetAssetInstanceInfo(id, transaction, out _, out string assetName, out _, out _, out _, out _, out _, out _, out _);
                    FactoryAssetInstancePropertyModel properties = dataModelUtility.GetAssetInstanceModel(id).InstanceProperties;
                    var values = new[] { assetName, properties.DescriptorResult, properties.DescriptorExtResult, properties.AssetTagResult, properties.AssetTagExtResult }
                        .Concat(properties.InstancePropertyGroups.SelectMany(g => g.Properties).Select(p => p.ExpressionResult));
                    // Null values are skipped. For example, the text "pump" matches an instance
                    // named "Pump-A" or one whose tag result is "PUMP 12".
                    if (text.Length == 0 || values.Any(v => v != null && v.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                        m_resultList.Items.Add(new FoundInstance(id, assetName));
                }
                transaction.Commit();
            }
        }

        private void SelectFoundInstances()
        {
            if (m_document == null || m_document.IsDisposed)
                return;

            // Instances erased since the last search are dropped, so the implied selection gets
            // only live ids.
            ObjectId[] ids = m_resultList.SelectedItems.Cast<FoundInstance>().Select(f => f.Id).Where(id => !id.IsErased).ToArray();
            m_document.Editor.SetImpliedSelection(ids);
        }

        /// <summary>An instance in the result list.</summary>
        private sealed class FoundInstance
        {
            public FoundInstance(ObjectId id, string assetName)
            {
                Id = id;
                AssetName = assetName;
            }

            public ObjectId Id { get; }

            public string AssetName { get; }

            /// <summary>
            /// For example, an asset named Conveyor with handle 2A1 is listed as "Conveyor [2A1]";
            /// the handle tells apart instances of the same asset.
            /// </summary>
            public override string ToString() => string.Format("{0} [{1}]", AssetName, Id.Handle);
        }
    }
}
