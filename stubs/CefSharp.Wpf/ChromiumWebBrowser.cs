// Stand-in for the CefSharp WPF browser control (not available here); see README.md. A plain
// stand-in: a WPF control that keeps the address it is told to load, the objects registered for
// script and the scripts it is asked to run, and renders nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    /// <summary>
    /// The embedded browser control placed in XAML.
    /// </summary>
    public class ChromiumWebBrowser : ContentControl, IDisposable
    {
        /// <summary>
        /// The address of the page; setting it (e.g. by binding) loads the page.
        /// </summary>
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register(nameof(Address), typeof(string), typeof(ChromiumWebBrowser));

        private readonly List<string> _executedScripts = new List<string>();

        /// <summary>
        /// The address of the page shown.
        /// </summary>
        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        /// <summary>
        /// The browser's settings; set before the first page loads.
        /// </summary>
        public BrowserSettings BrowserSettings { get; set; } = new BrowserSettings();

        /// <summary>
        /// The objects the page's script can call.
        /// </summary>
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        /// <summary>
        /// The scripts run in the page, in order.
        /// </summary>
        public ReadOnlyCollection<string> ExecutedScripts => _executedScripts.AsReadOnly();

        /// <summary>
        /// How often the page was reloaded.
        /// </summary>
        public int ReloadCount { get; private set; }

        /// <summary>
        /// True once the developer tools were asked for.
        /// </summary>
        public bool IsDevToolsShown { get; private set; }

        /// <summary>
        /// True once the browser was disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Loads the page at <paramref name="url"/>.
        /// </summary>
        public void Load(string url) => Address = url;

        /// <summary>
        /// Reloads the current page.
        /// </summary>
        public void Reload() => ReloadCount++;

        /// <summary>
        /// Opens the developer tools.
        /// </summary>
        public void ShowDevTools() => IsDevToolsShown = true;

        /// <summary>
        /// Runs <paramref name="script"/> in the page; the stand-in records it.
        /// </summary>
        public Task ExecuteScriptAsync(string script)
        {
            _executedScripts.Add(script);
            return Task.FromResult(0);
        }

        /// <inheritdoc />
        public void Dispose() => IsDisposed = true;
    }
}
