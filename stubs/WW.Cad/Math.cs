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
}
