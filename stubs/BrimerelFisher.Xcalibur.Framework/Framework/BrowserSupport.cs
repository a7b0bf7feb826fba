// Stand-in for the browser-support contracts and the framework's browser host (not available
// here); see README.md. The host is a plain stand-in: it passes everything on to the browser it
// is made over.
using System;
using System.Threading.Tasks;
using CefSharp;

namespace BrimerelFisher.Xcalibur.BrowserSupport
{
    /// <summary>
    /// The embedded browser as the view models use it: objects for the page's script, calls into
    /// the page, navigation.
    /// </summary>
    public interface IBrowserService
    {
        /// <summary>
        /// Makes <paramref name="objectToBind"/> callable from the page's script as <paramref name="name"/>.
        /// </summary>
        void RegisterJsObject(string name, object objectToBind);

        /// <summary>
        /// Makes <paramref name="objectToBind"/> callable from the page's script as
        /// <paramref name="name"/>, its methods returning promises.
        /// </summary>
        void RegisterAsyncJsObject(string name, object objectToBind);

        /// <summary>
        /// Calls the script function <paramref name="methodName"/> (e.g. "window.save") with the arguments.
        /// </summary>
        Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args);

        /// <summary>
        /// Loads the page at <paramref name="address"/>.
        /// </summary>
        void Navigate(string address);

        /// <summary>
        /// Reloads the current page.
        /// </summary>
        void Reload();

        /// <summary>
        /// Sets the action run each time a page has finished loading.
        /// </summary>
        void SetLoadedActions(Action loadedAction);
    }

    /// <summary>
    /// A view model shown in the embedded browser; the view hands it the browser service once the
    /// browser exists.
    /// </summary>
    public interface ISupportBrowserService
    {
        /// <summary>
        /// The address of the page the view shows.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Gives the view model the browser of its view.
        /// </summary>
        void SetBrowserService(IBrowserService browserService);

        /// <summary>
        /// Raised when the view model has taken the browser service.
        /// </summary>
        event EventHandler<EventArgs> BrowserServiceSet;
    }

    /// <summary>
    /// The answer of the page to <see cref="IBrowserService.EvaluateScriptAsync"/>.
    /// </summary>
    public class JavascriptResponse
    {
        /// <summary>
        /// True when the script ran without an error.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The error message when the script failed.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The value the script returned.
        /// </summary>
        public object Result { get; set; }
    }

    /// <summary>
    /// The browser service that a view hands to its <see cref="ISupportBrowserService"/> view model
    /// once it is loaded, over the view's own browser: objects are registered on that browser,
    /// pages are loaded and scripts run there, and the loaded action runs each time it has
    /// finished loading a page.
    /// </summary>
    public class BrowserHost : IBrowserService
    {
        private readonly IWebBrowser _browser;
        private Action _loadedAction;

        /// <summary>
        /// Creates the service over <paramref name="browser"/>.
        /// </summary>
        public BrowserHost(IWebBrowser browser)
        {
            _browser = browser;
            _browser.FrameLoadEnd += (sender, e) => _loadedAction?.Invoke();
        }

        /// <inheritdoc />
        public void RegisterJsObject(string name, object objectToBind) => _browser.JavascriptObjectRepository.Register(name, objectToBind, false);

        /// <inheritdoc />
        public void RegisterAsyncJsObject(string name, object objectToBind) => _browser.JavascriptObjectRepository.Register(name, objectToBind, true);

        /// <inheritdoc />
        public async Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args)
        {
            var response = await _browser.EvaluateScriptAsync(methodName, args);
            return new JavascriptResponse { Success = response.Success, Message = response.Message, Result = response.Result };
        }

        /// <inheritdoc />
        public void Navigate(string address) => _browser.Load(address);

        /// <inheritdoc />
        public void Reload() => _browser.Reload();

        /// <inheritdoc />
        public void SetLoadedActions(Action loadedAction) => _loadedAction = loadedAction;
    }
}
