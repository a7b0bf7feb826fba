// Stand-in for the library entries of the application library (not available here); see README.md.
using System.Collections.Generic;
using System.Linq;

namespace BrimerelFisher.Xcalibur.AppLibrary.BaseInfo
{
    /// <summary>
    /// The applications and web links of a page of the home page (the library, the app store or a
    /// custom tab).
    /// </summary>
    public class AppBaseInfo
    {
        /// <summary>
        /// The id of the tab; 0 for the library and the store.
        /// </summary>
        public int Tab { get; set; }

        public string Name { get; set; }

        public List<AppLibBaseInfo> AppLibBaseInfos { get; set; } = new List<AppLibBaseInfo>();

        public List<AppLibBaseInfo> WebLinkBaseInfos { get; set; } = new List<AppLibBaseInfo>();
    }

    /// <summary>
    /// The pages of the home page: the library's, the app store's or the custom tabs, and which one
    /// is selected.
    /// </summary>
    public class AllAppBaseInfos
    {
        public List<AppBaseInfo> AppBaseInfos { get; set; } = new List<AppBaseInfo>();

        /// <summary>
        /// The applications of all the pages.
        /// </summary>
        public List<AppLibBaseInfo> AppLibBaseInfos => AppBaseInfos.SelectMany(page => page.AppLibBaseInfos).ToList();

        /// <summary>
        /// The id of the selected tab.
        /// </summary>
        public int Current { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// An application or web link of the library.
    /// </summary>
    public class AppLibBaseInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The name of the application this entry belongs to; empty for a stand-alone application.
        /// </summary>
        public string ParentName { get; set; }

        /// <summary>
        /// The program, or the address of a web link.
        /// </summary>
        public string AppPath { get; set; }

        /// <summary>
        /// True for an installed program, false for a web link.
        /// </summary>
        public bool IsInstalled { get; set; }

        /// <summary>
        /// The last-run file the program is started with.
        /// </summary>
        public LastRunParameter ParameterSource { get; set; }

        /// <summary>
        /// True when the program must not start without its parameter.
        /// </summary>
        public bool IsParameterRequired { get; set; }
    }
}
