// Stand-in for the WW.Cad library, written from src/Program.cs's calls alone: LINE, CIRCLE, LWPOLYLINE.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WW.Cad.IO;
using WW.Math;

namespace WW.Cad.Model.Entities {
    public abstract class DxfEntity {
        internal abstract string EntityType { get; }

        internal abstract void ReadGroup( int code, double value );

        internal abstract void WriteGroups( TextWriter writer );

        /// <summary>
        /// The outline in drawing order; a closed one repeats its first point.
        /// </summary>
        public abstract Point3D[] GetOutline();

        /// <summary>
        /// Groups firstCode, firstCode + 10 and firstCode + 20 are X, Y and Z.
        /// </summary>
        protected static void ReadPoint( ref Point3D point, int firstCode, int code, double value ) {
            if (code == firstCode) {
                point.X = value;
            } else if (code == firstCode + 10) {
                point.Y = value;
            } else if (code == firstCode + 20) {
                point.Z = value;
            }
        }
    }

    public class DxfLine : DxfEntity {
        public Point3D Start, End;

        internal override string EntityType => "LINE";

        internal override void ReadGroup( int code, double value ) {
            ReadPoint( ref Start, 10, code, value );
            ReadPoint( ref End, 11, code, value );
        }

        internal override void WriteGroups( TextWriter writer ) =>
            DxfWriter.WriteGroups( writer, 10, Start.X, 20, Start.Y, 30, Start.Z, 11, End.X, 21, End.Y, 31, End.Z );

        public override Point3D[] GetOutline() => new[] { Start, End };
    }

    public class DxfCircle : DxfEntity {
        public Point3D Center;
        public double Radius;

        internal override string EntityType => "CIRCLE";

        /// <summary>
        /// Group 210, the extrusion direction, is not read, so the center is taken as world
        /// coordinates; in DXF a CIRCLE's center is in its object coordinate system.
        /// </summary>
        internal override void ReadGroup( int code, double value ) {
            ReadPoint( ref Center, 10, code, value );
            if (code == 40) {
                Radius = value;
            }
        }

        internal override void WriteGroups( TextWriter writer ) =>
            DxfWriter.WriteGroups( writer, 10, Center.X, 20, Center.Y, 30, Center.Z, 40, Radius );

        public override Point3D[] GetOutline() =>
            Enumerable.Range( 0, 65 ).Select( i => new Point3D( Center.X + Radius * System.Math.Cos( i * System.Math.PI / 32 ),
                                                                Center.Y + Radius * System.Math.Sin( i * System.Math.PI / 32 ), Center.Z ) ).ToArray();
    }

    public class DxfLwPolyline : DxfEntity {
        public List<Point3D> Vertices = new List<Point3D>();
        public bool Closed;

        internal override string EntityType => "LWPOLYLINE";

        /// <summary>
        /// Groups 38 (elevation) and 42 (bulge) are ignored, so vertices lie at Z 0 and every
        /// segment is straight; DXF draws a bulged segment as an arc.
        /// </summary>
        internal override void ReadGroup( int code, double value ) {
            if (code == 10) {
                Vertices.Add( new Point3D( value, 0, 0 ) );
            } else if (code == 20) {
                Vertices[Vertices.Count - 1] = new Point3D( Vertices[Vertices.Count - 1].X, value, 0 );
            } else if (code == 70) {
                Closed = ((int)value & 1) != 0;
            }
        }

        internal override void WriteGroups( TextWriter writer ) {
            DxfWriter.WriteGroups( writer, 90, Vertices.Count, 70, Closed ? 1 : 0 );
            foreach (Point3D vertex in Vertices) {
                DxfWriter.WriteGroups( writer, 10, vertex.X, 20, vertex.Y );
            }
        }

        public override Point3D[] GetOutline() => Vertices.Concat( Vertices.Take( Closed ? 1 : 0 ) ).ToArray();
    }
}
