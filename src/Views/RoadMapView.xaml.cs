/*
 * Hosts an embedded Chromium browser for the road map view model. The constructor disables the
 * browser's application cache, exposes a service object to page script as "services", and watches
 * mouse-down across the application. Once the data context is the view model, its HTML view model
 * feeds browser and service, its Initialized event reloads the page, and its Disposed event
 * disposes both.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using BrimerelFisher.Xcalibur.HomePage.ViewModels;
using BrimerelFisher.UXLibrary.Common;

namespace BrimerelFisher.Xcalibur.HomePage.Views
{
    [ExcludeFromCodeCoverage]
    public partial class RoadMapView
    {
        /// <summary>
        /// Holds the most recently constructed view, the only instance the static mouse handler can
        /// reach.
        /// </summary>
        private static RoadMapView _self;
        private readonly BrowserServices _browserService;

        public RoadMapView()
        {            
            InitializeComponent();
            _self = this;

            Browser.BrowserSettings = new BrowserSettings
            {
                ApplicationCache = CefState.Disabled
            };

            _browserService = new BrowserServices(Browser, false);
            
            // This class handler runs for mouse-down on any UIElement in the application, not only
            // this view.
            EventManager.RegisterClassHandler(typeof(UIElement), UIElement.MouseDownEvent, new RoutedEventHandler(MouseDownHandler));

            Browser.JavascriptObjectRepository.Register("services", _browserService, true);  

        }

        private static void MouseDownHandler(object sender, RoutedEventArgs e)
        {
            // Only when the pointer is over this view is the view model asked to become active.
            if (_self.IsMouseOver)
                (_self.DataContext as RoadMapViewModel)?.BringMeActive();
        }

        private void RoadMapViewOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is RoadMapViewModel viewModel)
            {
                Browser.DataContext = viewModel.HtmlMainViewModel;
                _browserService.HtmlMainViewModel = viewModel.HtmlMainViewModel;
                viewModel.Initialized += OnInitialized;
            }

            if (DataContext is DisposableViewModel disposableViewModel)
            {
                disposableViewModel.Disposed += OnViewModelDisposed;
            }
        }

        private void OnViewModelDisposed(object sender, EventArgs e)
        {
            Browser.Dispose();
            _browserService.Dispose();

            if (sender is DisposableViewModel disposableViewModel)
            {
                // Detaching removes the view model's reference to this view.
                disposableViewModel.Disposed -= OnViewModelDisposed;
            }
        }

        private void OnInitialized(object sender, EventArgs e)
        {
            _browserService.Reload();
        }

    }
}
