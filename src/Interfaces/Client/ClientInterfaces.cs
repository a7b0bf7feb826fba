/*
 * Declares client-side controllers for the acquisition queue, the queue model updater, the
 * real-time display and the run status. The real-time display contract pairs get-only commands
 * with set-only toolbar and menu items: the owner hands the command items in, and the controller
 * exposes changes through events such as LockRealTimeDisplayStateChanged and ZoomActionOccurred.
 * The queue and run status lists are ObservableBindingList instances of RunSequenceItemsViewModel
 * and RunStatusItem.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.SequenceData.Events;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.RunStatus;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces.Client
{
    /// <summary>
    /// Controls the acquisition queue.
    /// </summary>
    internal interface IAcquisitionQueueController
    {
        ObservableBindingList<RunSequenceItemsViewModel> RunSequenceList { get; }

        void SetAcqQueueNodeName(string name);

        /// <summary>
        /// Asynchronous; awaiting the returned Task is the only way to observe its completion and
        /// any exception.
        /// </summary>
        Task DeleteSamplesOrSequences();

        string ValidatePriorityAcceptable();
    }

    /// <summary>
    /// Updates the acquisition queue model.
    /// </summary>
    internal interface IAcquisitionQueueModelUpdater
    {
        void Initialize();

        void UpdateSequenceData(Guid sequenceId, Guid sampleId);

        bool UpdateSequenceList(string instrumentName, SequenceListChangedEventArgs args);

        /// <summary>
        /// The AcquisitionQueueModel is supplied through a method rather than a constructor
        /// argument or a readable property.
        /// </summary>
        void SetAcquisitionQueueModel(AcquisitionQueueModel model);
    }

    /// <summary>
    /// Controls the real time display.
    /// </summary>
    internal interface IRealTimeDisplayController
    {
        event EventHandler<EventArgs> SampleCompleted;

        event EventHandler<RunStateModelInfo> Acquiring;

        event EventHandler<ToolBarTriStateCommandItem> LockRealTimeDisplayStateChanged;

        event EventHandler<ZoomActionData> ZoomActionOccurred;

        event EventHandler<RealTimeDisplaySettingsModel> RealTimeDisplaySettingsChanged;

        event EventHandler<int> ShowScanOccurred;

        event EventHandler<bool> ShowSpectrumOccurred;

        ICommand NormalizeYCommand { get; }

        ICommand ResetXCommand { get; }

        ICommand ShowNextScanCommand { get; }

        ICommand ShowPreviousScanCommand { get; }

        ICommand ToggleLockRtdCommand { get; }

        ICommand MenuLockRealtimeCommand { get; }

        ICommand ZoomInXCommand { get; }

        ICommand ZoomInYCommand { get; }

        ICommand ZoomOutXCommand { get; }

        ICommand ZoomOutYCommand { get; }

        /// <summary>
        /// These four item properties are set-only, so the controller receives the toolbar and menu
        /// items, but the interface offers no way to read them back.
        /// </summary>
        ToolBarTriStateCommandItem ToolBarLockedRealtimeCommandItem { set; }

        ToolBarToggleCommandItem ToolBarShowSpectrumTraceCommandItem { set; }

        MenuCommandItem MenuShowSpectrumTraceCommandItem { set; }

        MenuCommandItem MenuLockedRealtimeCommandItem { set; }

        bool IsRealTimeDisplayLocked { get; }

        void StartAutoDisplay();

        void StopAutoDisplay();

        /// <summary>
        /// The acquisition state uses a get and set method pair, while the lock state is a get-only
        /// property.
        /// </summary>
        bool IsInAcquisitionState();

        void SetIsInAcquisitionState(bool isInAcquisition);

        RealTimeDisplaySettingsModel RealTimeDisplaySettings { get; }

        ICommand ToggleShowSpectrumCommand { get; }

        ICommand MenuShowSpectrumCommand { get; }

        void UpdateRealTimeDisplay();
    }

    /// <summary>
    /// Controls the run status.
    /// </summary>
    internal interface IRunStatusController
    {
        void Initialization(string sequenceLabel, bool showSequenceFullPath, bool showSampleName);

        ObservableBindingList<RunStatusItem> RunningStatus { get; }

        bool UpdateRunStateChanged(object sender, IErrors errors);

        event EventHandler<DeviceMessage> DisplayMessageSendFromInstrumentHandler;

        /// <summary>
        /// Get-and-set Action, so the owner can assign or replace the callback invoked to unload
        /// the device status controls.
        /// </summary>
        Action UnloadAllDeviceStatusControls { get; set; }

        /// <summary>
        /// Same shape as IInstrumentControlHostController.LoadInstrumentControl: it takes a device
        /// name and returns a string.
        /// </summary>
        string LoadDeviceStatusControl(string deviceName);
    }
}
