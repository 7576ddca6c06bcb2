// Stand-in for HelixToolkit.Wpf, the 3D renderer: only the members Multi_converter calls.
// It renders and writes nothing; the real library replaces it on Windows.
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]

namespace HelixToolkit.Wpf
{
    /// <summary>A Viewport3D, so its Children take the window's ModelVisual3D.</summary>
    public class HelixViewport3D : Viewport3D
    {
        /// <summary>Writes nothing: exporting the scene is the renderer's work.</summary>
        public void Export(string fileName)
        {
        }
    }

    public class ModelImporter
    {
        /// <summary>Returns an empty group: reading the file is the renderer's work.</summary>
        public Model3DGroup Load(string path)
        {
            return new Model3DGroup();
        }
    }
}
