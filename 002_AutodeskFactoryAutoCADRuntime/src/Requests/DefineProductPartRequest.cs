/*
 * Wraps a core define-product request for one document. The constructor hands the core request a
 * naming callback and hooks its refresh event; Execute stores the document and then runs the
 * request on that document's database. The callback and the event handler both read the stored
 * document, so they rely on Execute having set it first.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;

using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using FactoryObjectId = Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<Autodesk.Factory.AutoCAD.Models.Product>;

using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Core.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Objects;

using DefineProductArgs = Autodesk.Factory.AutoCAD.Core.Requests.DefineProductPartRequest;

namespace Autodesk.Factory.AutoCAD.Runtime.Requests
{
    /// <summary>
    /// Prompts the user for product name and product code and then stores the info in the currently selected entities.
    /// </summary>
    public sealed class DefineProductPartRequest
    {
        private readonly string DefaultProductName;
        private readonly DefineProductArgs m_request;
        private FactoryDocument m_factoryDoc;

        public DefineProductPartRequest(SelectedProductData productData, string defaultProductName)
        {
            if (string.IsNullOrEmpty(defaultProductName)) throw new ArgumentNullException("defaultProductName");

            m_request = new DefineProductArgs(productData, GetUniqueDisplayName);
            DefaultProductName = defaultProductName;
            // The lambda reads m_factoryDoc when the event fires, so it refreshes whichever
            // document the latest Execute stored.
            m_request.NeedsRefresh += (sender, e) => FactoryApplication.DocumentManager.OnDocumentNeedsRefresh(m_factoryDoc, RefreshOptions.Properties);
        }

        private string GetUniqueDisplayName(IEnumerable<FactoryObjectId> products)
        {
            // A property cannot be passed by ref, so the index is copied to a local and the
            // updated value is written back afterwards.
            var index = m_factoryDoc.ProductIndex;
            var result = products.GetUniqueDisplayName(DefaultProductName, ref index);
            m_factoryDoc.ProductIndex = index;
            return result;
        }

        public void Execute(FactoryDocument factoryDoc)
        {
            if (factoryDoc == null) throw new ArgumentNullException("factoryDoc");
            // This must come before the core request runs, because the callback and the refresh
            // handler read it.
            m_factoryDoc = factoryDoc;
            m_request.Execute(factoryDoc.Database);
        }
    }
}
