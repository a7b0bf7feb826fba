// Stand-in for the application library of the instrument software (not available here); see
// README.md. It keeps the applications it is given in memory; reading the library's own file of
// installed applications is left to the issue that defines that file.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BrimerelFisher.Xcalibur.AppLibrary;
using BrimerelFisher.Xcalibur.AppLibrary.BaseInfo;

namespace BrimerelFisher.Xcalibur.AppLibManager
{
    /// <summary>
    /// The application library: installed applications, web links and the app store's offer.
    /// </summary>
    [Export(typeof(IAppLibManager))]
    public class AppLibraryManager : IAppLibManager
    {
        private readonly object _lock = new object();
        private readonly List<AppLibBaseInfo> _applications = new List<AppLibBaseInfo>();
        private readonly List<AppLibBaseInfo> _webLinks = new List<AppLibBaseInfo>();
        private readonly List<AppLibBaseInfo> _storeApplications = new List<AppLibBaseInfo>();
        private volatile bool _appStoreChanged;

        /// <inheritdoc />
        public AppBaseInfo AppBaseInfo
        {
            get
            {
                lock (_lock)
                {
                    return new AppBaseInfo { Tab = 0, Name = "XApps", AppLibBaseInfos = _applications.ToList(), WebLinkBaseInfos = _webLinks.ToList() };
                }
            }
        }

        /// <inheritdoc />
        public AppBaseInfo AppStoreBaseInfos
        {
            get
            {
                lock (_lock)
                {
                    return new AppBaseInfo { Tab = 0, Name = "App Store", AppLibBaseInfos = _storeApplications.ToList(), WebLinkBaseInfos = new List<AppLibBaseInfo>() };
                }
            }
        }

        /// <inheritdoc />
        public bool AppStoreChanged
        {
            get => _appStoreChanged;
            set => _appStoreChanged = value;
        }

        /// <inheritdoc />
        public AppBaseInfo GetCustomAppBaseInfo(int tab, string name, List<string> libRestores, List<string> webRestores)
        {
            lock (_lock)
            {
                return new AppBaseInfo
                {
                    Tab = tab,
                    Name = name,
                    AppLibBaseInfos = _applications.Where(app => libRestores?.Contains(app.Name) == true).ToList(),
                    WebLinkBaseInfos = _webLinks.Where(link => webRestores?.Contains(link.Name) == true).ToList()
                };
            }
        }

        /// <inheritdoc />
        public AppInfo GetAppInfoByAppId(string appId, LastRunData lastRunData)
        {
            AppLibBaseInfo app;
            lock (_lock)
            {
                app = _applications.Concat(_webLinks).FirstOrDefault(entry => entry.Id == appId);
            }

            if (app == null)
            {
                return null;
            }

            var parameterFile = GetLastRunFile(app.ParameterSource, lastRunData ?? new LastRunData());
            return new AppInfo
            {
                DisplayName = app.DisplayName ?? app.Name,
                ParentName = app.ParentName,
                ProgramPath = app.AppPath,
                ProgramParameter = string.IsNullOrEmpty(parameterFile) ? string.Empty : $"\"{parameterFile}\"",
                IsInstalledApp = app.IsInstalled,
                IsParameterRequired = app.IsParameterRequired
            };
        }

        /// <summary>
        /// Adds an application (<see cref="AppLibBaseInfo.IsInstalled"/>) or a web link to the library,
        /// replacing an entry with the same id.
        /// </summary>
        public void AddApplication(AppLibBaseInfo application)
        {
            lock (_lock)
            {
                RemoveEntry(application.Id);
                (application.IsInstalled ? _applications : _webLinks).Add(application);
            }
        }

        /// <summary>
        /// Removes the application or web link with the given id.
        /// </summary>
        /// <returns>true when it was in the library.</returns>
        public bool RemoveApplication(string appId)
        {
            lock (_lock)
            {
                return RemoveEntry(appId);
            }
        }

        /// <summary>
        /// Replaces the app store's offer, as the store does when it updates; sets <see cref="AppStoreChanged"/>.
        /// </summary>
        public void SetAppStore(IEnumerable<AppLibBaseInfo> applications)
        {
            lock (_lock)
            {
                _storeApplications.Clear();
                _storeApplications.AddRange(applications);
            }

            AppStoreChanged = true;
        }

        /// <summary>
        /// Reads the library's file of installed applications.
        /// </summary>
        public void LoadFromFile(string path)
        {
            throw new NotImplementedException("file format written with the AcquireX/home page issue");
        }

        private bool RemoveEntry(string appId) =>
            _applications.RemoveAll(app => app.Id == appId) + _webLinks.RemoveAll(link => link.Id == appId) > 0;

        private static string GetLastRunFile(LastRunParameter source, LastRunData lastRunData)
        {
            switch (source)
            {
                case LastRunParameter.LastUsedInstrumentMethodFile: return lastRunData.LastUsedInstrumentMethodFile;
                case LastRunParameter.LastCompletedSeqFile: return lastRunData.LastCompletedSeqFile;
                case LastRunParameter.LastCompletedRawFile: return lastRunData.LastCompletedRawFile;
                case LastRunParameter.InProcessSeqFile: return lastRunData.InProcessSeqFile;
                case LastRunParameter.LastReprocessedSeq: return lastRunData.LastReprocessedSeq;
                default: return null;
            }
        }
    }
}
