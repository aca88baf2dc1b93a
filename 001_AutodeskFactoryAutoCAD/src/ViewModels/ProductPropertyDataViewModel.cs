/*
 * Supplies property panel data for products. It names the panel from the edited objects and
 * records a browser undo entry whenever one of them is renamed. It also writes an edited
 * Identifier back to its ProductInstance inside a document lock and a transaction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
internal class ProductPropertyDataViewModel : PropertyDataViewModel
    {
private void InitPropertyData()
        {

            // With two or more objects the name shows the varies text, and with one it is that
            // object's display name; ElementAt(0) throws on an empty sequence, so at least one
            // object is required.
            ObjectName = FactoryObjects.Count > 1 ? Addin.Properties.Resources.Resource_Property_Varies : FactoryObjects.ElementAt(0).DisplayName;
            SecondaryName = string.Empty;
            InitCommonPropertyData(FactoryObjects.Count > 1);
        }

        public ProductPropertyDataViewModel(IEnumerable<FactoryObject> editObjects, FactoryDocument factoryDocument)
            : base(editObjects, factoryDocument)
        {
            InitPropertyData();
        }

protected override void OnFactoryObjectRenamed(ObjectModifiedEventArgs<FactoryObject> e)
        {
            base.OnFactoryObjectRenamed(e);
            // Record undo/redo information
            FactoryDocumentBrowserViewModel browserVM = FactoryDocument.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Products) as FactoryDocumentBrowserViewModel;
            // Only the Products tab's view model is used, and only if it is a
            // FactoryDocumentBrowserViewModel; this overload stores that view model's next counter
            // value in its ObjectTree, not the code or the object.
            browserVM?.RecordChangeForUndo(e.ChangeCode);
        }

        private void CreateProductNumberProperty(ProductInstance productInstance, PropertyCategoryViewModel category)
        {
            SinglePropertyNameValue property = new SinglePropertyNameValue(Addin.Properties.Resources.Identifier, productInstance.Identifier)
            {
                Tooltip = Addin.Properties.Resources.ProductIdTooltip,
                PropertyDataVM = this
            };
            // The lambda captures productInstance, so each change to DataValue assigns the new
            // text to that instance's Identifier through propertyChanged.
            property.PropertyChanged += (sender, e) => propertyChanged(sender, e, dataValue => { productInstance.Identifier = dataValue; });
            category.Properties.Add(property);

        }

         #region UndoCommand
        /// <summary>
        /// Update the UndoCommand transaction to Database when the property data changed
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The event data specified</param>
        /// <param name="action">update action to database</param>
        private void propertyChanged(object sender, PropertyChangedEventArgs e, System.Action<string> action)
        {
            PropertyNameValue nameValueObj = sender as PropertyNameValue;
            if (nameValueObj == null)
            {
                return;
            }

            // Only DataValue changes are written; other property notifications are ignored.
            if (e.PropertyName != nameof(nameValueObj.DataValue))
            {
                return;
            }

            var doc = FactoryDocument.NativeDocument;
            // The lock is taken before the transaction and released after the commit; if action
            // throws, Commit is skipped and disposing the transaction aborts it.
            var lockDocument = doc.LockDocument("FACT_propertyChanged");
            using (lockDocument)
            {
                using (var transaction = doc.Database.TransactionManager.StartTransaction())
                {
                    action(nameValueObj.DataValue);

                    transaction.Commit();
                }
            }
        }
        #endregion
    }
}
