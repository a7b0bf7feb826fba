// Stand-in for the about box presenter of the UX library (not available here); see README.md.
// WPF-bound: its constructor takes a function returning a WPF image source.
using System;
using System.ComponentModel.Composition;
using System.Windows.Media;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.UXLibrary.Controls.Branding
{
    /// <summary>
    /// Shows the about box (an <see cref="AboutBoxViewModel"/>) through the modal dialog service.
    /// </summary>
    [PartNotDiscoverable]
    public class AboutBoxPresenter : IAboutBoxPresenter
    {
        private readonly IModalDialogService _dialogService;
        private readonly Func<object> _headerImage;
        private readonly IProductInformation _product;
        private readonly IVersionInformationPresenter _versions;
        private readonly IEulaPresenter _eula;

        /// <summary>
        /// Creates the presenter; <paramref name="headerImage"/> is called when the box is shown.
        /// </summary>
        public AboutBoxPresenter(IModalDialogService dialogService, Func<ImageSource> headerImage, IProductInformation product,
            IVersionInformationPresenter versions, IEulaPresenter eula)
        {
            _dialogService = dialogService;
            _headerImage = headerImage;
            _product = product;
            _versions = versions;
            _eula = eula;
        }

        /// <summary>
        /// The view model of the box shown last.
        /// </summary>
        public AboutBoxViewModel LastShown { get; private set; }

        /// <inheritdoc />
        public void PresentAboutBox()
        {
            LastShown = new AboutBoxViewModel(_product, _versions, _eula, _headerImage?.Invoke());
            _dialogService.ShowModalDialog(LastShown, new WindowOptions { IsUserClosable = true });
        }
    }
}
