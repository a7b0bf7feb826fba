// Stand-in for the migration of the former home page's data (not available here); see README.md.
// Reading the former home page's file is left to the issue that defines that file.
using System;
using System.Collections.Generic;
using System.IO;

namespace BrimerelFisher.Xcalibur.AppLibrary
{
    /// <summary>
    /// Turns the custom tabs of the former home page into the current ones.
    /// </summary>
    public class MigrateProvider
    {
        /// <summary>
        /// The custom tabs stored at the given address by the former home page; null when there are none.
        /// </summary>
        public LegacyTabInfos FromLegacy(string legacyUserDataUri)
        {
            if (string.IsNullOrEmpty(legacyUserDataUri) || !File.Exists(new Uri(legacyUserDataUri).LocalPath))
            {
                return null;
            }

            throw new NotImplementedException("file format written with the AcquireX/home page issue");
        }
    }

    /// <summary>
    /// The custom tabs taken over from the former home page.
    /// </summary>
    public class LegacyTabInfos
    {
        /// <summary>
        /// The id of the selected tab.
        /// </summary>
        public int Current { get; set; }

        public List<LegacyTabInfo> TabInfos { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// A custom tab taken over from the former home page.
    /// </summary>
    public class LegacyTabInfo
    {
        public int Tab { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The applications shown on the tab.
        /// </summary>
        public List<LegacyRestore> LibRestores { get; set; }

        /// <summary>
        /// The web links shown on the tab.
        /// </summary>
        public List<LegacyRestore> WebRestores { get; set; }
    }

    /// <summary>
    /// An application or web link shown on a custom tab, by name.
    /// </summary>
    public class LegacyRestore
    {
        public string Name { get; set; }
    }
}
