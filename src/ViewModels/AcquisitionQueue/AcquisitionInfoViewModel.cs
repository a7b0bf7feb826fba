/*
 * Groups the run status tab and the acquisition queue tab, both taken from the view model factory,
 * and tracks which tab is selected. Disposing this object disposes both tab view models.
 */
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.RunStatus;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue
{
    /// <summary>
    /// Class to hold AcquisitionQueueViewModel and RunStatusViewModel
    /// </summary>
    [Export]
    class AcquisitionInfoViewModel : DisposableViewModel
    {
        #region Constructor
        [ImportingConstructor]
        public AcquisitionInfoViewModel(IViewModelFactory viewModelFactory)
        {
            _selectedTabIndex = 0;
            // Array order fixes the tab indexes: 0 is RunStatusViewModel and 1 is
            // AcquisitionQueueViewModel, so the initial SelectedIndex of 0 shows run status.
            TabViewModels = new DisposableViewModel[]
            {viewModelFactory.GetOrCreateViewModel<RunStatusViewModel>(), viewModelFactory.GetOrCreateViewModel<AcquisitionQueueViewModel>()};
        }
        #endregion

        #region Fields
        private int _selectedTabIndex;
        #endregion

        #region Properties
        public DisposableViewModel[] TabViewModels { get; }
        public int SelectedIndex
        {
            get => _selectedTabIndex;
            set => SetProperty(ref _selectedTabIndex, value);
        }
        #endregion

        #region Method Overrides
        protected override void Dispose(bool disposing)
        {
            // Tab view models are disposed only on the disposing path, so a call with false leaves
            // them untouched.
            if (disposing)
            {
                foreach (var viewmodel in TabViewModels)
                {
                    viewmodel.Dispose();
                }
            }
        }
        #endregion
    }
}
