// Stand-in for the browser-support contracts and the framework's browser host (not available
// here); see README.md. The host is a plain stand-in: it keeps the objects registered for the
// page, the scripts it is asked to run, the address it is told to load and its reloads, and
// renders nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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

    /// <summary>
    /// The browser host that a view hands to its <see cref="ISupportBrowserService"/> view model
    /// once it is loaded.
    /// </summary>
    public class BrowserHost : IBrowserService
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();
        private readonly HashSet<string> _asyncNames = new HashSet<string>();
        private readonly List<string> _executedScripts = new List<string>();
        private Action _loadedAction;

        /// <summary>
        /// Creates the host showing the page at <paramref name="address"/>.
        /// </summary>
        public BrowserHost(string address = null)
        {
            Address = address;
        }

        /// <summary>
        /// The address of the page shown.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// How often the page was reloaded.
        /// </summary>
        public int ReloadCount { get; private set; }

        /// <summary>
        /// The scripts run in the page, in order, e.g. <c>window.save("a")</c>.
        /// </summary>
        public IReadOnlyList<string> ExecutedScripts => _executedScripts.AsReadOnly();

        /// <summary>
        /// The object registered for the page as <paramref name="name"/>, or null.
        /// </summary>
        public object GetObject(string name) => _objects.TryGetValue(name, out var value) ? value : null;

        /// <summary>
        /// True when <paramref name="name"/> was registered for asynchronous calls.
        /// </summary>
        public bool IsAsync(string name) => _asyncNames.Contains(name);

        /// <inheritdoc />
        public void RegisterJsObject(string name, object objectToBind) => Register(name, objectToBind, false);

        /// <inheritdoc />
        public void RegisterAsyncJsObject(string name, object objectToBind) => Register(name, objectToBind, true);

        /// <inheritdoc />
        public Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args)
        {
            var arguments = (args ?? new object[0]).Select(arg => arg is string text
                ? "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""
                : Convert.ToString(arg, CultureInfo.InvariantCulture));
            _executedScripts.Add(methodName + "(" + string.Join(", ", arguments) + ")");
            return Task.FromResult(new JavascriptResponse { Success = true });
        }

        /// <inheritdoc />
        public void Navigate(string address) => Address = address;

        /// <inheritdoc />
        public void Reload() => ReloadCount++;

        /// <inheritdoc />
        public void SetLoadedActions(Action loadedAction) => _loadedAction = loadedAction;

        /// <summary>
        /// Runs the loaded action, as the browser does when the page has finished loading.
        /// </summary>
        public void RaisePageLoaded() => _loadedAction?.Invoke();

        private void Register(string name, object objectToBind, bool isAsync)
        {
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
    }
}
