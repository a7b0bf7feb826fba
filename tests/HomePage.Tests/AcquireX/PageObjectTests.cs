using System;
using System.Configuration;
using System.IO;
using System.Linq;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AppLibManager;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.HomePage.Services.XcalService;
using CefSharp;
using Xunit;

namespace HomePage.Tests.AcquireX
{
    /// <summary>
    /// The objects the AcquireX page calls, on the browser host stand-in. Their message-box and
    /// process-launching methods cannot run under Mono.
    /// </summary>
    public class PageObjectTests
    {
        [Fact]
        public void PageObjectsAreRegisteredUnderThePagesNames()
        {
            using (var container = Composition.Create())
            {
                var logger = container.GetExportedValue<ILogger>();
                var browser = new BrowserCore();
                var syncBrowser = new BrowserCore();
                var host = new BrowserHost(browser);
                var syncHost = new BrowserHost(syncBrowser);

                var files = new FileServiceProxy(host, logger, null);
                var links = new HyperLinkServiceProxy(host, logger, null);
                var dialogs = new DialogServicesProxy(host, null, true);
                var log = new LoggerServiceProxy(host, logger, true);
                new DialogServicesProxy(syncHost, null, false);
                new LoggerServiceProxy(syncHost, logger, false);
                var objects = (JavascriptObjectRepository)browser.JavascriptObjectRepository;
                var syncObjects = (JavascriptObjectRepository)syncBrowser.JavascriptObjectRepository;

                Assert.Same(files, objects.GetObject("fileService"));
                Assert.Same(links, objects.GetObject("webLinkService"));
                Assert.Same(dialogs, objects.GetObject("dialogService"));
                Assert.Same(log, objects.GetObject("loggerService"));
                Assert.All(new[] { "fileService", "webLinkService", "dialogService", "loggerService" }, name => Assert.True(objects.IsAsync(name)));
                Assert.False(syncObjects.IsAsync("dialogService") || syncObjects.IsAsync("loggerService"));
                Assert.NotNull(syncObjects.GetObject("dialogService"));
            }
        }

        /// <summary>
        /// The browser host of a view passes the page's objects and loads on to the browser that
        /// shows the page, runs the loaded action after each load, and answers a script call with
        /// the browser's answer: this browser runs no script. The app library answers the home page
        /// with its pages.
        /// </summary>
        [Fact]
        public void TheHostWorksOnTheShownBrowser()
        {
            using (var container = Composition.Create())
            {
                var browser = new BrowserCore();
                var host = new BrowserHost(browser);
                var exchange = new AcquireXExchangeProxy(host);
                var loads = 0;
                host.SetLoadedActions(() => loads++);

                host.Navigate("file:///page.html");
                host.Reload();
                var answer = host.EvaluateScriptAsync("window.save").Result;
                var library = container.GetExportedValue<IAppLibManager>();

                Assert.Same(exchange, ((JavascriptObjectRepository)browser.JavascriptObjectRepository).GetObject("acquireX"));
                Assert.Equal(new object[] { "file:///page.html", 2 }, new object[] { browser.Address, loads });
                Assert.False(answer.Success);
                Assert.Contains("window.save", answer.Message);
                Assert.Contains(library.AppBaseInfo.AppBaseInfos.Single().AppLibBaseInfos, app => app.Id == "32841");
                Assert.Single(library.AppStoreBaseInfos.AppBaseInfos);
            }
        }

        /// <summary>
        /// The screen's settings, as the program ships them, name its page and the page's binding.
        /// </summary>
        [Fact]
        public void ScreenSettingsNameTheShippedPage()
        {
            var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrimerelFisher.Xcalibur.HomePage.exe");
            var settings = ConfigurationManager.OpenExeConfiguration(program).AppSettings.Settings;
            var page = Path.Combine(Path.GetDirectoryName(program), settings["AcquireXHostAddress"].Value.Replace('\\', Path.DirectorySeparatorChar));

            Assert.Contains("CefSharp.BindObjectAsync", File.ReadAllText(page));
            Assert.True(bool.Parse(settings["AcquireXAsynch"].Value));
            Assert.EndsWith(".wfdt", settings["AcqxWFTemplate"].Value);
        }

        /// <summary>
        /// The dialog object hands the page what the screen's browse calls and handlers give, and
        /// an empty name when Save As is cancelled.
        /// </summary>
        [Fact]
        public void DialogServiceAnswersFromTheScreensBrowseCalls()
        {
            var dialogs = new DialogServicesProxy(new BrowserHost(new BrowserCore()), null, true);
            Assert.Null(dialogs.GetOpenExperimentFileBrowse());
            Assert.Equal(string.Empty, dialogs.SaveAsAcquireXExperiment());
            Assert.Null(dialogs.GetFolderPathSaveExperiment());

            dialogs.SetOpenExperimentFileBrowse(() => "{ \"experimentName\": \"e\" }");
            dialogs.SetOpenExperimentPathBrowse(() => "/data/e.xsld");
            dialogs.SetFileFromBrowseDialog(() => "/data/f.xsld");
            dialogs.SetSaveAsExperimentFileBrowse(() => null);
            dialogs.GetSaveLocationFolderPath += (s, e) => e.FolderName = "/data";
            dialogs.GetMethodFilePath += (s, e) => e.FullPath = "/m/full.meth";

            Assert.Equal("{ \"experimentName\": \"e\" }", dialogs.GetOpenExperimentFileBrowse());
            Assert.Equal("/data/e.xsld", dialogs.GetOpenExperimentPathBrowse());
            Assert.Equal("/data/f.xsld", dialogs.GetFileFromBrowseDialog());
            Assert.Equal(string.Empty, dialogs.SaveAsAcquireXExperiment());
            Assert.Equal("/data", dialogs.GetFolderPathSaveExperiment());
            Assert.Equal("/m/full.meth", dialogs.GetMethodFilePathSelect());
            Assert.Null(dialogs.GetUploadFilePathSelect());
        }
    }
}
