// Stand-in for the application library of the instrument software (not available here); see
// README.md. A small working replacement: it reads the installed applications, web links and the
// app store's offer from its own file, AppLibrary.txt in the program's folder, when that exists.
// The file is plain text, one entry a line, fields separated by '|'; blank lines and lines
// starting with '#' are skipped:
//     place|id|name|display name|parent name|path|parameter|required
//   place:       app (an installed program), web (a web link) or store (offered by the app store)
//   path:        the program (relative to the file's folder) or the web address
//   parameter:   the last-run file the program is started with (a LastRunParameter name; empty is None)
//   required:    yes when the program must not start without its parameter
// Trailing fields may be left out. The store's applications are not bought: they are not in the
// library and cannot be launched until a caller adds them (AddApplication, SetAppStore).
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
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

        /// <summary>
        /// Creates the library from its file in the program's folder, if there is one.
        /// </summary>
        public AppLibraryManager()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppLibrary.txt");
            if (File.Exists(path))
            {
                LoadFromFile(path);
            }
        }

        /// <inheritdoc />
        public AllAppBaseInfos AppBaseInfo
        {
            get
            {
                lock (_lock)
                {
                    return new AllAppBaseInfos { AppBaseInfos = { new AppBaseInfo { Tab = 0, Name = "XApps", AppLibBaseInfos = _applications.ToList(), WebLinkBaseInfos = _webLinks.ToList() } } };
                }
            }
        }

        /// <inheritdoc />
        public AllAppBaseInfos AppStoreBaseInfos
        {
            get
            {
                lock (_lock)
                {
                    return new AllAppBaseInfos { AppBaseInfos = { new AppBaseInfo { Tab = 0, Name = "App Store", AppLibBaseInfos = _storeApplications.ToList() } } };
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
        /// Reads the library's file of installed applications (format at the top of this file),
        /// adding its entries to the library and the store.
        /// </summary>
        public void LoadFromFile(string path)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            var store = new List<AppLibBaseInfo>();
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var fields = line.Split('|').Select(f => f.Trim()).ToArray();
                string Field(int index) => index < fields.Length ? fields[index] : string.Empty;
                var entry = new AppLibBaseInfo
                {
                    Id = Field(1),
                    Name = Field(2),
                    DisplayName = Field(3),
                    ParentName = Field(4),
                    AppPath = Field(0) == "app" && Field(5).Length > 0 ? Path.Combine(folder, Field(5)) : Field(5),
                    IsInstalled = Field(0) == "app",
                    ParameterSource = Field(6).Length > 0 ? (LastRunParameter)Enum.Parse(typeof(LastRunParameter), Field(6)) : LastRunParameter.None,
                    IsParameterRequired = Field(7) == "yes"
                };
                switch (Field(0))
                {
                    case "app":
                    case "web":
                        AddApplication(entry);
                        break;
                    case "store":
                        store.Add(entry);
                        break;
                    default:
                        throw new InvalidDataException($"Unknown place '{Field(0)}' in {path}: {line}");
                }
            }

            lock (_lock)
            {
                _storeApplications.AddRange(store);
            }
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
