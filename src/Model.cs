/*
 * Flattens an Assimp node tree into one scaled vertex list plus faces stored as vertex-index
 * arrays. ProcessNodes combines each node's transform with its parent's, passes the node's meshes
 * to ProcessMeshes, then recurses into the children. ProcessMeshes offsets face indices by
 * CurrentIndex so they still point at the right vertices once several meshes share one list.
 * GetSafeString replaces a fixed set of punctuation characters with underscores.
 */
using Assimp;
using System.Text.RegularExpressions;
using Tekla.Structures.Geometry3d;

namespace Multi_converter
{
    public class BrepScene
    {
        public System.Collections.Generic.List<Vector> Vertices;
        public System.Collections.Generic.List<int[]> Wires;
        public System.Collections.Generic.Dictionary<int, int[][]> innerWires;
        public int CurrentIndex;
        public double Scale;

        public BrepScene(double Echelle)
        {
            Vertices = new System.Collections.Generic.List<Vector>();
            Wires = new System.Collections.Generic.List<int[]>();
            innerWires = new System.Collections.Generic.Dictionary<int, int[][]>();
            CurrentIndex = 0;
            // Scale is the reciprocal of the argument: an argument of 1000 gives 0.001, so a
            // coordinate of 2500 is stored as 2.5.
            Scale = (1.0 / Echelle);
        }

        public void ProcessMeshes(System.Collections.Generic.List<int> MeshIndices, System.Collections.Generic.List<Mesh> Meshes, Matrix4x4 Transform)
        {
            foreach (int MeshId in MeshIndices)
            {
                // Indices past the end of Meshes, or slots holding null, are skipped silently.
                if (Meshes.Count > MeshId && Meshes[MeshId] != null)
                {
                    Mesh Mesh = Meshes[MeshId];
                    foreach (Vector3D V in Mesh.Vertices)
                    {
                        Vector3D TransformedVertex = Transform * V;
                        Vertices.Add(new Tekla.Structures.Geometry3d.Vector(TransformedVertex.X * Scale, TransformedVertex.Y * Scale, TransformedVertex.Z * Scale));

                    }
                    foreach (Face Face in Mesh.Faces)
                    {
                        System.Collections.Generic.List<int> FaceIndices = new System.Collections.Generic.List<int>();
                        foreach (int Index in Face.Indices)
                            FaceIndices.Add(Index + CurrentIndex);
                        Wires.Add(FaceIndices.ToArray());
                    }

                    // This must follow the vertex loop so the next mesh's offset counts every
                    // vertex added so far.
                    CurrentIndex = Vertices.Count;
                }
            }
        }
    }

    public static class Addon
    {
        public static string GetSafeString(this string inString)
        {
            return Regex.Replace(inString, @"[,.;:%&/*!?)}({²#¨$@]", "_");
        }

        public static void ProcessNodes(this Node Node, Matrix4x4 Parent, ref BrepScene brepScene, System.Collections.Generic.List<Mesh> Meshes)
        {
            // This overwrites the node's own transform with the combined one, so a second pass
            // over the same tree would apply the parent transforms again.
            Node.Transform = Node.Transform * Parent;
            brepScene.ProcessMeshes(Node.MeshIndices, Meshes, Node.Transform);

            foreach (Node child in Node.Children)
                ProcessNodes(child, Node.Transform, ref brepScene, Meshes);
        }
    }
}
