/*
 * Exercises the tray side of the Almanac agent: the host and log objects that the page calls
 * through the browser's JavaScript object repository, the part that starts and restarts the agent
 * service, and the tray logger. The constructor attaches a log4net memory appender to the
 * TrayUiLogger logger, and Dispose removes it, so each test sees only the events it raised.
 * Dispose also deletes the registry key a test may have written and disposes the composed
 * container. The tests build the browser and proxies themselves and take the registry and
 * agent-service parts from the container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Almanac;
using BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray;
using BrimerelFisher.Xcalibur.HomePage.Services.XcalService;
using CefSharp;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Logger = log4net.Repository.Hierarchy.Logger;
using Microsoft.Win32;
using Xunit;

namespace HomePage.Tests.Almanac
{
    /// <summary>
    /// The agent tray's page objects on the browser host stand-in, the agent-service control and
    /// the tray's log. The Almanac key the tests write is deleted afterwards.
    /// </summary>
    [Collection("Registry")]
    public class AlmanacTrayTests : IDisposable
    {
        /// <summary>
        /// The registry key, under HKEY_LOCAL_MACHINE, whose ApplicationPath value the first test
        /// writes for the host service to read.
        /// </summary>
        private const string AlmanacKey = @"SOFTWARE\WOW6432Node\Brimerel Scientific\Installed Version Info\Almanac";
        private readonly CompositionContainer _container = Composition.Create();
        private readonly MemoryAppender _trayLog = new MemoryAppender();
        /// <summary>
        /// The logger is found by the name TrayUiLogger in the repository of the tray logger's
        /// assembly, so the appender catches what the tray logger and the agent service write
        /// there.
        /// </summary>
        private readonly Logger _trayLogger = (Logger)((Hierarchy)LogManager.GetRepository(typeof(TrayUiLogger).Assembly)).GetLogger("TrayUiLogger");

        public AlmanacTrayTests()
        {
            // log4net drops events from a repository that is not marked configured, so this flag
            // and the level All are needed for the appender to receive anything, Debug included.
            _trayLogger.Repository.Configured = true;
            _trayLogger.Level = Level.All;
            _trayLogger.AddAppender(_trayLog);
        }

        public void Dispose()
        {
            _trayLogger.RemoveAppender(_trayLog);
            // Passing false keeps the delete quiet when the key was never made, as in the tests
            // that write no registry value.
            Registry.LocalMachine.DeleteSubKeyTree(AlmanacKey, false);
            _container.Dispose();
        }

        [Fact]
        public void HostServiceGivesTheEnvironmentAndRaisesThePageRequests()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(AlmanacKey))
            {
                // The value is written with surrounding quotes and a file name, and the host
                // strips both, which gives the folder /opt/almanac/bin asserted below.
                key.SetValue("ApplicationPath", "\"/opt/almanac/bin/Agent.exe\"");
            }

            var browser = new BrowserCore();
            var host = new HostServiceProxy(new BrowserHost(browser), _container.GetExportedValue<ILegacyRegistryProvider>());
            var requests = new List<string>();
            host.MinimizeWindowRequested += (s, e) => requests.Add("minimize");
            host.ExitApplicationRequested += (s, e) => requests.Add("exit");
            host.StartAgentServiceRequested += (s, e) => requests.Add("restart");
            host.AgentServiceRunningChanged += (s, running) => requests.Add("running " + running);

            // Constructing the proxy registers it in the repository under the name hostService,
            // which is how page script reaches it.
            Assert.Same(host, ((JavascriptObjectRepository)browser.JavascriptObjectRepository).GetObject("hostService"));
            Assert.Equal("/opt/almanac/bin", host.GetHostEnvironment().ServiceRootPath);
            host.MinimizeWindow();
            host.ExitApplication();
            host.RestartAgentService();
            host.NotifyAgentServiceRunningChanged(false);
            // Reload raises no event and is counted on the browser instead, so the request list
            // stays at four entries.
            host.Reload();
            Assert.Equal(new[] { "minimize", "exit", "restart", "running False" }, requests);
            Assert.Equal(1, browser.ReloadCount);
        }

        [Fact]
        public void PageLogNotificationsCarryTheirErrorText()
        {
            var browser = new BrowserCore();
            var log = new TrayUiLogServiceProxy(new BrowserHost(browser));
            // This is logged before any handler is attached, so it does not appear among the
            // notes.
            log.LogNotify("Page", "unheard", ProgressNotifyColor.Blue, null);
            var notes = new List<NotifyEventArgs>();
            log.TrayUiNotifyEvent += notes.Add;

            // The Message of the JSON error is appended as ",error:'disk full'", while an empty
            // error string adds nothing, as the Loaded note shows.
            log.LogNotify("Page", "Saved", ProgressNotifyColor.Warning, "{\"Message\":\"disk full\"}");
            log.LogNotify("Page", "Loaded", ProgressNotifyColor.Gray, string.Empty);
            // A logged exception comes out in the Error colour, with its message appended in the
            // same form as a JSON error and the exception itself kept on the notice.
            log.LogError("Tray", new InvalidOperationException("lost"), "Connect");

            // The log service is registered for asynchronous calls from the page.
            Assert.True(((JavascriptObjectRepository)browser.JavascriptObjectRepository).IsAsync("trayUILogService"));
            Assert.Equal(new[] { "Saved,error:'disk full'", "Loaded", "Connect,error:'lost'" }, notes.Select(n => n.Message));
            Assert.Equal(new[] { ProgressNotifyColor.Warning, ProgressNotifyColor.Gray, ProgressNotifyColor.Error }, notes.Select(n => n.Color).ToArray());
            Assert.Equal(new[] { "Page", "Page", "Tray" }, notes.Select(n => n.EventSource));
            Assert.Equal("lost", notes[2].Exception.Message);
        }

        [Fact]
        public void AgentServiceRestartFailureIsLoggedAsAWarningWhileStartThrows()
        {
            var agentService = _container.GetExportedValue<IStartAgentService>();

            // Restart does not throw here: its failure becomes exactly one Warn event on the tray
            // log, whereas Start lets its exception through.
            agentService.RestartAgentService();

            Assert.Equal(Level.Warn, Assert.Single(_trayLog.GetEvents()).Level);
            Assert.ThrowsAny<Exception>(() => agentService.Start());
        }

        [Fact]
        public void TrayUiLoggerWritesEachCategoryAtItsLevel()
        {
            var logger = new TrayUiLogger();
            logger.Log("checking", LogCategory.Debug);
            logger.Log("started", LogCategory.Info);
            logger.Log("slow", LogCategory.Warning);
            logger.Log("stopped", LogCategory.Error);

            // LogCategory.Warning maps to log4net's Warn level, and the messages are written
            // unchanged and in call order.
            Assert.Equal(new[] { Level.Debug, Level.Info, Level.Warn, Level.Error }, _trayLog.GetEvents().Select(e => e.Level));
            Assert.Equal(new[] { "checking", "started", "slow", "stopped" }, _trayLog.GetEvents().Select(e => e.RenderedMessage));
        }
    }
}
