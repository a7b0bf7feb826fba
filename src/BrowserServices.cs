using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using CefSharp.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.Xcalibur.AppLibrary;
using BrimerelFisher.Xcalibur.AppLibrary.BaseInfo;
using BrimerelFisher.Xcalibur.HomePage.ViewModels;
using CefSharp;
using BrimerelFisher.Xcalibur.AppLibManager;
namespace BrimerelFisher.Xcalibur.HomePage
{
    /// <summary>
    /// Bridge object that the hosted HTML5 pages call into. It persists custom tab state as JSON at
    /// the user page data path and polls for app store changes.
    /// </summary>
    internal class BrowserServices : IDisposable
    {
        /// <summary>
        /// The browser hosting the Html5 tab pages.
        /// </summary>
        private readonly ChromiumWebBrowser _browser;

        private readonly bool _isTest;
        /// <summary>
        /// Checks once per second whether the app store changed, and stops after the first reload
        /// it triggers.
        /// </summary>
        private readonly Timer _timer = new Timer(1000);
        /// <summary>
        /// The tab info objects which can be saved or restored from local disk.
        /// </summary>
        private AllTabInfos _allTabInfos;
        /// <summary>
        /// The local disk path to where to save the tab info objects
        /// </summary>
        private string _userDataPath;

        /// <summary>
        /// Provides synchronized access to _userDataPath.
        /// </summary>
        private object _lockUserDataPath = new object();

        /// <summary>
        /// Constructor of the BrowserServices class.
        /// </summary>
        /// <param name="browser">ChromiumWebBrowser instance. Used to reload or show dev tools.</param>
        /// <param name="isTest">Whether it is in a test scenario.</param>
        public BrowserServices(ChromiumWebBrowser browser, bool isTest = false)
        {
            _browser = browser;
            _allTabInfos = new AllTabInfos();
            // May be null or empty. Every file operation below checks the path and the file first,
            // except GetNextCustomTabId, which recreates the path.
            _userDataPath = DataDirectoryLocator.GetUserPageDataPath();
            _timer.Elapsed += TimerElapsed;
            _timer.Start();
            _isTest = isTest;
        }

        /// <summary>
        /// The value will be set from MainWindow.xaml.cs 
        /// </summary>
        public HtmlMainViewModel HtmlMainViewModel { private get; set; }

        /// <summary>
        /// Close Xcalibur Home GUI
        /// </summary>
        public void Exit()
        {
            // Shutdown is posted to the dispatcher because browser callbacks can arrive off the UI
            // thread. Nothing happens if there is no current application.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                Application.Current.Shutdown();
            }));
        }

        /// <summary>
        /// This method is used by Html5 tab pages to implement the display of the loading app collection.
        /// The param "appBaseInfo" is the json string of "AllAppBaseInfos". This will be called at installing & uninstalling changing and tab changing.
        /// </summary>
        /// <returns>AllAppBaseInfo instance as json string where AppBaseInfos is the list of app information supported by the xapps ecosystem.</returns>
        public string GetAppLibInfos()
        {
            // Camel-case property names match what the HTML pages expect, for example AppBaseInfos
            // becomes appBaseInfos.
            return JsonConvert.SerializeObject(HtmlMainViewModel.AppLibManager.AppBaseInfo,
                                               new JsonSerializerSettings
                                               {
                                                   ContractResolver = new CamelCasePropertyNamesContractResolver()
                                               });
        }
        /// <summary>
        /// This method is used by Html5 tab pages to implement the display of the store app collection.
        /// The param "appStoreBaseInfo" is the json string of "AppStoreBaseInfos". This will be called at tab changing.
        /// </summary>
        /// <returns>AppStoreBaseInfo instance as json string where AppBaseInfos is the list of app information supported by the xapps ecosystem.</returns>
        public string GetAppStoreInfo()
        {
            return JsonConvert.SerializeObject(HtmlMainViewModel.AppLibManager.AppStoreBaseInfos,
                                               new JsonSerializerSettings
                                               {
                                                   ContractResolver = new CamelCasePropertyNamesContractResolver()
                                               });
        }

        /// <summary>
        /// Return the tab custom info
        /// </summary>
        public string GetCustomTabInfos()
        {
            // Legacy data is migrated only when no current file exists. The check is then repeated
            // because migration may find nothing to migrate.
            if (_userDataPath.IsNullOrEmpty() || !File.Exists(_userDataPath))
            {
                MigrateDataFromLegacy();
            }

            if (_userDataPath.IsNullOrEmpty() || !File.Exists(_userDataPath))
            {
                return string.Empty;
            }

            var customAppLibInfo = new AllAppBaseInfos();
            var appBaseInfos = new List<AppBaseInfo>();
            // The whole file is read on every call. A file containing only "null" would make
            // allTabInfos null here.
            var allTabInfos = JsonConvert.DeserializeObject<AllTabInfos>(ReadAllTextFromFile());

            // Tabs and version are copied into the cached instance while its Current value is
            // kept. The returned Current still comes from the file.
            _allTabInfos.TabInfos = allTabInfos.TabInfos;
            _allTabInfos.Version = allTabInfos.Version;

            if (_allTabInfos?.TabInfos == null)
            {
                return string.Empty;
            }

            // Each saved tab is turned into app info by its stored lib and web names. Null restore
            // lists are passed on as null.
            foreach (var customTab in _allTabInfos.TabInfos)
            {
                appBaseInfos.Add(HtmlMainViewModel.AppLibManager.GetCustomAppBaseInfo(customTab.Tab, 
                                                                                               customTab.Name, 
                                                                                               customTab.LibRestores?.Select(x => x.Name).ToList(), 
                                                                                               customTab.WebRestores?.Select(x => x.Name).ToList()));
            }

            customAppLibInfo.AppBaseInfos = appBaseInfos;
            customAppLibInfo.Current = allTabInfos.Current;
            customAppLibInfo.Version = allTabInfos.Version;

            return JsonConvert.SerializeObject(customAppLibInfo, new JsonSerializerSettings
                                                                {
                                                                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                                                                });
        }

        /// <summary>
        /// This method is used by Html5 tab pages to implement the logic of the custom page tab order.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public int GetNextCustomTabId()
        {
            // The path is recreated on every call, so a new tab can be saved even when no file
            // existed before.
            _userDataPath = DataDirectoryLocator.CreateUserPageDataPath();
            int customTabId = 0;

            if (!string.IsNullOrEmpty(_userDataPath) && File.Exists(_userDataPath))
            {
                _allTabInfos = JsonConvert.DeserializeObject<AllTabInfos>(ReadAllTextFromFile());
                // The new id is one more than the last tab's id, not the highest id. With tabs 0,
                // 3 and 1 the new id is 2. With no tabs it is 0.
                customTabId = _allTabInfos.TabInfos?.LastOrDefault()?.Tab + 1 ?? 0;
                _allTabInfos.AddNewTab(customTabId);
                _allTabInfos.Current = customTabId;
                WriteAllTextToFile(JsonConvert.SerializeObject(_allTabInfos));
            }
            else
            {
                // With no file, the cached instance is used; a fresh instance starts with no tabs,
                // so the first tab gets id 0.
                _allTabInfos.AddNewTab(customTabId);
                _allTabInfos.Current = customTabId;
                WriteAllTextToFile(JsonConvert.SerializeObject(_allTabInfos));
            }

            return customTabId;
        }

        /// <summary>
        /// Method to invoke by the app id
        /// </summary>
        public void InvokeApp(string id)
        {
            HtmlMainViewModel.LaunchApplicationByAppId(id);
        }

        /// <summary>
        /// Method to invoke the link that is not the xapp
        /// </summary>
        public void InvokeLink(string productName, string displayLinkName, string webLink)
        {
            HtmlMainViewModel.LaunchWebLink(productName, displayLinkName, webLink);
        }

        public void RemoveCustomTab(int tabId)
        {
            if (_userDataPath.IsNullOrEmpty() || !File.Exists(_userDataPath))
            {
                return;
            }

            // The lookup uses the cached tabs, which are filled by GetCustomTabInfos or
            // GetNextCustomTabId, not by re-reading the file.
            var tabInfo = _allTabInfos.TabInfos?.Find(x => x.Tab.Equals(tabId));

            if (tabInfo == null)
            {
                return;
            }

            _allTabInfos.TabInfos.Remove(tabInfo);
            // After a removal the selection always falls back to tab 0, whether or not a tab with
            // that id exists.
            _allTabInfos.Current = 0;
            WriteAllTextToFile(JsonConvert.SerializeObject(_allTabInfos));
        }

        [ExcludeFromCodeCoverage]
        public void ShowDevTools()
        {
            _browser?.ShowDevTools();
        }

        /// <summary>
        /// This method is used by Html5 tab pages to implement the logic of showing the message. Encoding is in ISO/IEC 8859-1.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }

        public void UpdateCurrent(int tabId)
        {
            if (_userDataPath.IsNullOrEmpty() || !File.Exists(_userDataPath))
            {
                return;
            }

            _allTabInfos.Current = tabId;
            WriteAllTextToFile(JsonConvert.SerializeObject(_allTabInfos));
        }

        public void UpdateLib(int tabId, string restores)
        {
            if (_userDataPath.IsNullOrEmpty() || !File.Exists(_userDataPath))
            {
                return;
            }

            var currentTab = _allTabInfos.TabInfos?.Find(x => x.Tab.Equals(tabId));

            if (currentTab == null)
            {
                return;
            }

            // The incoming JSON replaces all fields, including the id. The Current value set
            // afterwards still uses the old tabId.
            var tabInfo = JsonConvert.DeserializeObject<TabInfo>(restores);
            currentTab.Tab = tabInfo.Tab;
            currentTab.Name = tabInfo.Name;
            currentTab.LibRestores = tabInfo.LibRestores;
            currentTab.WebRestores = tabInfo.WebRestores;

            _allTabInfos.Current = tabId;
            WriteAllTextToFile(JsonConvert.SerializeObject(_allTabInfos));
        }

        private void MigrateDataFromLegacy()
        {
            // A null result means there is no legacy data. The new file is created only when
            // legacy tabs exist.
            var legacyTabs = new MigrateProvider().FromLegacy(DataDirectoryLocator.GetLegacyUserDataUri());
            if (legacyTabs == null)
                return;

            var customAllTabInfos = JsonConvert.SerializeObject(legacyTabs);
            _userDataPath = DataDirectoryLocator.CreateUserPageDataPath();
            WriteAllTextToFile(customAllTabInfos);
        }
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer keeps running until the first store change is seen. After one reload it is
            // stopped for good.
            if (HtmlMainViewModel == null || !HtmlMainViewModel.AppLibManager.AppStoreChanged)
                return;

            // This runs on a timer thread, not the UI thread.
            _browser.Reload();
            HtmlMainViewModel.AppLibManager.AppStoreChanged = false;
            _timer.Stop();

        }

        /// <summary>
        /// Reloads the browser.
        /// </summary>
        public void Reload()
        {
            _browser.Reload();
        }

        private void WriteAllTextToFile(string allTabString)
        {
            // In test mode nothing is written, while reads still go to disk.
            if (_isTest == false)
            {
                // The lock covers only the single file access. Read-modify-write sequences in the
                // callers are not atomic with respect to each other.
                lock (_lockUserDataPath)
                {
                    File.WriteAllText(_userDataPath, allTabString);
                }
            }
        }

        private string ReadAllTextFromFile()
        {
            lock (_lockUserDataPath)
            {
                return File.ReadAllText(_userDataPath);
            }
        }

        public void Dispose()
        {
            // The handler is detached before disposal, so a tick already queued cannot call into a
            // disposed instance through this subscription.
            _timer.Elapsed -= TimerElapsed;
            _timer.Dispose();
        }

        /// <summary>
        /// The JSON object of all info objects of the html5 tab pages.
        /// </summary>
        private class AllTabInfos
        {
            /// <summary>
            /// The id of the currently selected tab page.
            /// </summary>
            [JsonProperty("current")]
            public int Current { get; set; }

            /// <summary>
            /// All information objects of the html5 tab pages.
            /// </summary>
            [JsonProperty("tabInfos")]
            public List<TabInfo> TabInfos { get; set; } = new List<TabInfo>();

            /// <summary>
            /// The version of the html5 tab page control. 
            /// It was written in a deserializing process when import the local file and it would be used compare with the supporting version.
            /// </summary>
            [JsonProperty("version")]
            public string Version { get; set; }

            /// <summary>
            /// Add a new information object for the new tab page.
            /// </summary>
            /// <param name="tabId">The tab id of the new tab</param>
            public void AddNewTab(int tabId)
            {
                // Currently the name is a fixed. A file saved without a tab list gets a new one.
                (TabInfos ?? (TabInfos = new List<TabInfo>())).Add(new TabInfo
                {
                    Tab = tabId,
                    Name = "My XApps",
                    LibRestores = new List<LibRestore>(),
                    WebRestores = new List<LibRestore>()
                });
            }
        }

        /// <summary>
        /// Information of the app library
        /// </summary>
        private class LibRestore
        {
            [JsonProperty("name")] public string Name;
        }

        /// <summary>
        /// Information of the html5 tab page.
        /// </summary>
        private class TabInfo
        {
            /// <summary>
            /// The app library for this tab page when selected.
            /// </summary>
            [JsonProperty("libRestores")]
            public List<LibRestore> LibRestores { get; set; }

            /// <summary>
            /// The tab page name.
            /// </summary>
            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// The tab page id.
            /// </summary>
            [JsonProperty("tab")]
            public int Tab { get; set; }

            /// <summary>
            /// The web link for this tab page when selected.
            /// </summary>
            [JsonProperty("webRestores")]
            public List<LibRestore> WebRestores { get; set; }
        }
    }
}
