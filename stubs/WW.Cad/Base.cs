// Stand-in for the WW.Cad library, written from src/Program.cs's calls alone: paper sizes.
using System;
using System.Drawing.Printing;

namespace WW.Cad.Base {
    public static class PaperSizes {
        /// <summary>
        /// In hundredths of an inch, for the kinds that Program asks for.
        /// </summary>
        public static PaperSize GetPaperSize( PaperKind kind ) {
            switch (kind) {
                case PaperKind.Letter:
                    return new PaperSize( "Letter", 850, 1100 );
                case PaperKind.A4:
                    return new PaperSize( "A4", 827, 1169 );
                default:
                    throw new NotSupportedException( "Paper kind " + kind + " is not known." );
            }
        }
    }
}
