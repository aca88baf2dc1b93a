using System;
using System.Collections.Generic;
using Autodesk.Factory.AutoCAD.Addin.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    /// <summary>The publishing of asset blocks; the browsers hear of the assets each publish has ended.</summary>
    internal class PublishAssetViewModel
    {
        public static event EventHandler<AssetPublishedEventArgs> AssetPublished;
    }

    /// <summary>The assets a publish has ended, each with whether it succeeded.</summary>
    internal class AssetPublishedEventArgs : EventArgs
    {
        public AssetPublishedEventArgs(IEnumerable<ACADAssetPublishData> assets)
        {
            Assets = assets;
        }

        public IEnumerable<ACADAssetPublishData> Assets { get; private set; }
    }
}
