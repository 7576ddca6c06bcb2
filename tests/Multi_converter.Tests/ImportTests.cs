/*
 * Feeds small OBJ and COLLADA texts through AssimpContext and Addon.ProcessNodes into a BrepScene,
 * then checks the FacetedBrep built from it. Each test instance gets its own temporary folder,
 * made in the constructor and deleted with its contents in Dispose; xUnit creates a new instance
 * for each test. Vertices are compared rounded to six decimals.
 */
using System;
using System.IO;
using System.Linq;
using Assimp;
using Multi_converter;
using Tekla.Structures.Geometry3d;
using Xunit;

namespace Multi_converter.Tests
{
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// The Guid's "N" form, 32 hex digits without hyphens, keeps each instance's folder apart
        /// from every other.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "MultiConverterImport_" + Guid.NewGuid().ToString("N"));

        public ImportTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // The Import button's steps: read the file, walk its nodes at the given scale, build the brep.
        private FacetedBrep Import(string fileName, string content, double echelle)
        {
            string path = Path.Combine(folder, fileName);
            File.WriteAllText(path, content);
            // Only FindInvalidData is requested, with no triangulation, so a four-sided OBJ face
            // reaches ProcessNodes as one face of four indices.
            Scene scene = new AssimpContext().ImportFile(path, PostProcessSteps.FindInvalidData);
            BrepScene mesh = new BrepScene(echelle);
            Addon.ProcessNodes(scene.RootNode, Matrix4x4.Identity, ref mesh, scene.Meshes);
            return new FacetedBrep(mesh.Vertices.ToArray(), mesh.Wires.ToArray(), mesh.innerWires);
        }

        private static double[] Coordinates(Vector v)
        {
            return new[] { Math.Round(v.X, 6), Math.Round(v.Y, 6), Math.Round(v.Z, 6) };
        }

        [Fact]
        public void TwoObjectsBecomeOneBrepWithEachFaceOnItsOwnVertices()
        {
            FacetedBrep brep = Import("two.obj",
                "o first\nv 0 0 0\nv 1000 0 0\nv 0 2000 0\nf 1 2 3\n" +
                "o second\nv 0 0 3000\nv 1000 0 3000\nv 1000 1000 3000\nv 0 1000 3000\nf 4 5 6 7\n", 1000);

            // The 7 vertices are the triangle's 3 plus the quad's 4; the quad's four indices all
            // fall in 3 to 6, so each mesh's vertices are appended after the previous mesh's, not
            // shared.
            Assert.Equal(2, brep.OuterWires.Count);
            Assert.Equal(7, brep.Vertices.Count);
            // With the scale 1000, the OBJ vertex (0, 2000, 0) ends at (0, 2, 0), and the second
            // object's z of 3000 ends at 3.
            Assert.Contains(brep.Vertices, v => Coordinates(v).SequenceEqual(new double[] { 0, 2, 0 }));
            Assert.All(brep.OuterWires[0], i => Assert.Equal(0, brep.Vertices[i].Z, 6));
            Assert.Equal(4, brep.OuterWires[1].Length);
            Assert.All(brep.OuterWires[1], i => Assert.InRange(i, 3, 6));
            Assert.All(brep.OuterWires[1], i => Assert.Equal(3, brep.Vertices[i].Z, 6));
        }

        [Fact]
        public void ChildVerticesArePlacedByTheirOwnTransformThenTheParents()
        {
            // The parent turns 90 degrees about Z; the child moves 1000 along X inside it.
            FacetedBrep brep = Import("nested.dae", @"<?xml version=""1.0"" encoding=""utf-8""?>
<COLLADA xmlns=""http://www.collada.org/2005/11/COLLADASchema"" version=""1.4.1"">
  <asset><unit name=""meter"" meter=""1""/><up_axis>Y_UP</up_axis></asset>
  <library_geometries>
    <geometry id=""triangle"">
      <mesh>
        <source id=""positions"">
          <float_array id=""positions-array"" count=""9"">0 0 0 0 0 1000 0 1000 0</float_array>
          <technique_common>
            <accessor source=""#positions-array"" count=""3"" stride=""3"">
              <param name=""X"" type=""float""/><param name=""Y"" type=""float""/><param name=""Z"" type=""float""/>
            </accessor>
          </technique_common>
        </source>
        <vertices id=""vertices""><input semantic=""POSITION"" source=""#positions""/></vertices>
        <triangles count=""1""><input semantic=""VERTEX"" source=""#vertices"" offset=""0""/><p>0 1 2</p></triangles>
      </mesh>
    </geometry>
  </library_geometries>
  <library_visual_scenes>
    <visual_scene id=""scene"">
      <node id=""parent"">
        <matrix>0 -1 0 0 1 0 0 0 0 0 1 0 0 0 0 1</matrix>
        <node id=""child"">
          <matrix>1 0 0 1000 0 1 0 0 0 0 1 0 0 0 0 1</matrix>
          <instance_geometry url=""#triangle""/>
        </node>
      </node>
    </visual_scene>
  </library_visual_scenes>
  <scene><instance_visual_scene url=""#scene""/></scene>
</COLLADA>", 1000);

            // Traced for vertex (0, 0, 1000): the child's row-major matrix adds 1000 to x, giving
            // (1000, 0, 1000); the parent's rows (0 -1 0), (1 0 0), (0 0 1) map that to (0, 1000,
            // 1000); the scale 1000 gives (0, 1, 1). The same steps take (0, 0, 0) to (0, 1, 0)
            // and (0, 1000, 0) to (-1, 1, 0), in face order.
            Assert.Single(brep.OuterWires);
            Assert.Equal(new[] { new double[] { 0, 1, 0 }, new double[] { 0, 1, 1 }, new double[] { -1, 1, 0 } },
                brep.OuterWires[0].Select(i => Coordinates(brep.Vertices[i])).ToArray());
        }

        [Fact]
        public void MeshIndexOutsideTheSceneAddsNothing()
        {
            // Mesh index 0 points into an empty mesh list; the asserts require ProcessNodes to
            // skip it rather than throw or add anything.
            Node node = new Node { Transform = Matrix4x4.Identity };
            node.MeshIndices.Add(0);
            BrepScene mesh = new BrepScene(1000);
            Addon.ProcessNodes(node, Matrix4x4.Identity, ref mesh, new System.Collections.Generic.List<Mesh>());
            Assert.Empty(mesh.Vertices);
            Assert.Empty(mesh.Wires);
        }
    }
}
