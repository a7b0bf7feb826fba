// Stand-in for the browser-support contracts (not available here); see README.md.
using System;
using System.Threading.Tasks;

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
}
