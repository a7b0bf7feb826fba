// Stand-in for the migration of the former home page's data (not available here); see README.md.
// A small working replacement. The former home page kept its custom tabs in a plain text file,
// one item a line, fields separated by '|':
//     current|<id of the selected tab>
//     version|<version of the tab page>
//     tab|<id>|<name>|<application names, separated by ';'>|<web link names, separated by ';'>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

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

            var legacy = new LegacyTabInfos { TabInfos = new List<LegacyTabInfo>() };
            foreach (var fields in File.ReadAllLines(new Uri(legacyUserDataUri).LocalPath).Select(l => l.Split('|')))
            {
                switch (fields[0].Trim())
                {
                    case "current":
                        legacy.Current = int.Parse(fields[1]);
                        break;
                    case "version":
                        legacy.Version = fields[1].Trim();
                        break;
                    case "tab":
                        legacy.TabInfos.Add(new LegacyTabInfo
                        {
                            Tab = int.Parse(fields[1]),
                            Name = fields[2].Trim(),
                            LibRestores = Restores(fields.ElementAtOrDefault(3)),
                            WebRestores = Restores(fields.ElementAtOrDefault(4))
                        });
                        break;
                }
            }

            return legacy;
        }

        private static List<LegacyRestore> Restores(string names)
        {
            return (names ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => new LegacyRestore { Name = name.Trim() }).ToList();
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
