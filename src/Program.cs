/*
 * Converts a CAD drawing into the format chosen on the command line, reading it as DWG when the
 * input extension is .dwg and as DXF otherwise. Options holds the parsed arguments and fills in
 * defaults for image size and JPEG quality. Main parses the arguments, loads the model once, then
 * branches: PDF gets a page per layout, ps and svg both go through the SvgExporter path over the
 * whole model, dxf and dwg rewrite the model, and the raster formats render one bitmap per layout.
 * For raster output the written file names are listed in a text file beside the destination.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Text.RegularExpressions;
using CommandLine;
using WW.Cad.Base;
using WW.Cad.Drawing;
using WW.Cad.IO;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Objects;
using WW.Math;

namespace CadLibConv {
    /// <summary>
    /// The -f value is parsed into one of these names: pdf, ps and svg take the shared stream path,
    /// dxf and dwg rewrite the model, and the rest are raster encodings.
    /// </summary>
    enum ConvertFormat {
        pdf,
        bmp,
        jpg,
        tif,
        png,
        gif,
        dwg,
        dxf,
        ps,
        svg
    }

    /// <summary>
    /// Filled by the command line parser. A stored zero counts as not given, so each numeric getter
    /// substitutes a default, and an explicit 0 also yields that default.
    /// </summary>
    class Options {
        private int width;

        [Option('i', "input", Required = true)]
        public string Src { get; set; }

        [Option('o', "output", Required = true)]
        public string Dest { get; set; }

        [Option('f', "format", Required = true)]
        public ConvertFormat format { get; set; }

        [Option('w', "width", Required = false)]
        public int Width {
            get {
                // For example, omitting -w or passing -w 0 gives 8000 pixels for the raster bitmap
                // width.
                return width != 0 ? width : 8000;
            }

            set {
                width = value;
            }
        }

        private int height;
        [Option('h', "height", Required = false)]
        public int Height {
            get {
                // Same rule as Width: 0 or absent becomes 8000 pixels of bitmap height.
                return height != 0 ? height : 8000;
            }

            set {
                height = value;
            }
        }

        private int quality;
        [Option('q', "quality", Required = false)]
        public int Quality {
            get {
                // Default 80; it is read only by the jpg case, where it becomes the JPEG
                // Encoder.Quality parameter.
                return quality != 0 ? quality : 80;
            }

            set {
                quality = value;
            }
        }

    }

    class Program {
        /// <summary>
        /// Joins the invalid file name and invalid path character sets into one escaped regex
        /// character class and replaces each match with replaceChar, so "A/B.png" with "_" becomes
        /// "A_B.png". Callers pass only a file name, never a full path, so directory separators
        /// survive.
        /// </summary>
        public static string RemoveInvalidFilePathCharacters( string filename, string replaceChar ) {
            string regexSearch = new string( Path.GetInvalidFileNameChars() ) + new string( Path.GetInvalidPathChars() );
            Regex regex = new Regex( string.Format( "[{0}]", Regex.Escape( regexSearch ) ) );
            return regex.Replace( filename, replaceChar );
        }

        static void Main( string[] args ) {
            Options options = new Options();

            // WithParsed swaps in the parsed instance; any other result, such as missing required
            // options, exits with code -1 before the model is touched.
            if (Parser.Default.ParseArguments<Options>( args ).WithParsed( parsed => options = parsed ).Tag != ParserResultType.Parsed) {
                Console.Error.WriteLine("Command line is invalid");
                Environment.Exit(-1);
            }

            string src = options.Src;
            string dest = options.Dest;

            DxfModel model = null;

            try {
                var extension = Path.GetExtension( src );
                // Case-insensitive comparison, so ".DWG" also selects the DWG reader; every other
                // extension is handed to the DXF reader.
                if (string.Compare( extension, ".dwg", true ) == 0) {
                    model = DwgReader.Read( src );
                } else {
                    model = DxfReader.Read( src );
                }
            } catch (Exception ex) {
                // A read failure exits with code 1, so the code below can rely on model being
                // non-null.
                Console.Error.WriteLine( "Error occurred: " + ex.Message );
                Environment.Exit( 1 );
            }

            Stream stream;

            // Both vector branches write into one created file that is closed when this using
            // block ends.
            if (options.format == ConvertFormat.pdf || options.format == ConvertFormat.ps || options.format == ConvertFormat.svg) {
                using (stream = File.Create( dest )) {
                    if (options.format == ConvertFormat.pdf) {
                        PdfExporter pdfExporter = new PdfExporter( stream );

                        PaperSize paperSizeLetter = PaperSizes.GetPaperSize( PaperKind.Letter );
                        // Dividing by 100 turns hundredths of an inch into inches, and the later
                        // multiplication by 72 gives points: a width of 850 becomes 8.5 inches, or
                        // 612 points, and the 0.5 margin becomes 36 points.
                        float paperSizeX = paperSizeLetter.Width / 100f;
                        float paperSizeY = paperSizeLetter.Height / 100f;
                        float margin = 0.5f;

                        int i = 1;

                        // Declared outside the loop, but once it is set the loop breaks, so it
                        // never carries over to another layout.
                        bool useWholeModel = false;

                        foreach (DxfLayout layout in model.Layouts) {
                            Console.WriteLine( "Layout " + i++ + ": " + layout.Name );

                            var boundCalculator = new BoundsCalculator();
                            boundCalculator.GetBounds( model, layout );

                            var modelBounds = boundCalculator.Bounds;
                            // A NaN or infinite centre means the layout bounds came out empty, so
                            // the whole model's bounds are used instead and only one page is
                            // drawn; later layouts get no page.
                            if (double.IsNaN( modelBounds.Center.X ) || double.IsInfinity( modelBounds.Center.X )) {
                                boundCalculator.GetBounds( model );
                                modelBounds = boundCalculator.Bounds;
                                useWholeModel = true;
                            }

                            double z = 0;
                            // Maps the model bounds into the page area inside the margins,
                            // anchoring the model's top centre to the page's top centre; z is
                            // filled here and passed on to the per-layout DrawPage call.
                            Matrix4D scaleMatrix = DxfUtil.GetScaleTransform( modelBounds.Corner1, modelBounds.Corner2,
                                                                              new Point3D( modelBounds.Center.X, modelBounds.Corner2.Y, 0 ),
                                                                              new Point3D( new Vector3D( margin, margin, 0 ) * 72d ),
                                                                              new Point3D( new Vector3D( paperSizeX - margin, paperSizeY - margin, 0 ) * 72d ),
                                                                              new Point3D( new Vector3D( paperSizeX / 2, paperSizeY - margin, 0 ) * 72d ),
                                                                              out z );
                            if (useWholeModel) {
                                pdfExporter.DrawPage( model, GraphicsConfig.WhiteBackgroundCorrectForBackColor, scaleMatrix, paperSizeLetter );
                                break;
                            }
                            pdfExporter.DrawPage( model, GraphicsConfig.WhiteBackgroundCorrectForBackColor, scaleMatrix, z, layout, null, paperSizeLetter );
                        }

                        // Must follow all DrawPage calls and run before the using block closes the
                        // stream.
                        pdfExporter.EndDocument();
                    } else {
                        // Unlike PDF, this path bounds and draws the whole model once, without
                        // regard to layouts.
                        BoundsCalculator boundCalculator = new BoundsCalculator();
                        boundCalculator.GetBounds( model );

                        var modelBounds = boundCalculator.Bounds;

                        PaperSize paperSizeA4 = PaperSizes.GetPaperSize( PaperKind.A4 );
                        // Hundredths of an inch times 2.54 gives tenths of a millimetre, so a
                        // width of 827 becomes about 2100 and the 200 margin is 20 mm.
                        float paperSizeX = paperSizeA4.Width * 0.0254f * 100f;
                        float paperSizeY = paperSizeA4.Height * 0.0254f * 100f;
                        float margin = 200f;

                        // The y targets are swapped, with the model minimum going to paperSizeY -
                        // margin and the maximum to margin, which flips the drawing so that model
                        // y up becomes downward page y.
                        var scaleMatrix = DxfUtil.GetScaleTransform( modelBounds.Corner1, modelBounds.Corner2
                            , new Point3D( modelBounds.Center.X, modelBounds.Corner2.Y, 0 ) /* <- this is needed to get an accurate z scaling */
                            , new Point3D( margin, paperSizeY - margin, 0 )
                            , new Point3D( paperSizeX - margin, margin, 0 )
                            , new Point3D( paperSizeX / 2d, margin, 0 )
                        );

                        var svgExporter = new SvgExporter( stream, paperSizeA4 );
                        svgExporter.LineWidth = 2f; // <-- overrides the width
                        svgExporter.WriteBackgroundRectangle = false;
                        svgExporter.ExportCadLayersAsSvgGroups = false;

                        svgExporter.Draw( model, GraphicsConfig.WhiteBackgroundCorrectForBackColor, scaleMatrix );
                    }

                }
            } else {
                // These writers take the destination path directly, and the return skips the text
                // file listing written for raster output.
                if (options.format == ConvertFormat.dxf || options.format == ConvertFormat.dwg) {
                    if (options.format == ConvertFormat.dxf) {
                        DxfWriter.Write( options.Dest, model );
                    } else {
                        DwgWriter.Write( options.Dest, model );
                    }
                    return; // The dxf/dwg format does not export the layout.
                }

                int index = 0;

                // Collects every raster file name, in layout order, for the listing written after
                // the loop.
                List<string> filesCreated = new List<string>();

                string origDest = dest;
                foreach (DxfLayout layout in model.Layouts) {
                    // Names are changed only when the model has several layouts: "out/plan.png"
                    // with layout "Layout1" becomes "out/plan Layout1.png", and an unnamed second
                    // layout becomes "out/plan 2.png".
                    if (model.Layouts.Count > 1) {
                        index++;
                        // we need to apply layout to the filenames.
                        string layoutName = layout.Name;
                        if (layoutName == "") {
                            layoutName = index.ToString();
                        }
                        dest = Path.GetFileNameWithoutExtension( origDest ) + " " + layoutName + Path.GetExtension( origDest );
                        // Only the built file name is sanitised before rejoining it with the
                        // directory; the null fallback covers paths for which GetDirectoryName
                        // returns null.
                        dest = Path.Combine( Path.GetDirectoryName( origDest ) ?? "", RemoveInvalidFilePathCharacters( dest, "_" ) );
                    }

                    filesCreated.Add( dest );

                    // Set before rendering because the layout overload below draws
                    // model.ActiveLayout.
                    model.ActiveLayout = layout;

                    var boundCalculator = new BoundsCalculator();
                    boundCalculator.GetBounds( model,layout );

                    var modelBounds = boundCalculator.Bounds;
                    bool useWholeModel = false;
                    // Same empty-bounds test as the PDF branch; here it switches to a whole-model
                    // render and ends the loop after this first file.
                    if (double.IsNaN( modelBounds.Center.X ) || double.IsInfinity( modelBounds.Center.X )) {
                        useWholeModel = true;
                    }

                    // With no -w or -h given this is 8000 by 8000.
                    var outputImageSize = new Size( options.Width, options.Height );
                    Bitmap bitmap;

                    if (useWholeModel) {
                        bitmap = ImageExporter.CreateAutoSizedBitmap( model, Matrix4D.Identity, GraphicsConfig.AcadLikeWithWhiteBackground, outputImageSize );
                    } else {
                        bitmap = ImageExporter.CreateAutoSizedBitmap( model, model.ActiveLayout, null, Matrix4D.Identity, GraphicsConfig.AcadLikeWithWhiteBackground, outputImageSize );
                    }

                    // The bitmap is disposed after each layout is encoded, so only one is held at
                    // a time.
                    using (bitmap) {
                        switch (options.format) {
                            case ConvertFormat.bmp:
                                using (stream = File.Create( dest )) {
                                    ImageExporter.EncodeImageToBmp( bitmap, stream );
                                }
                                break;
                            case ConvertFormat.gif:
                                using (stream = File.Create( dest )) {
                                    ImageExporter.EncodeImageToGif( bitmap, stream );
                                }
                                break;
                            case ConvertFormat.tif:
                                using (stream = File.Create( dest )) {
                                    ImageExporter.EncodeImageToTiff( bitmap, stream );
                                }
                                break;
                            case ConvertFormat.png:
                                using (stream = File.Create( dest )) {
                                    ImageExporter.EncodeImageToPng( bitmap, stream );
                                }
                                break;
                            case ConvertFormat.jpg:
                                using (stream = File.Create( dest )) {
                                    var argsList = new EncoderParameters( 1 );
                                    argsList.Param[0] = new EncoderParameter( Encoder.Quality, options.Quality );
                                    ImageExporter.EncodeImage( bitmap, stream, "image/jpeg", argsList );
                                }
                                break;
                            // Exits with code 2 before the file listing is written.
                            default:
                                Console.WriteLine( "Unknown format " + options.format + "." );
                                Environment.Exit( 2 );
                                break;
                        }
                        // Leaves the layout loop after the single whole-model image has been
                        // written.
                        if (useWholeModel) {
                            break;
                        }
                    }
                }

                // The listing takes the destination's name with a .txt extension, so
                // "out/plan.png" gives "out/plan.txt", holding one created file path per line.
                File.WriteAllLines( Path.ChangeExtension(origDest, ".txt"), filesCreated );

            }
        }
    }
}
