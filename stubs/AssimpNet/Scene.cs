// Replacement for AssimpNet's scene classes, filled by AssimpContext from the system's assimp:
// only what Multi_converter calls.
using System.Collections.Generic;

namespace Assimp
{
    public class Scene
    {
        public Node RootNode { get; set; }
        public List<Mesh> Meshes { get; } = new List<Mesh>();
    }

    /// <summary>
    /// Unlike AssimpNet's Node, this one has no Name or Parent, so a node cannot be looked up by
    /// name or walked upward.
    /// </summary>
    public class Node
    {
        /// <summary>Places the node in its parent.</summary>
        public Matrix4x4 Transform { get; set; }
        public List<int> MeshIndices { get; } = new List<int>();
        public List<Node> Children { get; } = new List<Node>();
    }

    /// <summary>
    /// Holds positions and faces only, where AssimpNet's Mesh also has normals, texture
    /// coordinates, colours and a material index.
    /// </summary>
    public class Mesh
    {
        public List<Vector3D> Vertices { get; } = new List<Vector3D>();
        public List<Face> Faces { get; } = new List<Face>();
    }

    public class Face
    {
        /// <summary>Indices into the vertices of the face's own mesh.</summary>
        public List<int> Indices { get; } = new List<int>();
    }

    public struct Vector3D
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// Assimp's row-major matrix, rows A to D, translation in A4, B4, C4; m * v transforms the
    /// point v.
    /// </summary>
    public struct Matrix4x4
    {
        public float A1, A2, A3, A4;
        public float B1, B2, B3, B4;
        public float C1, C2, C3, C4;
        public float D1, D2, D3, D4;

        public Matrix4x4(float a1, float a2, float a3, float a4, float b1, float b2, float b3, float b4,
            float c1, float c2, float c3, float c4, float d1, float d2, float d3, float d4)
        {
            A1 = a1; A2 = a2; A3 = a3; A4 = a4;
            B1 = b1; B2 = b2; B3 = b3; B4 = b4;
            C1 = c1; C2 = c2; C3 = c3; C4 = c4;
            D1 = d1; D2 = d2; D3 = d3; D4 = d4;
        }

        public static Matrix4x4 Identity
        {
            get { return new Matrix4x4(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
        }

        /// <summary>The transform that applies a first, then b: the matrix product b a.</summary>
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            return new Matrix4x4(
                b.A1 * a.A1 + b.A2 * a.B1 + b.A3 * a.C1 + b.A4 * a.D1,
                b.A1 * a.A2 + b.A2 * a.B2 + b.A3 * a.C2 + b.A4 * a.D2,
                b.A1 * a.A3 + b.A2 * a.B3 + b.A3 * a.C3 + b.A4 * a.D3,
                b.A1 * a.A4 + b.A2 * a.B4 + b.A3 * a.C4 + b.A4 * a.D4,
                b.B1 * a.A1 + b.B2 * a.B1 + b.B3 * a.C1 + b.B4 * a.D1,
                b.B1 * a.A2 + b.B2 * a.B2 + b.B3 * a.C2 + b.B4 * a.D2,
                b.B1 * a.A3 + b.B2 * a.B3 + b.B3 * a.C3 + b.B4 * a.D3,
                b.B1 * a.A4 + b.B2 * a.B4 + b.B3 * a.C4 + b.B4 * a.D4,
                b.C1 * a.A1 + b.C2 * a.B1 + b.C3 * a.C1 + b.C4 * a.D1,
                b.C1 * a.A2 + b.C2 * a.B2 + b.C3 * a.C2 + b.C4 * a.D2,
                b.C1 * a.A3 + b.C2 * a.B3 + b.C3 * a.C3 + b.C4 * a.D3,
                b.C1 * a.A4 + b.C2 * a.B4 + b.C3 * a.C4 + b.C4 * a.D4,
                b.D1 * a.A1 + b.D2 * a.B1 + b.D3 * a.C1 + b.D4 * a.D1,
                b.D1 * a.A2 + b.D2 * a.B2 + b.D3 * a.C2 + b.D4 * a.D2,
                b.D1 * a.A3 + b.D2 * a.B3 + b.D3 * a.C3 + b.D4 * a.D3,
                b.D1 * a.A4 + b.D2 * a.B4 + b.D3 * a.C4 + b.D4 * a.D4);
        }

        public static Vector3D operator *(Matrix4x4 m, Vector3D v)
        {
            return new Vector3D(
                m.A1 * v.X + m.A2 * v.Y + m.A3 * v.Z + m.A4,
                m.B1 * v.X + m.B2 * v.Y + m.B3 * v.Z + m.B4,
                m.C1 * v.X + m.C2 * v.Y + m.C3 * v.Z + m.C4);
        }
    }
}
