/*
 * Backs the acquisition queue tab: it exposes the controller's tree of sequence and sample nodes
 * and the commands that act on it. SelectedItemChangedCommand records the selected sample node.
 * LaunchSamplePropertiesCommand opens or brings forward the sample information dialog for that
 * node, and later selections refresh the dialog while it is open. Deleting is passed entirely to
 * the controller. The controller is disposed together with this view model.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Dialog;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue
{
    [Export]
    class AcquisitionQueueViewModel : DisposableViewModel
    {
        private readonly IAcquisitionQueueController _controller;
        private readonly IModelessDialogService _modelessDialogService;
        private readonly IViewModelFactory _viewModelFactory;

        private ObservableBindingList<RunSequenceItemsViewModel> _runSamplesStatus;
        private RunSequenceItemsViewModel _selectedSampleNode;
        
        [ImportingConstructor]
        public AcquisitionQueueViewModel(IAcquisitionQueueController controller, IViewDefaultServices viewServices)
        {
            _controller = controller;
            _modelessDialogService = viewServices.ModelessDialogService;
            _viewModelFactory = viewServices.ViewModelFactory;

            Name = AppStrings.AcquisitionQueueTabLabel;
            // The root node's name is given to the controller before its list is read on the next
            // line.
            _controller.SetAcqQueueNodeName(AppStrings.AcquisitionQueueRootNodeName);
            // Takes the controller's collection object itself, not a copy, so changes the
            // controller makes to it appear in the tree.
            RunSamplesStatus = _controller.RunSequenceList;

            DeleteKeyPressCommand = new AsyncCommand(DeleteCommandExecute);
            LaunchSamplePropertiesCommand = new RelayCommand(LaunchSamplePropertiesCommandExecute);
            SelectedItemChangedCommand = new RelayCommand<object>(SelectedItemChangedCommandExecute);
        }

        public ICommand LaunchSamplePropertiesCommand { get; }
        public ICommand SelectedItemChangedCommand { get; set; }
        public ICommand DeleteKeyPressCommand { get; }

        public string Name { get;  }

        public ObservableBindingList<RunSequenceItemsViewModel> RunSamplesStatus
        {
            get => _runSamplesStatus;
            private set => SetProperty(ref _runSamplesStatus, value);
        }

        private void LaunchSamplePropertiesCommandExecute()
        {
            if (_selectedSampleNode != null)
            {
                // An existing dialog is found by its localized title. At most one sample
                // information window is therefore managed at a time.
                var sampleInfoDialog = _modelessDialogService.GetWindowByTitle(DialogStrings.SampleInfoDialogTitle);

                // The view model is loaded before the open-or-activate decision, so an already
                // open dialog also shows the newly selected sample.
                var sampleInfoViewModel = RefreshSampleInformation(_selectedSampleNode);
                if (sampleInfoDialog == null)
                {
                    _modelessDialogService.ShowModelessDialog(sampleInfoViewModel);
                    // Starting unpinned means SampleInfoViewModel.HandleWindowDeactivated closes
                    // the dialog once it loses focus, unless the user pins it.
                    sampleInfoViewModel.IsPinDown = false;
                }
                else
                {
                    sampleInfoDialog.Activate();
                }
            }
        }

        private void SelectedItemChangedCommandExecute(object selectedItem)
        {
            // Sequence nodes and unrelated objects clear the selection. This stops the properties
            // command from acting on anything but a sample.
            _selectedSampleNode = selectedItem is RunSequenceItemsViewModel item && item.IsThisSampleNode ? item : null;

            var sampleInfoDialog = _modelessDialogService.GetWindowByTitle(DialogStrings.SampleInfoDialogTitle);
            // The dialog is refreshed only while it is open. Selecting a node never opens the
            // dialog.
            if ((_selectedSampleNode != null) && (sampleInfoDialog != null))
            {
                RefreshSampleInformation(_selectedSampleNode);
            }
        }

        private SampleInfoViewModel RefreshSampleInformation(RunSequenceItemsViewModel sample)
        {
            var sampleInfoViewModel = _viewModelFactory.GetOrCreateViewModel<SampleInfoViewModel>();

            sampleInfoViewModel.LoadSampleInformation(sample);

            return sampleInfoViewModel;
        }

        private async Task DeleteCommandExecute()
        {
            await _controller.DeleteSamplesOrSequences().ConfigureAwait(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            (_controller as System.IDisposable)?.Dispose();
        }
    }
}
