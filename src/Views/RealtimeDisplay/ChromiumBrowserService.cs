using System;
using System.Linq;
using System.Threading.Tasks;
using BrimerelFisher.Xcalibur.BrowserSupport;
using CefSharp.Wpf;
using Newtonsoft.Json;

namespace BrimerelFisher.Xcalibur.HomePage.Views.RealtimeDisplay
{
    /// <summary>
    /// The browser service of a view that shows a page in its <see cref="ChromiumWebBrowser"/>:
    /// objects registered for the page's script, calls into the page and navigation.
    /// </summary>
    internal class ChromiumBrowserService : IBrowserService
    {
        private readonly ChromiumWebBrowser _browser;
        private Action _loadedAction;

        public ChromiumBrowserService(ChromiumWebBrowser browser)
        {
            _browser = browser;
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            _browser.JavascriptObjectRepository.Register(name, objectToBind, false);
        }

        public void RegisterAsyncJsObject(string name, object objectToBind)
        {
            _browser.JavascriptObjectRepository.Register(name, objectToBind, true);
        }

        /// <summary>
        /// Calls the function with its arguments as JSON values.
        /// </summary>
        public async Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args)
        {
            await _browser.ExecuteScriptAsync(methodName + "(" + string.Join(",", args.Select(JsonConvert.SerializeObject)) + ")");
            return new JavascriptResponse { Success = true };
        }

        public void Navigate(string address)
        {
            _browser.Load(address);
            _loadedAction?.Invoke();
        }

        public void Reload()
        {
            _browser.Reload();
            _loadedAction?.Invoke();
        }

        public void SetLoadedActions(Action loadedAction)
        {
            _loadedAction = loadedAction;
        }
    }
}
