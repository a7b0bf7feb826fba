/*
 * Bundles two child view models for an info view: the acquisition info view model obtained from
 * the factory and the instrument control host view model injected through MEF. Both are read-only
 * properties, assigned once in the constructor.
 */
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue;
using BrimerelFisher.Xcalibur.InstrumentControlHost;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels
{
    [Export]
    class InfoViewModel : ViewModelBase
    {
        public AcquisitionInfoViewModel AcqInfoViewModel { get; }
        public IInstrumentControlHost32ViewModel InstControlHost32ViewModel { get; }

        [ImportingConstructor]
        public InfoViewModel(IViewModelFactory viewModelFactory, IInstrumentControlHost32ViewModel instControlHost32ViewModel)
        {
            AcqInfoViewModel = viewModelFactory.GetOrCreateViewModel<AcquisitionInfoViewModel>();
            InstControlHost32ViewModel = instControlHost32ViewModel;
        }
    }
}
