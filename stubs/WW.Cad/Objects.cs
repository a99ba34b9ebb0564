// Stand-in for the WW.Cad library, written from src/Program.cs's calls alone: layouts.
using System.Collections.Generic;
using System.Linq;
using WW.Cad.Model.Entities;
using WW.Math;

namespace WW.Cad.Model.Objects {
    public class DxfLayout {
        public DxfLayout( string name ) {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The layout's own entities; those of the Model layout are the model space.
        /// </summary>
        public List<DxfEntity> Entities { get; } = new List<DxfEntity>();

        /// <summary>
        /// The entities' outlines of two points or more, through the transform.
        /// </summary>
        internal List<Point3D[]> GetOutlines( Matrix4D transform ) =>
            Entities.Select( e => e.GetOutline().Select( transform.Transform ).ToArray() ).Where( o => o.Length > 1 ).ToList();
    }
}
