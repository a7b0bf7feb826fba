// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the device and run state info.
    /// </summary>
    public static class DeviceAndRunStateInfoStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(DeviceAndRunStateInfoStrings).FullName, typeof(DeviceAndRunStateInfoStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string Busy => Get(nameof(Busy));

        public static string DirectControl => Get(nameof(DirectControl));

        public static string Error => Get(nameof(Error));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
