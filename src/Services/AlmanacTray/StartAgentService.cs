/*
 * Finds the agent service's install folder through a registry value read once at construction. It
 * then starts or restarts that Windows service, partly by launching a restart utility found in
 * that folder. Start is strict: it returns if the service is running or starting, throws if the
 * utility is missing, and lets a status-wait timeout propagate. RestartAgentService is lenient: it
 * stops the service, kills its process if the stop times out, starts it again through the utility
 * or the service controller, and only logs exceptions. Both use _agentServicePath, so an empty
 * registry result leaves only the bare utility file name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Almanac;

namespace BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray
{
    [System.ComponentModel.Composition.Export(typeof(IStartAgentService))]
    internal class StartAgentService : IStartAgentService
    {
        private const string EventSourceStartup = "Startup";
        private const string EventSourceTray = "Tray";
        private const string AgentServiceName = "Brimerel.AlmanacAgent.Service";
        private const string AgentServiceRestartName = "Brimerel.Agent.ServiceRestart.exe";
        /// <summary>
        /// Set by ReadPathFromRegistry from the ApplicationPath value. The name, without its
        /// extension, is the process RestartAgentService kills when a stop times out.
        /// </summary>
        private string _serviceExecutableName = string.Empty;
        private string _serviceExecutablePath = string.Empty;
        private string _agentServicePath;
        private TrayUiLogger _logger;
        /// <summary>
        /// Opened under HKLM; the WOW6432Node segment addresses the 32-bit registry view
        /// explicitly.
        /// </summary>
        private const string AgentServiceFolder = @"SOFTWARE\WOW6432Node\Brimerel Scientific\Installed Version Info\Almanac";
 
        public StartAgentService()
        {
            _logger = new TrayUiLogger();
            // Runs only here, so registry changes after construction are not seen; it also fills
            // the two executable fields.
            _agentServicePath = ReadPathFromRegistry();
        }

        /// <summary>
        /// Returns early when the service is running or starting; otherwise launches the restart
        /// utility and blocks until Running, for up to 15 seconds.
        /// </summary>
        public void Start()
        {
            var almanacService = new ServiceController(AgentServiceName);
            if (almanacService.Status == ServiceControllerStatus.Running ||
                almanacService.Status == ServiceControllerStatus.StartPending)
            {
                _logger.Log("Agent service is already running", LogCategory.Info);
                return;
            }

            _logger.Log($"Agent service status: {almanacService.Status}, running restart utility ...",
                LogCategory.Info);
            var restartUtilityPath = Path.Combine(_agentServicePath, AgentServiceRestartName);
            if (!File.Exists(restartUtilityPath))
            {
                throw new Exception($"Agent Service restart utility not found at '{restartUtilityPath}'");
            }

            var restartUtilProcess = new Process
            {
                StartInfo = new ProcessStartInfo { FileName = restartUtilityPath, UseShellExecute = true },
            };
            // The utility is launched through the shell, and the method then waits on the service
            // status, not on the process.
            restartUtilProcess.Start();
            // WaitForStatus throws System.ServiceProcess.TimeoutException if the service does not
            // reach Running within 15 seconds.
            almanacService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 15));
        }
  
        public void RestartAgentService()
        {
            try
            {
                var agentService = new ServiceController(AgentServiceName);
                var waitTime = new TimeSpan(0, 0, 15);
                var quickWaitTime = new TimeSpan(0, 0, 10);

                // A starting service gets up to 10 seconds to reach Running so the stop below can
                // apply; a timeout here goes to the outer catch.
                if (agentService.Status == ServiceControllerStatus.StartPending)
                {
                    agentService.WaitForStatus(ServiceControllerStatus.Running, quickWaitTime);
                }

                // A stopped or paused service skips straight to the relaunch.
                if ((agentService.Status == ServiceControllerStatus.Running) && (agentService.CanStop))
                {
                    agentService.Stop();
                    try
                    {
                        agentService.WaitForStatus(ServiceControllerStatus.Stopped, waitTime);
                    }
                    catch
                    {
                        // If the service has not stopped within 15 seconds, the first process with
                        // the registry executable's name is killed, and Refresh rereads the
                        // status.
                        Process.GetProcessesByName(_serviceExecutableName).FirstOrDefault()?.Kill();
                        agentService.Refresh();
                    }

                    _logger.Log($"Agent service status: {agentService.Status}", LogCategory.Info);
                }

                // Refresh discards the controller's cached status, so the log line and the waits
                // below see the current state.
                agentService.Refresh();
                var restartUtilityPath = Path.Combine(_agentServicePath, AgentServiceRestartName);
                if (File.Exists(restartUtilityPath))
                {
                    _logger.Log($"Agent service status: {agentService.Status}, running restart utility ...",
                        LogCategory.Info);
                    var restartUtilProcess = new Process
                    {
                        StartInfo = new ProcessStartInfo { FileName = restartUtilityPath, UseShellExecute = true },
                    };
                    restartUtilProcess.Start();
                }
                else
                {
                    _logger.Log($"Agent Service restart utility not found at '{restartUtilityPath}'",
                        LogCategory.Warning);
                    // Without the utility, the service is started directly through the service
                    // controller.
                    agentService.Start();
                }

                agentService.Refresh();
                // Waits up to 15 seconds; a timeout here, like any other exception in this method,
                // is only logged as a warning.
                agentService.WaitForStatus(ServiceControllerStatus.Running,waitTime);
            }
            catch (Exception ex)
            {
                _logger.Log($"{ex.Message}", LogCategory.Warning);
            }
        }

        private static string CurrentAssemblyDirectory()
        {
            // CodeBase is a file URI. UriBuilder.Path takes its path part, and UnescapeDataString
            // turns escapes such as %20 back into characters.
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
        }

        private static string CurrentExe()
        {
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Uri.UnescapeDataString(uriBuilder.Path);
        }
        
        private void WarnIfAgentServiceExeNotRunning()
        {
            try
            {
                // GetProcessesByName matches process names without extension against the service
                // name constant; a lookup error is also logged as a warning.
                var processes = Process.GetProcessesByName(AgentServiceName);
                if (processes.Length == 0)
                {
                    var errorMsg = "'Brimerel.AlmanacAgent.Service' windows service is not running";
                    _logger.Log(errorMsg, LogCategory.Warning);
                }
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, LogCategory.Warning);
            }
        }

        private string ReadPathFromRegistry()
        {
            var appPath = string.Empty;
            try
            {
                var hklmKey = Registry.LocalMachine.OpenSubKey(AgentServiceFolder);
                if (hklmKey != null)
                {
                    var tmpPath = hklmKey.GetValue("ApplicationPath") as string;
                    if (!string.IsNullOrEmpty(tmpPath))
                    {
                        // Quotes become spaces and the ends are trimmed, so "C:\A\B\Svc.exe" with
                        // quotes becomes C:\A\B\Svc.exe.
                        tmpPath = tmpPath.Replace('\"', ' ').Trim();
                        _serviceExecutablePath = tmpPath;
                        _serviceExecutableName = Path.GetFileNameWithoutExtension(tmpPath);
                        // Goes two levels up from the executable and adds InstrumentAgentService,
                        // so C:\A\B\Svc.exe gives C:\A\InstrumentAgentService.
                        appPath = Path.GetDirectoryName(Path.GetDirectoryName(tmpPath));
                        if (!string.IsNullOrWhiteSpace(appPath))
                        {
                            appPath = Path.Combine(appPath, "InstrumentAgentService");
                        }
                    }
                }
            }
            catch
            {
                // A missing key, a missing value or any read error yields an empty path.
                appPath = string.Empty;
            }

            return appPath;
        }
    }
}
