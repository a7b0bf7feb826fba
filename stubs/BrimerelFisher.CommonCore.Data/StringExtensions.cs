// Stand-in for the string helpers of the data library (not available here); see README.md.
namespace BrimerelFisher.CommonCore.Data
{
    /// <summary>
    /// Helpers on strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True when the string is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
    }
}
