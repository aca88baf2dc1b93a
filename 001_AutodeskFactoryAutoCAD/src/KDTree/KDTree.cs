using System;
using System.Collections.Generic;

namespace KDTree
{
    /// <summary>
    /// A k-d tree of points with a value each: every node splits its points on one coordinate (in turn), and keeps the
    /// box around the points below it so that a search skips the boxes farther than what it has found.
    /// </summary>
    public class KDTree<T>
    {
        sealed class Node
        {
            public double[] Point;
            public T Value;
            public int SplitDimension;
            public Node Left, Right;
            public double[] Min, Max;
        }

        readonly int m_dimensions;
        readonly DistanceFunctions m_distanceFunction = new SquareEuclideanDistanceFunction();
        Node m_root;

        public KDTree(int dimensions)
        {
            m_dimensions = dimensions;
        }

        public void AddPoint(double[] point, T value)
        {
            if (point.Length != m_dimensions)
                throw new ArgumentException("The point has " + point.Length + " coordinates, the tree " + m_dimensions + ".");

            var node = new Node { Point = (double[])point.Clone(), Value = value, Min = (double[])point.Clone(), Max = (double[])point.Clone() };
            if (m_root == null)
            {
                m_root = node;
                return;
            }

            Node parent = m_root;
            int depth = 0;
            while (true)
            {
                Extend(parent, point);
                depth++;
                ref Node child = ref (point[parent.SplitDimension] < parent.Point[parent.SplitDimension] ? ref parent.Left : ref parent.Right);
                if (child == null)
                {
                    node.SplitDimension = depth % m_dimensions;
                    child = node;
                    return;
                }
                parent = child;
            }
        }

        /// <summary>
        /// The values of the points nearest to the point, nearest first: at most maxReturned, none farther than
        /// maxDistance as the distance function measures it (the square of the distance for the default one).
        /// </summary>
        public NearestNeighbour<T> NearestNeighbors(double[] point, int maxReturned, double maxDistance)
        {
            var found = new List<KeyValuePair<double, T>>();
            if (maxReturned > 0)
                Search(m_root, point, m_distanceFunction, maxReturned, maxDistance, found);
            return new NearestNeighbour<T>(found);
        }

        static void Extend(Node node, double[] point)
        {
            for (int i = 0; i < point.Length; i++)
            {
                node.Min[i] = Math.Min(node.Min[i], point[i]);
                node.Max[i] = Math.Max(node.Max[i], point[i]);
            }
        }

        /// <summary>Keeps found sorted by distance, and no longer than maxReturned.</summary>
        static void Search(Node node, double[] point, DistanceFunctions distanceFunction, int maxReturned, double maxDistance, List<KeyValuePair<double, T>> found)
        {
            if (node == null)
                return;
            double bound = found.Count == maxReturned ? Math.Min(maxDistance, found[found.Count - 1].Key) : maxDistance;
            if (distanceFunction.DistanceToRectangle(point, node.Min, node.Max) > bound)
                return;

            double distance = distanceFunction.Distance(point, node.Point);
            if (distance <= bound)
            {
                int index = found.FindIndex(f => f.Key > distance);
                found.Insert(index < 0 ? found.Count : index, new KeyValuePair<double, T>(distance, node.Value));
                if (found.Count > maxReturned)
                    found.RemoveAt(found.Count - 1);
            }

            // The side the point is on first: what it finds there narrows the search of the other side.
            bool left = point[node.SplitDimension] < node.Point[node.SplitDimension];
            Search(left ? node.Left : node.Right, point, distanceFunction, maxReturned, maxDistance, found);
            Search(left ? node.Right : node.Left, point, distanceFunction, maxReturned, maxDistance, found);
        }
    }

    /// <summary>The values a nearest-neighbour search found, nearest first.</summary>
    public class NearestNeighbour<T> : IEnumerator<T>
    {
        readonly List<KeyValuePair<double, T>> m_found;
        int m_index = -1;

        internal NearestNeighbour(List<KeyValuePair<double, T>> found)
        {
            m_found = found;
        }

        public T Current => m_found[m_index].Value;

        object System.Collections.IEnumerator.Current => Current;

        public bool MoveNext() => ++m_index < m_found.Count;

        public void Reset() => m_index = -1;

        public void Dispose()
        {
        }
    }

    /// <summary>The square of the Euclidean distance: it orders points as the distance does, without the root.</summary>
    public class SquareEuclideanDistanceFunction : DistanceFunctions
    {
        public double Distance(double[] p1, double[] p2)
        {
            double sum = 0;
            for (int i = 0; i < p1.Length; i++)
                sum += (p1[i] - p2[i]) * (p1[i] - p2[i]);
            return sum;
        }

        public double DistanceToRectangle(double[] point, double[] min, double[] max)
        {
            double sum = 0;
            for (int i = 0; i < point.Length; i++)
            {
                double outside = point[i] < min[i] ? min[i] - point[i] : point[i] > max[i] ? point[i] - max[i] : 0;
                sum += outside * outside;
            }
            return sum;
        }
    }
}
