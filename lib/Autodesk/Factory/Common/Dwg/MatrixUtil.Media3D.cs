using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Factory.Common.Dwg
{
    public static partial class MatrixUtil
    {
        /// <summary>The drawing's transform as a 3D matrix of the factory model, its move scaled by the units factor (drawing units to the model's).</summary>
        public static Matrix3D ConvertToMatrix3D(Matrix3d matrix, double unitsFactor)
        {
            double[] m = matrix.ToArray();
            return new Matrix3D(m[0], m[4], m[8], m[12], m[1], m[5], m[9], m[13], m[2], m[6], m[10], m[14],
                m[3] * unitsFactor, m[7] * unitsFactor, m[11] * unitsFactor, m[15]);
        }
    }
}
