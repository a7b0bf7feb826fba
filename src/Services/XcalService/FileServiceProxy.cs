/*
 * Lets the hosted page open a folder in the Windows shell; it is registered with the browser as
 * the async script object "fileService". Failures are logged and shown to the user rather than
 * thrown back to the page.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Services.XcalService
{
    internal class FileServiceProxy
    {
        private readonly IBrowserService _browser;
        private readonly ILogger _logger;
        private readonly IMessageBoxService _messageBoxService;

        public FileServiceProxy(
            IBrowserService browser,
            ILogger logger, 
            IMessageBoxService messageBoxService)
        {
            _logger = logger;
            _messageBoxService = messageBoxService;
            _browser = browser;
            _browser.RegisterAsyncJsObject("fileService", this);
        }

        [ExcludeFromCodeCoverage]  // This opens Windows explorer, so we cannot easily test it
        public void OpenWindowsExplorerPath(string productName, string path)
        {
            Process process = null;
            try
            {
                var searchPath = path;
                // A blank or nonexistent path is turned into an exception so it follows the same
                // log-and-message-box route as a failed launch.
                if (string.IsNullOrWhiteSpace(searchPath) || !Directory.Exists(searchPath))
                {
                    throw new DirectoryNotFoundException(path);
                }

                // The path is made absolute, then shell execution of the directory opens it in the
                // shell's default folder view.
                process = Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetFullPath(searchPath),
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                var msg = string.Format(ErrorStrings.PathError, path, string.Empty);
                _logger.LogError(ex.Message);
                _messageBoxService.Show(msg, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            // Process.Start can return null when the shell passes the request to an existing
            // process; in that case no window is brought to the front.
            if (process != null)
            {
                WindowsApi.SetForegroundWindow(process.MainWindowHandle.ToInt32());
            }
        }
    }
}
