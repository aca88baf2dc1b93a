using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// The connectors of an asset block: the transform of each, relative to the block, and its colour at the same index.
    /// </summary>
    public class ConnectorsData
    {
        public List<Matrix3d> Transforms { get; } = new List<Matrix3d>();

        public List<Color> Colors { get; } = new List<Color>();
    }
}
