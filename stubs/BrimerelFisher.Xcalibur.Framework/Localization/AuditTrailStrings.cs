// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the audit trail.
    /// </summary>
    public static class AuditTrailStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(AuditTrailStrings).FullName, typeof(AuditTrailStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string BatchReprocessCalibration => Get(nameof(BatchReprocessCalibration));

        public static string BatchReprocessLibrarySearch => Get(nameof(BatchReprocessLibrarySearch));

        public static string BatchReprocessPrintSampleReports => Get(nameof(BatchReprocessPrintSampleReports));

        public static string BatchReprocessPrintSummaryReports => Get(nameof(BatchReprocessPrintSummaryReports));

        public static string BatchReprocessProcessRows => Get(nameof(BatchReprocessProcessRows));

        public static string BatchReprocessQualPeak => Get(nameof(BatchReprocessQualPeak));

        public static string BatchReprocessQualProcessing => Get(nameof(BatchReprocessQualProcessing));

        public static string BatchReprocessQuanPeak => Get(nameof(BatchReprocessQuanPeak));

        public static string BatchReprocessQuanProcessing => Get(nameof(BatchReprocessQuanProcessing));

        public static string BatchReprocessQuanSummary => Get(nameof(BatchReprocessQuanSummary));

        public static string BatchReprocessQuantitation => Get(nameof(BatchReprocessQuantitation));

        public static string BatchReprocessReplaceSampleInfo => Get(nameof(BatchReprocessReplaceSampleInfo));

        public static string BatchReprocessReports => Get(nameof(BatchReprocessReports));

        public static string BatchReprocessRunPrograms => Get(nameof(BatchReprocessRunPrograms));

        public static string BatchReprocessSpectrum => Get(nameof(BatchReprocessSpectrum));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
