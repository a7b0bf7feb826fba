// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the authorization event.
    /// </summary>
    public static class AuthorizationEventStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(AuthorizationEventStrings).FullName, typeof(AuthorizationEventStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string AutoDeviceOnAllDevices => Get(nameof(AutoDeviceOnAllDevices));

        public static string DatasetSelAllowedInMenu => Get(nameof(DatasetSelAllowedInMenu));

        public static string DeviceOff => Get(nameof(DeviceOff));

        public static string DeviceOn => Get(nameof(DeviceOn));

        public static string DeviceStandby => Get(nameof(DeviceStandby));

        public static string ExportSequence => Get(nameof(ExportSequence));

        public static string FileSaveWithValidationErrors => Get(nameof(FileSaveWithValidationErrors));

        public static string ImportSequence => Get(nameof(ImportSequence));

        public static string PauseAnalysis => Get(nameof(PauseAnalysis));

        public static string Print => Get(nameof(Print));

        public static string RunSample => Get(nameof(RunSample));

        public static string RunSequence => Get(nameof(RunSequence));

        public static string Save => Get(nameof(Save));

        public static string SaveAs => Get(nameof(SaveAs));

        public static string StartAnalysis => Get(nameof(StartAnalysis));

        public static string StopAnalysis => Get(nameof(StopAnalysis));

        public static string TurnAllDevicesOff => Get(nameof(TurnAllDevicesOff));

        public static string TurnAllDevicesOn => Get(nameof(TurnAllDevicesOn));

        public static string TurnAllDevicesStandby => Get(nameof(TurnAllDevicesStandby));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
