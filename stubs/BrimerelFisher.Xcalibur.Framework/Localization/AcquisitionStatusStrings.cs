// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the acquisition status.
    /// </summary>
    public static class AcquisitionStatusStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(AcquisitionStatusStrings).FullName, typeof(AcquisitionStatusStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string Acquiring => Get(nameof(Acquiring));

        public static string Initial => Get(nameof(Initial));

        public static string Other => Get(nameof(Other));

        public static string PostAcquisition => Get(nameof(PostAcquisition));

        public static string PreAcquisition => Get(nameof(PreAcquisition));

        public static string ShuttingDown => Get(nameof(ShuttingDown));

        public static string StartingUp => Get(nameof(StartingUp));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
