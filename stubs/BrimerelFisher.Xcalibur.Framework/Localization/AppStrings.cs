// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the app.
    /// </summary>
    public static class AppStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(AppStrings).FullName, typeof(AppStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string AboutBoxImg => Get(nameof(AboutBoxImg));

        public static string AcquisitionQueueDeletedLabel => Get(nameof(AcquisitionQueueDeletedLabel));

        public static string AcquisitionQueueReinjectLabel => Get(nameof(AcquisitionQueueReinjectLabel));

        public static string AcquisitionQueueRootNodeName => Get(nameof(AcquisitionQueueRootNodeName));

        public static string AcquisitionQueueStopLabel => Get(nameof(AcquisitionQueueStopLabel));

        public static string AcquisitionQueueTabLabel => Get(nameof(AcquisitionQueueTabLabel));

        public static string AcquisitionServer => Get(nameof(AcquisitionServer));

        public static string ApplicationClosingMessage => Get(nameof(ApplicationClosingMessage));

        public static string ApplicationClosingMessageAcqXNeedsSaving => Get(nameof(ApplicationClosingMessageAcqXNeedsSaving));

        public static string ApplicationClosingMessageGhSourceChange => Get(nameof(ApplicationClosingMessageGhSourceChange));

        public static string ApplicationClosingMessageGhSourceChangeAqxSelect => Get(nameof(ApplicationClosingMessageGhSourceChangeAqxSelect));

        public static string ApplicationClosingMessageGhSourceChangeSelect => Get(nameof(ApplicationClosingMessageGhSourceChangeSelect));

        public static string ApplicationClosingMessageSourceChange => Get(nameof(ApplicationClosingMessageSourceChange));

        public static string ApplicationClosingMessageSourceChangeSelect => Get(nameof(ApplicationClosingMessageSourceChangeSelect));

        public static string ApplicationName => Get(nameof(ApplicationName));

        public static string ApplicationTitle => Get(nameof(ApplicationTitle));

        public static string EULA => Get(nameof(EULA));

        public static string HomePageSequenceOwnerLabel => Get(nameof(HomePageSequenceOwnerLabel));

        public static string StatusViewCaption => Get(nameof(StatusViewCaption));

        public static string UnknownAppName => Get(nameof(UnknownAppName));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
