/*
 * Adds four more handlers to the static Host. Each is a settable property shared across the app
 * domain, and each stays null until something assigns it.
 */
using System;
using Autodesk.Factory.Core.Data.Interfaces;
using Autodesk.Factory.FactoryApiCurrency.AssetLibrary;

namespace Autodesk.Factory.FactoryHost
{
    public static partial class Host
    {
        public static IAssetOperator FactoryAssetHandler { get; set; }

        public static IFactoryDocumentUtility FactoryDocumentHandler { get; set; }

        public static IHostApplicationUtility HostApplicationUtility { get; set; }

        public static IStringValueConverter StringValueConverter { get; set; }
    }
}
