// Stand-in for the CefSharp WPF browser control (not available here); see README.md. A plain
// stand-in: a WPF control over a BrowserCore, which keeps the objects registered for script and
// reports each page as loaded once the control has shown its address; it renders nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CefSharp.Wpf
{
    /// <summary>
    /// The embedded browser control placed in XAML.
    /// </summary>
    public class ChromiumWebBrowser : ContentControl, IWebBrowser, IDisposable
    {
        /// <summary>
        /// The address of the page; setting it (e.g. by binding) loads the page.
        /// </summary>
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register(nameof(Address), typeof(string), typeof(ChromiumWebBrowser),
                new PropertyMetadata((browser, e) => ((ChromiumWebBrowser)browser).LoadAddress()));

        private readonly BrowserCore _core = new BrowserCore();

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

        /// <inheritdoc />
        public IJavascriptObjectRepository JavascriptObjectRepository => _core.JavascriptObjectRepository;

        /// <inheritdoc />
        public event EventHandler FrameLoadEnd
        {
            add => _core.FrameLoadEnd += value;
            remove => _core.FrameLoadEnd -= value;
        }

        /// <summary>
        /// True once the developer tools were asked for.
        /// </summary>
        public bool IsDevToolsShown { get; private set; }

        /// <summary>
        /// True once the browser was disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Loads the page at <paramref name="url"/>, from any thread; the page shown is loaded again.
        /// </summary>
        public void Load(string url) => Dispatcher.BeginInvoke(new Action(() =>
        {
            if (Address == url)
            {
                LoadAddress();
            }
            else
            {
                Address = url;
            }
        }));

        /// <summary>
        /// Reloads the current page, from any thread.
        /// </summary>
        public void Reload() => Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(_core.Reload));

        /// <summary>
        /// Opens the developer tools.
        /// </summary>
        public void ShowDevTools() => IsDevToolsShown = true;

        /// <inheritdoc />
        public void Dispose() => IsDisposed = true;

        /// <summary>
        /// The page finishes loading once the view is laid out and loaded, as a browser's page
        /// comes after its view.
        /// </summary>
        private void LoadAddress() =>
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => _core.Load(Address)));
    }
}
