/*
 * Defines point-to-point and point-to-box distance measures over coordinate arrays.
 */
using System;

namespace KDTree
{
    public interface DistanceFunctions
    {
        double Distance(Double[] p1, Double[] p2);
        double DistanceToRectangle(Double[] point, Double[] min, Double[] max);
    }
}
