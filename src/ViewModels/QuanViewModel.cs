using System;
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.BrowserSupport;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels
{
    [Export]
    [Export(typeof(ViewModelBase))]
    public class QuanViewModel : ViewModelBase, ISupportBrowserService
    {
        /// <summary>
        /// The page address is fixed in the constructor and never changes, so the view binds once.
        /// </summary>
        public string Source { get; }

        public QuanViewModel()
        {
            Source = "http://localhost:8099";
        }

        /// <summary>
        /// The browser service argument is not kept; only the event is raised.
        /// </summary>
        public void SetBrowserService(IBrowserService browserService)
        {
            BrowserServiceSet?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> BrowserServiceSet;
    }
}
