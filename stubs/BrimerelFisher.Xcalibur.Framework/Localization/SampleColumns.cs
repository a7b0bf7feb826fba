// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the sample columns.
    /// </summary>
    public static class SampleColumns
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(SampleColumns).FullName, typeof(SampleColumns).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string CalibrationFile => Get(nameof(CalibrationFile));

        public static string Comment => Get(nameof(Comment));

        public static string DilutionFactor => Get(nameof(DilutionFactor));

        public static string EmptyUserLabel1_ColumnName => Get(nameof(EmptyUserLabel1_ColumnName));

        public static string EmptyUserLabel2_ColumnName => Get(nameof(EmptyUserLabel2_ColumnName));

        public static string EmptyUserLabel3_ColumnName => Get(nameof(EmptyUserLabel3_ColumnName));

        public static string EmptyUserLabel4_ColumnName => Get(nameof(EmptyUserLabel4_ColumnName));

        public static string EmptyUserLabel5_ColumnName => Get(nameof(EmptyUserLabel5_ColumnName));

        public static string FileName => Get(nameof(FileName));

        public static string InjVol => Get(nameof(InjVol));

        public static string InstMeth => Get(nameof(InstMeth));

        public static string IstdAmount => Get(nameof(IstdAmount));

        public static string Level => Get(nameof(Level));

        public static string NanoCardPos => Get(nameof(NanoCardPos));

        public static string Path => Get(nameof(Path));

        public static string Position => Get(nameof(Position));

        public static string ProcMeth => Get(nameof(ProcMeth));

        public static string SampleId => Get(nameof(SampleId));

        public static string SampleName => Get(nameof(SampleName));

        public static string SampleType => Get(nameof(SampleType));

        public static string SampleVolumn => Get(nameof(SampleVolumn));

        public static string SampleWeight => Get(nameof(SampleWeight));

        public static string UserLabel1 => Get(nameof(UserLabel1));

        public static string UserLabel2 => Get(nameof(UserLabel2));

        public static string UserLabel3 => Get(nameof(UserLabel3));

        public static string UserLabel4 => Get(nameof(UserLabel4));

        public static string UserLabel5 => Get(nameof(UserLabel5));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
