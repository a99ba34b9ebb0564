// Stand-in for the WW.Cad library, written from src/Program.cs's calls alone: the drawing, the scale transform.
using System.Collections.Generic;
using WW.Cad.Model.Objects;
using WW.Math;

namespace WW.Cad.Model {
    public class DxfModel {
        public DxfModel() {
            ActiveLayout = new DxfLayout( "Model" );
            Layouts.Add( ActiveLayout );
        }

        /// <summary>
        /// The Model layout, whose entities are the model space, then the paper layouts.
        /// </summary>
        public List<DxfLayout> Layouts { get; } = new List<DxfLayout>();

        public DxfLayout ActiveLayout { get; set; }
    }
}
