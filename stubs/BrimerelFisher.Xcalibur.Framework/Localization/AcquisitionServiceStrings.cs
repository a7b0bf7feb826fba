// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the acquisition service.
    /// </summary>
    public static class AcquisitionServiceStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(AcquisitionServiceStrings).FullName, typeof(AcquisitionServiceStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string AcqSvcPaused => Get(nameof(AcqSvcPaused));

        public static string AcqSvcStopped => Get(nameof(AcqSvcStopped));

        public static string AcqSvcUnloadDriversError => Get(nameof(AcqSvcUnloadDriversError));

        public static string MonitorSvcStopped => Get(nameof(MonitorSvcStopped));

        public static string PleaseRestartAcqSvc => Get(nameof(PleaseRestartAcqSvc));

        public static string RestartAcqSvc => Get(nameof(RestartAcqSvc));

        public static string RestartAcqSvcError => Get(nameof(RestartAcqSvcError));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
