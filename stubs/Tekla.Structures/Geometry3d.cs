// Stand-in for the host CAD program's API (Tekla.Structures.Geometry3d): only what
// Multi_converter calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Tekla.Structures.Geometry3d
{
    public class Point
    {
        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class Vector : Point
    {
        public Vector(double x, double y, double z) : base(x, y, z)
        {
        }
    }

    public class CoordinateSystem
    {
        public Point Origin { get; set; } = new Point(0, 0, 0);
    }

    /// <summary>A solid given by its vertices, one outer wire per face and the faces' inner wires.</summary>
    public class FacetedBrep
    {
        public FacetedBrep(Vector[] vertices, int[][] outerWires, IDictionary<int, int[][]> innerWires)
        {
            Vertices = new ReadOnlyCollection<Vector>(vertices);
            OuterWires = new ReadOnlyCollection<int[]>(outerWires);
            InnerWires = innerWires;
        }

        public ReadOnlyCollection<Vector> Vertices { get; }
        public ReadOnlyCollection<int[]> OuterWires { get; }
        public IDictionary<int, int[][]> InnerWires { get; }
    }
}
