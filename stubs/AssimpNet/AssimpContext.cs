// Replacement for AssimpNet's importer, handing on to the system's assimp (libassimp.so.5, from
// Debian's libassimp5): only what Multi_converter calls. The native scene is copied into the
// classes of Scene.cs and released.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Assimp
{
    /// <summary>
    /// Declares a single flag, where AssimpNet's PostProcessSteps lists every assimp
    /// post-processing step; the value is cast and passed to aiImportFile as it is.
    /// </summary>
    [Flags]
    public enum PostProcessSteps
    {
        FindInvalidData = 0x20000
    }

    public class AssimpContext : IDisposable
    {
        private const string Library = "libassimp.so.5";

        [DllImport(Library)]
        private static extern IntPtr aiImportFile([MarshalAs(UnmanagedType.LPStr)] string file, uint flags);

        [DllImport(Library)]
        private static extern void aiReleaseImport(IntPtr scene);

        [DllImport(Library)]
        private static extern IntPtr aiGetErrorString();

        /// <summary>Reads a 3D file; a file that assimp cannot read throws with assimp's message.</summary>
        public Scene ImportFile(string file, PostProcessSteps postProcessFlags)
        {
            IntPtr nativeScene = aiImportFile(file, (uint)postProcessFlags);
            if (nativeScene == IntPtr.Zero)
                throw new InvalidDataException(Marshal.PtrToStringAnsi(aiGetErrorString()));
            try
            {
                AiScene scene = Marshal.PtrToStructure<AiScene>(nativeScene);
                Scene result = new Scene();
                foreach (IntPtr mesh in ReadPointers(scene.Meshes, scene.NumMeshes))
                    result.Meshes.Add(ReadMesh(Marshal.PtrToStructure<AiMesh>(mesh)));
                result.RootNode = ReadNode(scene.RootNode);
                return result;
            }
            finally
            {
                aiReleaseImport(nativeScene);
            }
        }

        /// <summary>Each import releases its native scene itself, so nothing is left to release here.</summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Only the transform, the mesh indices and the children are read; AssimpNet's Node also
        /// carries the node's name and parent.
        /// </summary>
        private static Node ReadNode(IntPtr nativeNode)
        {
            AiNode node = Marshal.PtrToStructure<AiNode>(nativeNode);
            float[] m = node.Transformation;
            Node result = new Node
            {
                Transform = new Matrix4x4(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15])
            };
            result.MeshIndices.AddRange(ReadIntegers(node.Meshes, node.NumMeshes));
            foreach (IntPtr child in ReadPointers(node.Children, node.NumChildren))
                result.Children.Add(ReadNode(child));
            return result;
        }

        /// <summary>
        /// Only positions and face indices are copied; normals, texture coordinates, colours,
        /// material index and primitive type, which AssimpNet's Mesh exposes, are dropped.
        /// </summary>
        private static Mesh ReadMesh(AiMesh mesh)
        {
            Mesh result = new Mesh();
            float[] coordinates = new float[mesh.NumVertices * 3];
            if (coordinates.Length > 0) Marshal.Copy(mesh.Vertices, coordinates, 0, coordinates.Length);
            for (int i = 0; i < coordinates.Length; i += 3)
                result.Vertices.Add(new Vector3D(coordinates[i], coordinates[i + 1], coordinates[i + 2]));
            int faceSize = Marshal.SizeOf<AiFace>();
            for (int i = 0; i < mesh.NumFaces; i++)
            {
                AiFace face = Marshal.PtrToStructure<AiFace>(mesh.Faces + i * faceSize);
                Face resultFace = new Face();
                resultFace.Indices.AddRange(ReadIntegers(face.Indices, face.NumIndices));
                result.Faces.Add(resultFace);
            }
            return result;
        }

        private static int[] ReadIntegers(IntPtr values, uint count)
        {
            int[] result = new int[count];
            if (count > 0) Marshal.Copy(values, result, 0, result.Length);
            return result;
        }

        private static IntPtr[] ReadPointers(IntPtr values, uint count)
        {
            IntPtr[] result = new IntPtr[count];
            if (count > 0) Marshal.Copy(values, result, 0, result.Length);
            return result;
        }

        // The leading fields of assimp's C structures (scene.h, mesh.h), as far as they are read.
        [StructLayout(LayoutKind.Sequential)]
        private struct AiScene
        {
            public uint Flags;
            public IntPtr RootNode;
            public uint NumMeshes;
            public IntPtr Meshes;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct AiNode
        {
            public uint NameLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] NameData;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public float[] Transformation;
            public IntPtr Parent;
            public uint NumChildren;
            public IntPtr Children;
            public uint NumMeshes;
            public IntPtr Meshes;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct AiMesh
        {
            public uint PrimitiveTypes;
            public uint NumVertices;
            public uint NumFaces;
            public IntPtr Vertices;
            public IntPtr Normals;
            public IntPtr Tangents;
            public IntPtr Bitangents;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public IntPtr[] Colors;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public IntPtr[] TextureCoords;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public uint[] NumUVComponents;
            public IntPtr Faces;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct AiFace
        {
            public uint NumIndices;
            public IntPtr Indices;
        }
    }
}
