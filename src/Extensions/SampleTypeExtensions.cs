using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    internal static class SampleTypeExtensions
    {
        /// <summary>
        /// The localized text of the sample type, as the sequence grid shows it.
        /// </summary>
        public static string ToDisplayString(this SampleType value)
        {
            return SampleTypes.ResourceManager.GetString(value.ToString(), SampleTypes.Culture) ?? value.ToString();
        }
    }
}
