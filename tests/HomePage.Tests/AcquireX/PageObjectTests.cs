using System;
using System.Configuration;
using System.IO;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.HomePage.Services.XcalService;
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
                var browser = new BrowserHost();
                var syncBrowser = new BrowserHost();

                var files = new FileServiceProxy(browser, logger, null);
                var links = new HyperLinkServiceProxy(browser, logger, null);
                var dialogs = new DialogServicesProxy(browser, null, true);
                var log = new LoggerServiceProxy(browser, logger, true);
                new DialogServicesProxy(syncBrowser, null, false);
                new LoggerServiceProxy(syncBrowser, logger, false);

                Assert.Same(files, browser.GetObject("fileService"));
                Assert.Same(links, browser.GetObject("webLinkService"));
                Assert.Same(dialogs, browser.GetObject("dialogService"));
                Assert.Same(log, browser.GetObject("loggerService"));
                Assert.All(new[] { "fileService", "webLinkService", "dialogService", "loggerService" }, name => Assert.True(browser.IsAsync(name)));
                Assert.False(syncBrowser.IsAsync("dialogService") || syncBrowser.IsAsync("loggerService"));
                Assert.NotNull(syncBrowser.GetObject("dialogService"));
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
            var dialogs = new DialogServicesProxy(new BrowserHost(), null, true);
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
