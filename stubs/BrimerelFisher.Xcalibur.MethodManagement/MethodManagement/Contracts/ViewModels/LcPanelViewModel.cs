// Stand-in for the LC panel of the method management (not available here); see README.md.
using System;
using System.ComponentModel.Composition;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;

namespace BrimerelFisher.Xcalibur.MethodManagement.Contracts.ViewModels
{
    /// <summary>
    /// The LC panel of the sequence view: the run mode, fail-over and the method of the tandem
    /// mode of a Gateshead sequence. Changes the user makes through the properties raise the
    /// change events; <see cref="Initialize"/> and <see cref="SetLcPanelOptions"/> set the panel
    /// from the sequence without raising them.
    /// </summary>
    [Export]
    public class LcPanelViewModel : ViewModelBase
    {
        private bool _canLcSupportTandemMode;
        private bool _isVisible;
        private GhRunMode _runMode;
        private bool _isFailOverEnabled;
        private string _selectedInstrumentMethodFile = string.Empty;

        /// <summary>
        /// The user chose another run mode.
        /// </summary>
        public event EventHandler<LcModeChangedEventArgs> LcModeSelectionChanged;

        /// <summary>
        /// The user chose another method for the tandem mode; the argument is the method file.
        /// </summary>
        public event EventHandler<string> SelectedMethodChanged;

        /// <summary>
        /// The user turned fail-over on or off.
        /// </summary>
        public event EventHandler<bool> FailOverChanged;

        /// <summary>
        /// True when the tandem mode can be chosen.
        /// </summary>
        public bool CanLcSupportTandemMode
        {
            get => _canLcSupportTandemMode;
            private set => SetProperty(ref _canLcSupportTandemMode, value);
        }

        /// <summary>
        /// True when the panel is shown.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }

        public GhRunMode RunMode
        {
            get => _runMode;
            set
            {
                if (SetProperty(ref _runMode, value))
                {
                    LcModeSelectionChanged?.Invoke(this, new LcModeChangedEventArgs(value));
                }
            }
        }

        public bool IsFailOverEnabled
        {
            get => _isFailOverEnabled;
            set
            {
                if (SetProperty(ref _isFailOverEnabled, value))
                {
                    FailOverChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// The method file chosen for the tandem mode.
        /// </summary>
        public string SelectedInstrumentMethodFile
        {
            get => _selectedInstrumentMethodFile;
            set
            {
                if (SetProperty(ref _selectedInstrumentMethodFile, value))
                {
                    SelectedMethodChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// Sets up the panel for the instrument: which modes can be chosen and whether it is shown.
        /// </summary>
        public void Initialize(bool canLcSupportTandemMode, bool showLcPanel)
        {
            CanLcSupportTandemMode = canLcSupportTandemMode;
            IsVisible = showLcPanel;
        }

        /// <summary>
        /// Shows the options of the sequence.
        /// </summary>
        public void SetLcPanelOptions(GhRunMode runMode, bool failOverEnabled, string selectedMethod)
        {
            _runMode = runMode;
            _isFailOverEnabled = failOverEnabled;
            _selectedInstrumentMethodFile = selectedMethod ?? string.Empty;
            OnPropertyChanged(nameof(RunMode));
            OnPropertyChanged(nameof(IsFailOverEnabled));
            OnPropertyChanged(nameof(SelectedInstrumentMethodFile));
        }
    }
}
