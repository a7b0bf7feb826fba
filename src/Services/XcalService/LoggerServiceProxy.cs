using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.BrowserSupport;

namespace BrimerelFisher.Xcalibur.HomePage.Services.XcalService
{
    /// <summary>
    /// Exposed to the page as "loggerService". It writes the page's log calls to the program's log.
    /// </summary>
    internal class LoggerServiceProxy
    {
        private readonly ILogger _logger;

        /// <summary>
        /// The isAsync flag picks async or synchronous JS binding, as for the page's other objects.
        /// </summary>
        public LoggerServiceProxy(IBrowserService browser, ILogger logger, bool isAsync)
        {
            _logger = logger;
            if (isAsync)
            {
                browser.RegisterAsyncJsObject("loggerService", this);
            }
            else
            {
                browser.RegisterJsObject("loggerService", this);
            }
        }

        public void LogInformation(string message)
        {
            _logger.LogInformation(message);
        }

        public void LogWarning(string message)
        {
            _logger.LogWarning(message);
        }

        public void LogError(string message)
        {
            _logger.LogError(message);
        }
    }
}
