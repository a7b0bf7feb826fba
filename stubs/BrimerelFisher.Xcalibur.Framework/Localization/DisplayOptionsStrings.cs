// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the display options.
    /// </summary>
    public static class DisplayOptionsStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(DisplayOptionsStrings).FullName, typeof(DisplayOptionsStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string A2DChannel1 => Get(nameof(A2DChannel1));

        public static string A2DChannel2 => Get(nameof(A2DChannel2));

        public static string A2DChannel3 => Get(nameof(A2DChannel3));

        public static string A2DChannel4 => Get(nameof(A2DChannel4));

        public static string A2DChannel5 => Get(nameof(A2DChannel5));

        public static string A2DChannel6 => Get(nameof(A2DChannel6));

        public static string A2DChannel7 => Get(nameof(A2DChannel7));

        public static string A2DChannel8 => Get(nameof(A2DChannel8));

        public static string Analog1 => Get(nameof(Analog1));

        public static string Analog2 => Get(nameof(Analog2));

        public static string Analog3 => Get(nameof(Analog3));

        public static string Analog4 => Get(nameof(Analog4));

        public static string Analog5 => Get(nameof(Analog5));

        public static string Analog6 => Get(nameof(Analog6));

        public static string Analog7 => Get(nameof(Analog7));

        public static string Analog8 => Get(nameof(Analog8));

        public static string BasePeak => Get(nameof(BasePeak));

        public static string ChannelA => Get(nameof(ChannelA));

        public static string ChannelB => Get(nameof(ChannelB));

        public static string ChannelC => Get(nameof(ChannelC));

        public static string ChannelD => Get(nameof(ChannelD));

        public static string ChannelE => Get(nameof(ChannelE));

        public static string ChannelF => Get(nameof(ChannelF));

        public static string ChannelG => Get(nameof(ChannelG));

        public static string ChannelH => Get(nameof(ChannelH));

        public static string DeviceAnalog => Get(nameof(DeviceAnalog));

        public static string DeviceMS => Get(nameof(DeviceMS));

        public static string DeviceMsAnalog => Get(nameof(DeviceMsAnalog));

        public static string DeviceOther => Get(nameof(DeviceOther));

        public static string DevicePDA => Get(nameof(DevicePDA));

        public static string DeviceUV => Get(nameof(DeviceUV));

        public static string Fragment => Get(nameof(Fragment));

        public static string MassRange => Get(nameof(MassRange));

        public static string Minus => Get(nameof(Minus));

        public static string Plus => Get(nameof(Plus));

        public static string SmoothMethodGaussian => Get(nameof(SmoothMethodGaussian));

        public static string SmoothMethodMovingMean => Get(nameof(SmoothMethodMovingMean));

        public static string SmoothMethodNone => Get(nameof(SmoothMethodNone));

        public static string SpectrumMax => Get(nameof(SpectrumMax));

        public static string SprayCurrent => Get(nameof(SprayCurrent));

        public static string SprayCurrentWithUnit => Get(nameof(SprayCurrentWithUnit));

        public static string TIC => Get(nameof(TIC));

        public static string TotalAbsorbance => Get(nameof(TotalAbsorbance));

        public static string WavelengthRange => Get(nameof(WavelengthRange));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
