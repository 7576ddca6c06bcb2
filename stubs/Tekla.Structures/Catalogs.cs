// Stand-in for the host CAD program's API (Tekla.Structures.Catalogs): the shape catalog, kept
// in memory and empty at start.
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.TeklaStructuresInternal;

namespace Tekla.Structures.Catalogs
{
    public enum ShapeUpAxis
    {
        Y_Axis
    }

    public class ShapeItem
    {
        public string Name { get; set; }
        public FacetedBrep ShapeFacetedBrep { get; set; }
        public ShapeUpAxis UpAxis { get; set; }

        /// <summary>
        /// Always true, appending even duplicates with no check of name or brep; the host's Insert
        /// can fail and return false.
        /// </summary>
        public bool Insert()
        {
            HostState.Shapes.Add(this);
            return true;
        }

        public bool Delete()
        {
            return HostState.Shapes.Remove(this);
        }
    }

    public class CatalogHandler
    {
        public ShapeItemEnumerator GetShapeItems()
        {
            return new ShapeItemEnumerator(HostState.Shapes);
        }
    }

    public class ShapeItemEnumerator
    {
        private readonly IEnumerator<ShapeItem> shapes;

        internal ShapeItemEnumerator(List<ShapeItem> shapes)
        {
            this.shapes = new List<ShapeItem>(shapes).GetEnumerator();
        }

        public ShapeItem Current
        {
            get { return shapes.Current; }
        }

        public bool MoveNext()
        {
            return shapes.MoveNext();
        }
    }
}
