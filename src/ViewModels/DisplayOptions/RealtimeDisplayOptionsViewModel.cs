using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.DisplayOptions
{
    /// <summary>
    /// The display options dialog of the real time display: the plot options and the user-defined
    /// traces. It edits a copy of the settings in use; OK checks the traces, hands the copy to the
    /// display controller, which applies it to the display, and closes.
    /// </summary>
    [Export]
    internal class RealtimeDisplayOptionsViewModel : ViewModelBase, IWindowViewModel
    {
        private readonly IRealtimeDataProvider _realtimeDataProvider;
        private readonly IRealTimeDisplayController _realTimeDisplayController;
        private RealTimeDisplaySettingsModel _settings;
        private string _errorMessage;

        [ImportingConstructor]
        public RealtimeDisplayOptionsViewModel(IRealtimeDataProvider realtimeDataProvider,
            IRealTimeDisplayController realTimeDisplayController,
            UserDefinedTraceViewModel userDefinedTrace)
        {
            _realtimeDataProvider = realtimeDataProvider;
            _realTimeDisplayController = realTimeDisplayController;
            UserDefinedTrace = userDefinedTrace;

            OkCommand = new RelayCommand(OkCommandExecute);
            CancelCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(false)));
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public string Title => "Display Options";

        public bool IsCloseAllowed => true;

        public UserDefinedTraceViewModel UserDefinedTrace { get; }

        /// <summary>
        /// The plot options being edited.
        /// </summary>
        public RealTimePlotOptionsControlModel PlotOptions => _settings?.PlotOptionsData;

        /// <summary>
        /// Why OK did not close the dialog; null while the traces are valid.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Takes a copy of the settings in use and fills the trace editor from it.
        /// </summary>
        public void LoadRealTimeDisplaySettings()
        {
            var settings = _realtimeDataProvider.GetRealtimeDisplaySettings();
            _settings = new RealTimeDisplaySettingsModel
            {
                TraceData = (ChromatogramTraceListControlModel)settings.TraceData.Clone(),
                PlotOptionsData = (RealTimePlotOptionsControlModel)settings.PlotOptionsData.Clone()
            };
            ErrorMessage = null;
            OnPropertyChanged(nameof(PlotOptions));

            UserDefinedTrace.LoadUserDefinedTraceSettings(_settings);
        }

        /// <summary>
        /// A trace in use that fails its check is selected in the editor and the dialog stays open.
        /// </summary>
        private void OkCommandExecute()
        {
            var error = UserDefinedTrace.SaveUserDefinedTraceSettings(_settings);
            if (error != null)
            {
                UserDefinedTrace.SelectUserDefinedTrace(error.Item1);
                ErrorMessage = error.Item2;
                return;
            }

            var displaySettings = _realTimeDisplayController.RealTimeDisplaySettings;
            displaySettings.TraceData = _settings.TraceData;
            displaySettings.PlotOptionsData = _settings.PlotOptionsData;
            _realTimeDisplayController.UpdateRealTimeDisplay();

            CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true));
        }
    }
}
