using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Gateshead.Contracts.InvokeSpecification;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.GhCard
{
    /// <summary>
    /// The card dialog: the user names the card's method, the samples and replicates, and chooses
    /// to set up an acquisition or to open the instrument setup. Shared, so a repeated request
    /// reaches the dialog that is open.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class GhCardViewModel : ViewModelBase, IWindowViewModel
    {
        private string _cardId;
        private string _methodFile;
        private int _numberOfSamples = 1;
        private int _numberOfReplicates = 1;
        private InvokeSpecification.InvokeTarget? _target;

        public GhCardViewModel()
        {
            SetupAcquisitionCommand = new RelayCommand(() => Close(InvokeSpecification.InvokeTarget.SetupAcquisition),
                () => !string.IsNullOrWhiteSpace(MethodFile));
            AdvancedSetupCommand = new RelayCommand(() => Close(InvokeSpecification.InvokeTarget.AdvancedSetup));
            CancelCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(false)));
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public string Title => DialogStrings.GhCardDisplayName;

        public bool IsCloseAllowed => true;

        /// <summary>
        /// The slot of the card, "1" or "2"; the method configuration starts at that position.
        /// </summary>
        public string CardId
        {
            get => _cardId;
            set => SetProperty(ref _cardId, value);
        }

        /// <summary>
        /// True when the dialog was opened to set up an acquisition; that choice is then the default.
        /// </summary>
        public bool IsSequenceSetupLaunch { get; set; }

        /// <summary>
        /// True when the dialog was opened for the instrument setup.
        /// </summary>
        public bool IsInstrumentSetupLaunch { get; set; }

        /// <summary>
        /// The instrument method of the card; needed to set up an acquisition.
        /// </summary>
        public string MethodFile
        {
            get => _methodFile;
            set => SetProperty(ref _methodFile, value);
        }

        public int NumberOfSamples
        {
            get => _numberOfSamples;
            set => SetProperty(ref _numberOfSamples, value);
        }

        public int NumberOfReplicates
        {
            get => _numberOfReplicates;
            set => SetProperty(ref _numberOfReplicates, value);
        }

        public ICommand SetupAcquisitionCommand { get; }

        public ICommand AdvancedSetupCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// The user's choice, or null when none was made. The card's method is given for the card's
        /// position when it is named.
        /// </summary>
        public InvokeSpecification GetInvokeSpecification()
        {
            if (_target == null)
            {
                return null;
            }

            var position = int.TryParse(CardId, out var cardPosition) ? cardPosition : 1;
            var selections = new MethodConfigSelections
            {
                StartingCardPosition = position,
                NumberOfSamples = NumberOfSamples,
                NumberOfReplicates = NumberOfReplicates
            };
            if (!string.IsNullOrWhiteSpace(MethodFile))
            {
                selections.CardMethodInfo[position] = MethodFile;
            }

            return new InvokeSpecification { Target = _target.Value, Selections = selections };
        }

        private void Close(InvokeSpecification.InvokeTarget target)
        {
            _target = target;
            CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true));
        }
    }
}
