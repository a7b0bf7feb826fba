// Stand-in for the CefSharp embedded browser (not available here); see README.md. A plain
// stand-in: it keeps what is registered with it and the address it is told to load, reports each
// page as loaded, runs no script and renders nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// Whether a browser feature is on.
    /// </summary>
    public enum CefState
    {
        Default,
        Enabled,
        Disabled
    }

    /// <summary>
    /// Settings of a browser instance.
    /// </summary>
    public class BrowserSettings
    {
        /// <summary>
        /// Whether the page may use the application cache.
        /// </summary>
        public CefState ApplicationCache { get; set; }
    }

    /// <summary>
    /// The .NET objects that the page's script can call, by name.
    /// </summary>
    public interface IJavascriptObjectRepository
    {
        /// <summary>
        /// Makes <paramref name="objectToBind"/> callable from script as <paramref name="name"/>.
        /// </summary>
        void Register(string name, object objectToBind, bool isAsync);

        /// <summary>
        /// True when an object is registered under <paramref name="name"/>.
        /// </summary>
        bool IsBound(string name);
    }

    /// <summary>
    /// Keeps the objects registered for script.
    /// </summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();
        private readonly HashSet<string> _asyncNames = new HashSet<string>();

        /// <inheritdoc />
        public void Register(string name, object objectToBind, bool isAsync)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A name is required.", nameof(name));
            }

            if (_objects.ContainsKey(name))
            {
                throw new ArgumentException($"An object is already registered as '{name}'.", nameof(name));
            }

            _objects.Add(name, objectToBind ?? throw new ArgumentNullException(nameof(objectToBind)));
            if (isAsync)
            {
                _asyncNames.Add(name);
            }
        }

        /// <inheritdoc />
        public bool IsBound(string name) => _objects.ContainsKey(name);

        /// <summary>
        /// The object registered as <paramref name="name"/>, or null.
        /// </summary>
        public object GetObject(string name) => _objects.TryGetValue(name, out var value) ? value : null;

        /// <summary>
        /// True when <paramref name="name"/> was registered for asynchronous calls.
        /// </summary>
        public bool IsAsync(string name) => _asyncNames.Contains(name);
    }

    /// <summary>
    /// A browser as code drives it: the objects for the page's script, loading and reloading, and
    /// the end of each page load.
    /// </summary>
    public interface IWebBrowser
    {
        /// <summary>
        /// The objects the page's script can call.
        /// </summary>
        IJavascriptObjectRepository JavascriptObjectRepository { get; }

        /// <summary>
        /// Raised each time a page has finished loading.
        /// </summary>
        event EventHandler FrameLoadEnd;

        /// <summary>
        /// Loads the page at <paramref name="url"/>.
        /// </summary>
        void Load(string url);

        /// <summary>
        /// Reloads the current page.
        /// </summary>
        void Reload();
    }

    /// <summary>
    /// The browser behind the stand-in's control: it keeps the objects registered for script and
    /// the address of the page, and a page has finished loading as soon as it is loaded or reloaded.
    /// </summary>
    public class BrowserCore : IWebBrowser
    {
        /// <inheritdoc />
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        /// <inheritdoc />
        public event EventHandler FrameLoadEnd;

        /// <summary>
        /// The address of the page loaded last.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// How often the page was reloaded.
        /// </summary>
        public int ReloadCount { get; private set; }

        /// <inheritdoc />
        public void Load(string url)
        {
            Address = url;
            FrameLoadEnd?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public void Reload()
        {
            ReloadCount++;
            FrameLoadEnd?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The answer of the page to a script call.
    /// </summary>
    public class JavascriptResponse
    {
        /// <summary>
        /// True when the script ran without an error.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Why the script failed.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The value the script returned.
        /// </summary>
        public object Result { get; set; }
    }

    /// <summary>
    /// Script calls into the page of a browser.
    /// </summary>
    public static class WebBrowserExtensions
    {
        /// <summary>
        /// Calls the script function <paramref name="methodName"/> with the arguments. The stand-in
        /// runs no script, so the answer is always that the script did not run.
        /// </summary>
        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string methodName, params object[] args) =>
            Task.FromResult(new JavascriptResponse { Success = false, Message = $"{methodName} did not run: this browser runs no script." });
    }
}
