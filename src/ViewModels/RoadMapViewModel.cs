using System;
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels
{
    /// <summary>
    /// The home view: the road map page in the embedded browser, which launches the applications
    /// and views through <see cref="HtmlMainViewModel"/>. It raises <see cref="Initialized"/> once
    /// the application has finished its start, so that the page is loaded again with what the start
    /// brought in.
    /// </summary>
    [Export]
    [Export(typeof(ViewModelBase))]
    [ViewMetaData(ViewNames.RoadMapView, "View_RoadMapView_MenuLabel", EnumRelativeMenuPosition.Home, null, null)]
    internal class RoadMapViewModel : DisposableViewModel
    {
        private readonly IApplicationController _applicationController;

        [ImportingConstructor]
        public RoadMapViewModel(HtmlMainViewModel htmlMainViewModel, IApplicationController applicationController)
        {
            HtmlMainViewModel = htmlMainViewModel;
            _applicationController = applicationController;
            _applicationController.ApplicationInitialized += OnApplicationInitialized;
        }

        /// <summary>
        /// Raised when the application has finished its start.
        /// </summary>
        public event EventHandler Initialized;

        public HtmlMainViewModel HtmlMainViewModel { get; }

        /// <summary>
        /// Makes the home view the main window's current view, e.g. when the user clicks into it.
        /// </summary>
        public void BringMeActive()
        {
            _applicationController.ShowView(ViewNames.RoadMapView);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _applicationController.ApplicationInitialized -= OnApplicationInitialized;
            }
        }

        private void OnApplicationInitialized(object sender, EventArgs e)
        {
            Initialized?.Invoke(this, EventArgs.Empty);
        }
    }
}
