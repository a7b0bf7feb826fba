/*
 * Lets the hosted page open web links; it is registered with the browser as the async script
 * object "webLinkService". Invalid links and launch failures end in a logged error and a message
 * box, never an exception returned to the page.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Services.XcalService
{
    internal class HyperLinkServiceProxy
    {
        private readonly IBrowserService _browser;
        private readonly ILogger _logger;
        private readonly IMessageBoxService _messageBoxService;

        public HyperLinkServiceProxy(
            IBrowserService browser,
            ILogger logger, 
            IMessageBoxService messageBoxService)
        {
            _logger = logger;
            _messageBoxService = messageBoxService;
            _browser = browser;
            _browser.RegisterAsyncJsObject("webLinkService", this);
        }

        [ExcludeFromCodeCoverage]  // starts a new browser process, so cannot use in testing
        public void LaunchWebLink(string productName, string webLink)
        {
            Process process = null;
            try
            {
                var link = webLink?.Trim();
                // After trimming, only absolute http, https and mailto URIs pass. For example, a
                // relative path or an ftp link throws here and lands in the catch below.
                if (!Uri.TryCreate(link, UriKind.Absolute, out var uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp &&
                     uri.Scheme != Uri.UriSchemeHttps &&
                     uri.Scheme != Uri.UriSchemeMailto))
                {
                    throw new ArgumentException(webLink);
                }

                // The normalised AbsoluteUri, not the raw text, goes to the shell, which opens it
                // with the default handler for its scheme.
                process = Process.Start(new ProcessStartInfo
                {
                    FileName = uri.AbsoluteUri,
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {
                // Trailing CR and LF are cut so the logged and displayed message doesn't end in a
                // line break; productName appears in the message alongside the link.
                webLink = webLink?.TrimEnd('\r', '\n');
                var errorMessage = string.Format(ErrorStrings.WebLinkLaunchError, productName, webLink, string.Empty);
                _logger.LogError(errorMessage);
                _messageBoxService.Show(errorMessage, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            if (process != null)
            {
                WindowsApi.SetForegroundWindow(process.MainWindowHandle.ToInt32());
            }
        }
    }
}
