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

    public static class DxfUtil {
        public static Matrix4D GetScaleTransform( Point3D from1, Point3D from2, Point3D fromFixed, Point3D to1, Point3D to2, Point3D toFixed ) {
            double scaling;
            return GetScaleTransform( from1, from2, fromFixed, to1, to2, toFixed, out scaling );
        }

        /// <summary>
        /// Maps the box from1-from2 into the box to1-to2 with one uniform scale, each axis keeping the
        /// direction of to2 - to1 against from2 - from1, and fromFixed landing on toFixed.
        /// </summary>
        public static Matrix4D GetScaleTransform( Point3D from1, Point3D from2, Point3D fromFixed, Point3D to1, Point3D to2, Point3D toFixed, out double scaling ) {
            scaling = System.Math.Min( Ratio( from1.X, from2.X, to1.X, to2.X ), Ratio( from1.Y, from2.Y, to1.Y, to2.Y ) );
            var scale = new Vector3D( scaling * System.Math.Sign( (from2.X - from1.X) * (to2.X - to1.X) ),
                                      scaling * System.Math.Sign( (from2.Y - from1.Y) * (to2.Y - to1.Y) ), scaling );
            return new Matrix4D( scale, new Vector3D( toFixed.X - scale.X * fromFixed.X, toFixed.Y - scale.Y * fromFixed.Y, toFixed.Z - scale.Z * fromFixed.Z ) );
        }

        private static double Ratio( double from1, double from2, double to1, double to2 ) =>
            from1 == from2 ? double.PositiveInfinity : System.Math.Abs( (to2 - to1) / (from2 - from1) );
    }
}
