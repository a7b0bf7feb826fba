// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the sample types.
    /// </summary>
    public static class SampleTypes
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(SampleTypes).FullName, typeof(SampleTypes).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string Blank => Get(nameof(Blank));

        public static string Program => Get(nameof(Program));

        public static string QC => Get(nameof(QC));

        public static string StdBracket => Get(nameof(StdBracket));

        public static string StdBracketEnd => Get(nameof(StdBracketEnd));

        public static string StdBracketStart => Get(nameof(StdBracketStart));

        public static string StdClbr => Get(nameof(StdClbr));

        public static string Unknown => Get(nameof(Unknown));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
