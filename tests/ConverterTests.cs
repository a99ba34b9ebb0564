/*
 * Each test starts the converter as a child process and checks its exit code, console output and
 * written files. Run builds the command line from the converter's path, -i, -o and any options,
 * and returns the exit code with standard output and standard error. Out gives paths in the test's
 * directory, and Pages counts Letter pages in a PDF written there. The tests cover a missing
 * option, unreadable input, DWG and DXF round trips, PDF pages per layout, SVG placement, bitmaps
 * per layout with their list file, JPEG quality, and how layout names become file names.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace CadLibConv.Tests {
    // Each test runs the built Converter.exe under Mono, as a user does, in a directory of its own.
    public class ConverterTests {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory, Sample = Path.Combine( Bin, "drawing.dxf" );
        /// <summary>
        /// xUnit makes a new instance of the test class for each test, so every test gets its own
        /// empty directory and no two tests share output files.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() ) ).FullName;

        private (int code, string output, string error) Run( string input, string output, params string[] options ) {
            // Joining with quote-space-quote and wrapping the whole string in quotes quotes every
            // argument; relative paths such as none.dxf or x.pdf resolve against the working
            // directory dir.
            string args = string.Join( "\" \"", new[] { Path.Combine( Bin, "Converter.exe" ), "-i", input, "-o", output }.Concat( options ) );
            var info = new ProcessStartInfo( "mono", "\"" + args + "\"" ) {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dir
            };
            using (Process process = Process.Start( info )) {
                // Standard error is read asynchronously while standard output is read to its end,
                // so a child that fills one pipe cannot stall while the test waits on the other.
                var error = process.StandardError.ReadToEndAsync();
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, text, error.Result);
            }
        }

        private string Out( string name ) => Path.Combine( dir, name );

        /// <summary>
        /// 612 by 792 points is Letter, 8.5 by 11 inches at 72 points per inch (850 by 1100
        /// hundredths times 0.72); pages of any other size are not counted.
        /// </summary>
        private int Pages( string pdf ) => Regex.Matches( File.ReadAllText( Out( pdf ) ), @"/Type/Page/MediaBox\[0 0 612 792\]" ).Count;

        [Fact]
        public void MissingOptionIsInvalid() {
            // Input and output are given but no -f format, which the converter must reject.
            var run = Run( Sample, "x.pdf" );
            Assert.Equal( 255, run.code );
            Assert.Contains( "Command line is invalid", run.error );
        }

        [Fact]
        public void UnreadableInputWritesNothing() {
            var run = Run( "none.dxf", "x.pdf", "-f", "pdf" );
            Assert.Equal( 1, run.code );
            Assert.StartsWith( "Error occurred: ", run.error );
            // Checks that the converter fails before it creates the output file.
            Assert.False( File.Exists( Out( "x.pdf" ) ) );
        }

        [Fact]
        public void DwgAndDxfKeepTheDrawing() {
            // DXF to DWG, then that DWG back to DXF, and DXF straight to DXF; both results must
            // match the sample line by line, so the sample must already be in exactly the form the
            // writer produces.
            Run( Sample, "a.dwg", "-f", "dwg" );
            Run( "a.dwg", "b.dxf", "-f", "dxf" );
            Run( Sample, "c.dxf", "-f", "dxf" );
            Assert.Equal( File.ReadAllLines( Sample ), File.ReadAllLines( Out( "b.dxf" ) ) );
            Assert.Equal( File.ReadAllLines( Sample ), File.ReadAllLines( Out( "c.dxf" ) ) );
        }

        [Fact]
        public void PdfHasALetterPagePerLayout() {
            // Layouts are expected to be numbered from 1 in model order, Model first, with \n line
            // ends.
            Assert.Equal( "Layout 1: Model\nLayout 2: Layout1\nLayout 3: Layout2\n", Run( Sample, "x.pdf", "-f", "pdf" ).output );
            Assert.Equal( 3, Pages( "x.pdf" ) );
        }

        [Fact]
        public void SvgIsA4WithinMarginsTopUp() {
            Run( Sample, "x.svg", "-f", "svg" );
            string svg = File.ReadAllText( Out( "x.svg" ) );
            // A4 is 827 by 1169 hundredths of an inch; times 2.54 that gives 2100.58 by 2969.26
            // tenths of a millimetre.
            Assert.Contains( "viewBox='0 0 2100.58 2969.26'", svg );
            // Takes every x,y pair in the file; the viewBox numbers are separated by spaces, not
            // commas, so they are not matched.
            var points = Regex.Matches( svg, @"(-?[\d.]+),(-?[\d.]+)" ).Cast<Match>().Select( m => new[] { double.Parse( m.Groups[1].Value ), double.Parse( m.Groups[2].Value ) } ).ToList();
            // Every point must lie 200 units (20 mm) inside each edge: 2100.58 - 200 = 1900.58 and
            // 2969.26 - 200 = 2769.26, each bound taken 0.01 higher.
            Assert.All( points, p => Assert.True( p[0] >= 200 && p[0] <= 1900.59 && p[1] >= 200 && p[1] <= 2769.27 ) );
            // SVG Y grows downwards, so a smallest Y of 200 to six decimals means the drawing
            // touches the top margin.
            Assert.Equal( 200, points.Min( p => p[1] ), 6 );
        }

        [Fact]
        public void ImagesPerLayoutWithinSizeListedAndJpegQuality() {
            Run( Sample, "x.png", "-f", "png", "-w", "400", "-h", "300" );
            string[] files = { "x Model.png", "x Layout1.png", "x Layout2.png" };
            Assert.Equal( files, File.ReadAllLines( Out( "x.txt" ) ) );
            foreach (string file in files) {
                using (var bitmap = new Bitmap( Out( file ) )) {
                    // Each image fits in 400 by 300 and fills one of the two, so the drawing's
                    // aspect ratio is kept rather than stretched to both.
                    Assert.True( bitmap.Width <= 400 && bitmap.Height <= 300 && (bitmap.Width == 400 || bitmap.Height == 300) );
                    // Index i walks the pixels row by row: x is i % Width and y is i / Width.
                    var colours = Enumerable.Range( 0, bitmap.Width * bitmap.Height ).Select( i => bitmap.GetPixel( i % bitmap.Width, i / bitmap.Width ).ToArgb() ).ToList();
                    Assert.Contains( Color.Black.ToArgb(), colours );
                    Assert.Contains( Color.White.ToArgb(), colours );
                }
            }
            Run( Sample, "low.jpg", "-f", "jpg", "-q", "10" );
            Run( Sample, "high.jpg", "-f", "jpg", "-q", "95" );
            // Only the Model images are compared; the lower quality must give the smaller file.
            Assert.True( new FileInfo( Out( "low Model.jpg" ) ).Length < new FileInfo( Out( "high Model.jpg" ) ).Length );
        }

        [Fact]
        public void LayoutsNameImagesAndAnEmptyOneEndsTheLoop() {
            // Layouts Model, "", "A/B", Empty and After; all but Empty hold a line.
            File.WriteAllText( Out( "in.dxf" ), "0\nSECTION\n2\nOBJECTS\n" + string.Concat( new[] { "Model", "", "A/B", "Empty", "After" }.Select( n => "0\nLAYOUT\n1\n" + n + "\n" ) )
                + "0\nSECTION\n2\nENTITIES\n" + string.Concat( new[] { "Model", "", "A/B", "After" }.Select( n => "0\nLINE\n410\n" + n + "\n11\n1\n21\n2\n" ) ) + "0\nEOF\n" );
            Run( "in.dxf", "x.png", "-f", "png", "-w", "40", "-h", "40" );
            // Each name is "x " and the layout name: the empty name becomes its position 2, the
            // slash in A/B an underscore, and the list stops at Empty, so After gets no image
            // although it holds a line.
            Assert.Equal( new[] { "x Model.png", "x 2.png", "x A_B.png", "x Empty.png" }, File.ReadAllLines( Out( "x.txt" ) ) );
            Assert.True( File.Exists( Out( "x Empty.png" ) ) && !File.Exists( Out( "x After.png" ) ) );
            // The PDF also stops at the empty layout: its fourth page is the last.
            Assert.EndsWith( "Layout 4: Empty\n", Run( "in.dxf", "x.pdf", "-f", "pdf" ).output );
            Assert.Equal( 4, Pages( "x.pdf" ) );
        }
    }
}
