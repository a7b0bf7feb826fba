using System.Linq;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    /// <summary>
    /// Checks of the names the user types for data files.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// The characters a Windows file name cannot hold, besides the control characters.
        /// </summary>
        private const string InvalidFileNameCharacters = "\\/:*?\"<>|";

        /// <summary>
        /// True when the name is not empty and can be a file name: no control character and none
        /// of \ / : * ? " &lt; &gt; |.
        /// </summary>
        public static bool IsFileNameValid(this string fileName)
        {
            return IsNameValid(fileName, InvalidFileNameCharacters);
        }

        /// <summary>
        /// Like <see cref="IsFileNameValid"/>, but a backslash is allowed, so the name may start
        /// with sub-folders, e.g. "Day1\Run01".
        /// </summary>
        public static bool IsFileNameValidIncludeBackslash(this string fileName)
        {
            return IsNameValid(fileName, InvalidFileNameCharacters.Replace("\\", string.Empty));
        }

        private static bool IsNameValid(string fileName, string invalidCharacters)
        {
            return !string.IsNullOrEmpty(fileName) && fileName.All(c => !char.IsControl(c) && invalidCharacters.IndexOf(c) < 0);
        }
    }
}
