// Stand-in for the WW.Cad library, written from src/Program.cs's calls alone: points, transform, bounds.
namespace WW.Math {
    public struct Vector3D {
        public double X, Y, Z;

        public Vector3D( double x, double y, double z ) {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3D operator *( Vector3D v, double factor ) => new Vector3D( v.X * factor, v.Y * factor, v.Z * factor );
    }

    public struct Point3D {
        public double X, Y, Z;

        public Point3D( double x, double y, double z ) {
            X = x;
            Y = y;
            Z = z;
        }

        public Point3D( Vector3D v ) : this( v.X, v.Y, v.Z ) {
        }
    }

    /// <summary>
    /// A scale and then a translation per axis.
    /// </summary>
    public class Matrix4D {
        public static readonly Matrix4D Identity = new Matrix4D( new Vector3D( 1, 1, 1 ), new Vector3D() );

        private readonly Vector3D scale, translation;

        public Matrix4D( Vector3D scale, Vector3D translation ) {
            this.scale = scale;
            this.translation = translation;
        }

        public Point3D Transform( Point3D p ) => new Point3D( p.X * scale.X + translation.X, p.Y * scale.Y + translation.Y, p.Z * scale.Z + translation.Z );
    }

    /// <summary>
    /// Empty, with infinite corners and a NaN center, until a point is added.
    /// </summary>
    public class Bounds3D {
        public Point3D Corner1 { get; private set; } = new Point3D( new Vector3D( 1, 1, 1 ) * double.PositiveInfinity );
        public Point3D Corner2 { get; private set; } = new Point3D( new Vector3D( 1, 1, 1 ) * double.NegativeInfinity );
        public Point3D Center => new Point3D( (Corner1.X + Corner2.X) / 2, (Corner1.Y + Corner2.Y) / 2, (Corner1.Z + Corner2.Z) / 2 );

        public void Update( Point3D p ) {
            Corner1 = new Point3D( System.Math.Min( Corner1.X, p.X ), System.Math.Min( Corner1.Y, p.Y ), System.Math.Min( Corner1.Z, p.Z ) );
            Corner2 = new Point3D( System.Math.Max( Corner2.X, p.X ), System.Math.Max( Corner2.Y, p.Y ), System.Math.Max( Corner2.Z, p.Z ) );
        }
    }
}
