// Stand-in for the WW.Cad library, written from src/Program.cs's calls alone: ASCII DXF in and out,
// drawing to PDF (with PDFsharp), SVG and bitmaps (with System.Drawing). A .dwg is kept as DXF text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using WW.Cad.Drawing;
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
            // Only ASCII DXF is parsed: a binary DXF, which the public reader also accepts, fails
            // the first int.TryParse and ends in the exception below.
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
                // The file gets only ENTITIES and OBJECTS sections, with no HEADER, TABLES or
                // BLOCKS and no handles, whereas the public writer writes a complete DXF file.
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

    public class PdfExporter {
        private readonly Stream stream;
        private readonly PdfDocument document = new PdfDocument();

        public PdfExporter( Stream stream ) {
            this.stream = stream;
        }

        public void DrawPage( DxfModel model, GraphicsConfig config, Matrix4D transform, PaperSize paperSize ) {
            DrawPage( model, config, transform, 1, model.Layouts[0], null, paperSize );
        }

        /// <summary>
        /// Draws the layout's own entities on a new page, the transform giving points with Y up;
        /// scaling and viewports are not used.
        /// </summary>
        public void DrawPage( DxfModel model, GraphicsConfig config, Matrix4D transform, double scaling, DxfLayout layout, object viewports, PaperSize paperSize ) {
            PdfPage page = document.AddPage();
            page.Width = XUnit.FromPoint( paperSize.Width * 0.72 );
            page.Height = XUnit.FromPoint( paperSize.Height * 0.72 );
            using (XGraphics graphics = XGraphics.FromPdfPage( page )) {
                graphics.DrawRectangle( new XSolidBrush( XColor.FromArgb( config.BackColor.ToArgb() ) ), 0, 0, page.Width.Point, page.Height.Point );
                var pen = new XPen( XColor.FromArgb( config.ForeColor.ToArgb() ) );
                foreach (Point3D[] outline in layout.GetOutlines( transform )) {
                    graphics.DrawLines( pen, outline.Select( p => new XPoint( p.X, page.Height.Point - p.Y ) ).ToArray() );
                }
            }
        }

        public void EndDocument() {
            document.Save( stream, false );
        }
    }

    public class SvgExporter {
        private readonly Stream stream;
        private readonly PaperSize paperSize;

        public SvgExporter( Stream stream, PaperSize paperSize ) {
            this.stream = stream;
            this.paperSize = paperSize;
        }

        public float LineWidth { get; set; } = 1;
        public bool WriteBackgroundRectangle { get; set; } = true;
        public bool ExportCadLayersAsSvgGroups { get; set; } = true;

        /// <summary>
        /// Writes the model space on one SVG of the paper's size in tenths of a millimetre; all of it is
        /// on layer 0, as the stand-in keeps no layers.
        /// </summary>
        public void Draw( DxfModel model, GraphicsConfig config, Matrix4D transform ) {
            var writer = new StreamWriter( stream );
            writer.WriteLine( Format( "<svg xmlns='http://www.w3.org/2000/svg' width='{0}mm' height='{1}mm' viewBox='0 0 {2} {3}'>",
                                      paperSize.Width * 0.254, paperSize.Height * 0.254, paperSize.Width * 2.54, paperSize.Height * 2.54 ) );
            if (WriteBackgroundRectangle) {
                writer.WriteLine( "<rect width='100%' height='100%' fill='{0}'/>", ColorTranslator.ToHtml( config.BackColor ) );
            }
            writer.WriteLine( Format( "<g{0} fill='none' stroke='{1}' stroke-width='{2}'>", ExportCadLayersAsSvgGroups ? " id='0'" : "", ColorTranslator.ToHtml( config.ForeColor ), LineWidth ) );
            foreach (Point3D[] outline in model.Layouts[0].GetOutlines( transform )) {
                writer.WriteLine( "<polyline points='{0}'/>", string.Join( " ", outline.Select( p => Format( "{0},{1}", p.X, p.Y ) ) ) );
            }
            writer.WriteLine( "</g></svg>" );
            writer.Flush();
        }

        private static string Format( string format, params object[] args ) => string.Format( CultureInfo.InvariantCulture, format, args );
    }

    public static class ImageExporter {
        public static Bitmap CreateAutoSizedBitmap( DxfModel model, Matrix4D transform, GraphicsConfig config, Size size ) =>
            CreateAutoSizedBitmap( model, model.Layouts[0], null, transform, config, size );

        /// <summary>
        /// Draws the layout's own entities (viewports are not used) scaled to fill size on the limiting
        /// axis, up in the drawing up in the image; with nothing to draw, a blank bitmap of that size.
        /// </summary>
        public static Bitmap CreateAutoSizedBitmap( DxfModel model, DxfLayout layout, object viewports, Matrix4D transform, GraphicsConfig config, Size size ) {
            List<Point3D[]> outlines = layout.GetOutlines( transform );
            var bounds = new Bounds3D();
            foreach (Point3D point in outlines.SelectMany( o => o )) {
                bounds.Update( point );
            }
            double width = bounds.Corner2.X - bounds.Corner1.X, height = bounds.Corner2.Y - bounds.Corner1.Y;
            double scale = System.Math.Min( width > 0 ? (size.Width - 1) / width : double.MaxValue, height > 0 ? (size.Height - 1) / height : double.MaxValue );
            var bitmap = outlines.Count == 0 ? new Bitmap( size.Width, size.Height ) : new Bitmap( (int)(width * scale) + 1, (int)(height * scale) + 1 );
            using (Graphics graphics = Graphics.FromImage( bitmap ))
            using (var pen = new Pen( config.ForeColor )) {
                graphics.Clear( config.BackColor );
                foreach (Point3D[] outline in outlines) {
                    graphics.DrawLines( pen, outline.Select( p => new PointF( (float)((p.X - bounds.Corner1.X) * scale), (float)((bounds.Corner2.Y - p.Y) * scale) ) ).ToArray() );
                }
            }
            return bitmap;
        }

        public static void EncodeImageToBmp( Bitmap bitmap, Stream stream ) => bitmap.Save( stream, ImageFormat.Bmp );

        public static void EncodeImageToGif( Bitmap bitmap, Stream stream ) => bitmap.Save( stream, ImageFormat.Gif );

        public static void EncodeImageToTiff( Bitmap bitmap, Stream stream ) => bitmap.Save( stream, ImageFormat.Tiff );

        public static void EncodeImageToPng( Bitmap bitmap, Stream stream ) => bitmap.Save( stream, ImageFormat.Png );

        public static void EncodeImage( Bitmap bitmap, Stream stream, string mimeType, EncoderParameters encoderParameters ) =>
            bitmap.Save( stream, ImageCodecInfo.GetImageEncoders().First( c => c.MimeType == mimeType ), encoderParameters );
    }
}
