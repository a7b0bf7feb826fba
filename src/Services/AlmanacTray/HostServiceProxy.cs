/*
 * Gives the hosted web page access to host actions. The constructor registers the instance with
 * the browser as the async script object "hostService". The window and agent-service requests only
 * raise events, so they do nothing unless the host window has subscribed. Reload, the environment
 * query and the service status query do their work directly.
 */
using System;
using System.ServiceProcess;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray
{
    internal class HostServiceProxy
    {
        private const string AgentServiceName = "Brimerel.AlmanacAgent.Service";
        private readonly IBrowserService _browser;
        private readonly ILegacyRegistryProvider _registryProvider;

        public event EventHandler MinimizeWindowRequested;
        public event EventHandler ExitApplicationRequested;
        public event EventHandler<bool> AgentServiceRunningChanged;
        public event EventHandler StartAgentServiceRequested;

        public HostServiceProxy(
            IBrowserService browser,
            ILegacyRegistryProvider registryProvider)
        {
            _browser = browser;
            _registryProvider = registryProvider;
            browser.RegisterAsyncJsObject("hostService", this);
        }

        /// <summary>
        /// ServiceRootPath is filled from the registry only while it is blank. The result is the
        /// shared singleton, so the lookup normally runs once per process.
        /// </summary>
        public HostEnvironmentInfo GetHostEnvironment()
        {
            var result = HostEnvironmentInfo.Instance;
            if (string.IsNullOrWhiteSpace(result.ServiceRootPath))
            {
                result.ServiceRootPath = _registryProvider.GetAlmanacRootPath();
            }
            return result;
        }

        public void MinimizeWindow()
        {
            MinimizeWindowRequested?.Invoke(this, EventArgs.Empty);
        }

        public void ExitApplication()
        {
            ExitApplicationRequested?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyAgentServiceRunningChanged(bool running)
        {
            AgentServiceRunningChanged?.Invoke(this, running);
        }

        public void Reload()
        {
            _browser.Reload();
        }

        public void RestartAgentService()
        {
            StartAgentServiceRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// If the service is still starting, this waits up to five seconds, so a start in progress
        /// reports true once it reaches Running. Errors from the service lookup or from the wait
        /// are not caught here and reach the caller.
        /// </summary>
        public bool IsAlmanacServiceRunning()
        {
            var serviceController = new ServiceController(AgentServiceName);
            var svcTimeOut = new TimeSpan(0, 0, 5);

            if (serviceController.Status == ServiceControllerStatus.StartPending)
            {
                serviceController.WaitForStatus(ServiceControllerStatus.Running, svcTimeOut);
            }
            return serviceController.Status == ServiceControllerStatus.Running;
        }
    }
}
