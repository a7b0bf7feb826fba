// Stand-in for the CefSharp embedded browser (not available here); see README.md. A plain
// stand-in: it keeps what is registered with it, the address it is told to load and the scripts
// it is asked to run, and renders nothing.
using System;
using System.Collections.Generic;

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
}
