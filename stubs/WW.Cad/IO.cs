// Stand-in for the WW.Cad library, written from src/Program.cs's calls alone: ASCII DXF in and out,
// drawing to PDF (with PDFsharp), SVG and bitmaps (with System.Drawing). A .dwg is kept as DXF text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Objects;
using WW.Math;

namespace WW.Cad.IO {
    public static class DxfReader {
        /// <summary>
        /// Keeps the LINE, CIRCLE and LWPOLYLINE entities of the ENTITIES section, each in the layout
        /// that its group 410 names, else in model space, and adds a layout for each LAYOUT object.
        /// </summary>
        public static DxfModel Read( string path ) {
            string[] lines = File.ReadAllLines( path );
            var model = new DxfModel();
            string section = null, type = null, layoutName = null;
            DxfEntity entity = null;
            int code;
            for (int i = 0; i + 1 < lines.Length && int.TryParse( lines[i], out code ); i += 2) {
                string value = lines[i + 1].Trim();
                if (code == 0) {
                    if (entity != null || layoutName != null) {
                        DxfLayout layout = model.Layouts.Find( l => l.Name == (layoutName ?? "Model") );
                        if (layout == null) {
                            layout = new DxfLayout( layoutName );
                            model.Layouts.Add( layout );
                        }
                        if (entity != null) {
                            layout.Entities.Add( entity );
                        }
                    }
                    if (value == "EOF") {
                        return model;
                    }
                    type = value;
                    layoutName = null;
                    entity = section != "ENTITIES" ? null : value == "LINE" ? new DxfLine() : value == "CIRCLE" ? new DxfCircle() : value == "LWPOLYLINE" ? (DxfEntity)new DxfLwPolyline() : null;
                } else if (code == 2 && type == "SECTION") {
                    section = value;
                } else if (entity != null && code == 410 || type == "LAYOUT" && section == "OBJECTS" && code == 1) {
                    layoutName = value;
                } else if (entity != null && code >= 10 && code < 100) {
                    entity.ReadGroup( code, double.Parse( value, CultureInfo.InvariantCulture ) );
                }
            }
            throw new InvalidDataException( path + " is not an ASCII DXF file." );
        }
    }

    public static class DxfWriter {
        /// <summary>
        /// Entities on layer 0, those of paper layouts with their layout's name; a LAYOUT per layout.
        /// </summary>
        public static void Write( string path, DxfModel model ) {
            using (var writer = new StreamWriter( path )) {
                WriteGroups( writer, 0, "SECTION", 2, "ENTITIES" );
                foreach (DxfLayout layout in model.Layouts) {
                    foreach (DxfEntity entity in layout.Entities) {
                        WriteGroups( writer, 0, entity.EntityType, 8, 0 );
                        if (layout != model.Layouts[0]) {
                            WriteGroups( writer, 67, 1, 410, layout.Name );
                        }
                        entity.WriteGroups( writer );
                    }
                }
                WriteGroups( writer, 0, "ENDSEC", 0, "SECTION", 2, "OBJECTS" );
                foreach (DxfLayout layout in model.Layouts) {
                    WriteGroups( writer, 0, "LAYOUT", 1, layout.Name );
                }
                WriteGroups( writer, 0, "ENDSEC", 0, "EOF" );
            }
        }

        internal static void WriteGroups( TextWriter writer, params object[] items ) {
            foreach (object item in items) {
                writer.WriteLine( Convert.ToString( item, CultureInfo.InvariantCulture ) );
            }
        }
    }

    public static class DwgReader {
        public static DxfModel Read( string path ) => DxfReader.Read( path );
    }

    public static class DwgWriter {
        public static void Write( string path, DxfModel model ) => DxfWriter.Write( path, model );
    }
}
