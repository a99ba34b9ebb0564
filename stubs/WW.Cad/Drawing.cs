// Stand-in for the WW.Cad library, written from src/Program.cs's calls alone: measuring, colours.
using System.Drawing;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Objects;
using WW.Math;

namespace WW.Cad.Drawing {
    public class BoundsCalculator {
        public Bounds3D Bounds { get; private set; }

        public void GetBounds( DxfModel model ) {
            GetBounds( model, model.Layouts[0] );
        }

        public void GetBounds( DxfModel model, DxfLayout layout ) {
            Bounds = new Bounds3D();
            foreach (DxfEntity entity in layout.Entities) {
                foreach (Point3D point in entity.GetOutline()) {
                    Bounds.Update( point );
                }
            }
        }
    }

    /// <summary>
    /// The stand-in draws white backgrounds with black lines only.
    /// </summary>
    public class GraphicsConfig {
        public static readonly GraphicsConfig WhiteBackgroundCorrectForBackColor = new GraphicsConfig();
        public static readonly GraphicsConfig AcadLikeWithWhiteBackground = new GraphicsConfig();

        public Color BackColor { get; } = Color.White;
        public Color ForeColor { get; } = Color.Black;
    }
}
