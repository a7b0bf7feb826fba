/*
 * Two stateless switch lookups carry printing choices from System.Drawing.Printing enums into
 * System.Printing enums so that a print ticket can be filled. Each input maps to exactly one
 * output, several inputs may share an output, and any value without a case lands on a fallback
 * instead of throwing, so callers need no guard.
 */
using System.Drawing.Printing;
using System.Printing;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    /// <summary>
    /// Turns the page settings of the Windows Forms page setup dialog into the print ticket values
    /// of the WPF print dialog.
    /// </summary>
    internal static class PrintSettingsExtensions
    {
        /// <summary>
        /// The print ticket's name of the paper size; Unknown for custom and rare sizes.
        /// </summary>
        public static PageMediaSizeName ToPageMediaSizeName(this PaperKind paperKind)
        {
            // Any kind with no case, such as Custom or a transverse or rotated size, returns
            // Unknown.
            switch (paperKind)
            {
                case PaperKind.Letter:
                // Small variants map to their full-size name: LetterSmall gives
                // NorthAmericaLetter, just as A4Small gives ISOA4 below.
                case PaperKind.LetterSmall:
                    return PageMediaSizeName.NorthAmericaLetter;
                case PaperKind.Legal:
                    return PageMediaSizeName.NorthAmericaLegal;
                case PaperKind.Executive:
                    return PageMediaSizeName.NorthAmericaExecutive;
                case PaperKind.Statement:
                    return PageMediaSizeName.NorthAmericaStatement;
                case PaperKind.Tabloid:
                // Ledger is the tabloid sheet turned sideways, so both share NorthAmericaTabloid.
                case PaperKind.Ledger:
                    return PageMediaSizeName.NorthAmericaTabloid;
                case PaperKind.Quarto:
                    return PageMediaSizeName.NorthAmericaQuarto;
                case PaperKind.Note:
                    return PageMediaSizeName.NorthAmericaNote;
                case PaperKind.Folio:
                    return PageMediaSizeName.OtherMetricFolio;
                case PaperKind.Number10Envelope:
                    return PageMediaSizeName.NorthAmericaNumber10Envelope;
                case PaperKind.A3:
                    return PageMediaSizeName.ISOA3;
                case PaperKind.A4:
                case PaperKind.A4Small:
                    return PageMediaSizeName.ISOA4;
                case PaperKind.A5:
                    return PageMediaSizeName.ISOA5;
                case PaperKind.A6:
                    return PageMediaSizeName.ISOA6;
                case PaperKind.B4:
                    return PageMediaSizeName.ISOB4;
                case PaperKind.B5:
                    return PageMediaSizeName.JISB5;
                case PaperKind.DLEnvelope:
                    return PageMediaSizeName.ISODLEnvelope;
                case PaperKind.C5Envelope:
                    return PageMediaSizeName.ISOC5Envelope;
                default:
                    return PageMediaSizeName.Unknown;
            }
        }

        /// <summary>
        /// The print ticket's input bin of the paper source; the named trays (upper, lower, ...)
        /// leave the choice to the printer.
        /// </summary>
        public static InputBin ToInputBin(this PaperSourceKind paperSourceKind)
        {
            // Manual and ManualFeed both give Manual. For example, Cassette gives Cassette, while
            // FormSource or a custom source number falls through to AutoSelect.
            switch (paperSourceKind)
            {
                case PaperSourceKind.Manual:
                case PaperSourceKind.ManualFeed:
                    return InputBin.Manual;
                case PaperSourceKind.Cassette:
                    return InputBin.Cassette;
                case PaperSourceKind.TractorFeed:
                    return InputBin.Tractor;
                case PaperSourceKind.AutomaticFeed:
                    return InputBin.AutoSheetFeeder;
                // The default also catches integers cast to the enum that match none of its named
                // values.
                default:
                    return InputBin.AutoSelect;
            }
        }
    }
}
