using System;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    /// <summary>
    /// Tells the queued sequences of this application from those other applications submitted.
    /// </summary>
    internal static class ApplicationNameExtensions
    {
        /// <summary>
        /// True when the application that submitted the sequence is this one (the names are
        /// compared without case).
        /// </summary>
        public static bool IsMySequence(this string applicationName)
        {
            return string.Equals(applicationName, AppStrings.ApplicationName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
