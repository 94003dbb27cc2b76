using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TestProject
{
    /// <summary>
    /// A point handed to the host's native calls; X, Y and Z lie in that order.
    /// </summary>
    struct ManagedPoint3D
    {
        public ManagedPoint3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    namespace LowLevel
    {
        /// <summary>
        /// Wraps the host's native element calls.
        /// </summary>
        static unsafe class MeshFunctions
        {
            [DllImport("HostNative")]
            static extern int createPolyfaceMesh(long* elementDescr, int[] indices, int numIndices,
                ManagedPoint3D[] points, int numPoints, int numFaces);

            [DllImport("HostNative")]
            static extern int createEmptyCellHeader(long* cellDescr);

            /// <summary>
            /// True only when the host made the mesh; *elementDescr then holds its descriptor.
            /// </summary>
            internal static bool msedCreatePolyFaceMesh(long* elementDescr, List<int> indices,
                List<ManagedPoint3D> points, int numFaces)
            {
                return createPolyfaceMesh(elementDescr, indices.ToArray(), indices.Count, points.ToArray(),
                    points.Count, numFaces) == 0;
            }

            internal static int msedCellCreateEmptyHeader(long* cellDescr)
            {
                return createEmptyCellHeader(cellDescr);
            }
        }
    }
}
