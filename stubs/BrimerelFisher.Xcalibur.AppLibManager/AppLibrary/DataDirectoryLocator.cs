// Stand-in for the data locations of the application library (not available here); see README.md.
using System;
using System.IO;

namespace BrimerelFisher.Xcalibur.AppLibrary
{
    /// <summary>
    /// Where the home page and the user's home page data are.
    /// </summary>
    public static class DataDirectoryLocator
    {
        private const string UserPageDataFileName = "CustomTabs.json";

        /// <summary>
        /// The address of the home page shipped with the program.
        /// </summary>
        public static string GetUserHomePageUrl() =>
            new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HomePage", "index.html")).AbsoluteUri;

        /// <summary>
        /// The file of the user's custom tabs (it may not exist yet); null when the user has no data folder.
        /// </summary>
        public static string GetUserPageDataPath()
        {
            var folder = GetUserDataFolder();
            return folder == null ? null : Path.Combine(folder, UserPageDataFileName);
        }

        /// <summary>
        /// Creates the folder of the user's custom tabs file and returns the file; null when the user
        /// has no data folder.
        /// </summary>
        public static string CreateUserPageDataPath()
        {
            var folder = GetUserDataFolder();
            if (folder == null)
            {
                return null;
            }

            Directory.CreateDirectory(folder);
            return Path.Combine(folder, UserPageDataFileName);
        }

        /// <summary>
        /// The address of the user data of the former home page.
        /// </summary>
        public static string GetLegacyUserDataUri()
        {
            var roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return string.IsNullOrEmpty(roaming)
                ? null
                : new Uri(Path.Combine(roaming, "Brimerel", "Xcalibur", "HomePage", "UserData.txt")).AbsoluteUri;
        }

        private static string GetUserDataFolder()
        {
            var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return string.IsNullOrEmpty(local) ? null : Path.Combine(local, "Brimerel", "Xcalibur", "Home Page");
        }
    }
}
