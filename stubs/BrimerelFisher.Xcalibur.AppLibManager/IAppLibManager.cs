// Stand-in for the application library of the instrument software (not available here); see
// README.md. Bootstrapper names this type to add this assembly's parts to its catalog.
using System.Collections.Generic;
using BrimerelFisher.Xcalibur.AppLibrary;
using BrimerelFisher.Xcalibur.AppLibrary.BaseInfo;

namespace BrimerelFisher.Xcalibur.AppLibManager
{
    /// <summary>
    /// Manages the library of installed applications, web links and the app store.
    /// </summary>
    public interface IAppLibManager
    {
        /// <summary>
        /// The installed applications and web links of the library, as its one page.
        /// </summary>
        AllAppBaseInfos AppBaseInfo { get; }

        /// <summary>
        /// The applications the app store offers, as its one page.
        /// </summary>
        AllAppBaseInfos AppStoreBaseInfos { get; }

        /// <summary>
        /// True once the app store's offer changed; the caller clears it after reloading.
        /// </summary>
        bool AppStoreChanged { get; set; }

        /// <summary>
        /// The applications and web links of a custom tab: those of the library whose names are in
        /// the given lists (a null list selects none).
        /// </summary>
        AppBaseInfo GetCustomAppBaseInfo(int tab, string name, List<string> libRestores, List<string> webRestores);

        /// <summary>
        /// How to start the application with the given id, its parameter taken from the last-run
        /// files; null when the library has no such application.
        /// </summary>
        AppInfo GetAppInfoByAppId(string appId, LastRunData lastRunData);
    }
}
