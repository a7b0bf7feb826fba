using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.RunStatus
{
    /// <summary>
    /// The view model responsible for handling all of the model interactions with the
    /// <see cref="RunStatusView"/> class.
    /// </summary>
    [Export]
    class RunStatusViewModel : DisposableViewModel
    {
        #region Fields

        /// <summary>
        /// Permission ids passed to the access check for visibility, enablement and authorisation
        /// of each mode change; each command uses its own id.
        /// </summary>
        private const uint ProcessTurnOnDevicePermission = 32894u;
        private const uint ProcessSetDeviceIntoStandbyPermission = 32895u;
        private const uint ProcessTurnOffDevicePermission = 32896u;

        private readonly IAcquisitionManager _acquisitionManager;
        private readonly IInstrumentControlHostController _instCntlHostController;
        private readonly IAccessPermissionCheck _accessPermissionCheck;
        private readonly IAuditTrailManager _auditTrailManager;
        private readonly IRunStatusController _controller;
        private readonly IMessageBoxService _messageBoxService;

        private bool _showTurnDeviceOn;
        private bool _showTurnDeviceOff;
        private bool _showTurnDeviceStandby;

        #endregion

        #region Constructor

        [ImportingConstructor]
        public RunStatusViewModel(IRunStatusController controller, IAccessPermissionCheck accessPermissionCheck,
                                  IAcquisitionManager acquisitionManager,
                                  IInstrumentControlHostController instCntlHostController,
                                  IAuditTrailManager auditTrailManager, IViewDefaultServices viewServices)
        {
            // Set view name to be used as the tab header
            Name = AppStrings.StatusViewCaption;

            _controller = controller;
            _acquisitionManager = acquisitionManager;
            _accessPermissionCheck = accessPermissionCheck;
            _instCntlHostController = instCntlHostController;
            _auditTrailManager = auditTrailManager;
            _messageBoxService = viewServices.MessageBoxService;

            // Runs before the handler is attached, so any instrument message raised during
            // initialisation is not shown by this view model.
            _controller.Initialization(AcquisitionConstants.SequenceLabel,true,true);
            // The subscription is never removed in the shown code, so the controller keeps this
            // instance reachable while it lives.
            _controller.DisplayMessageSendFromInstrumentHandler += DisplayMessageSendFromInstrument;
            // Set up commands

            SelectedItemChangedCommand = new RelayCommand<object>(SelectedItemChangedCommandExecute);
            // CanExecute ignores the device name and depends only on the permission, so a button
            // is enabled or disabled the same way for every device.
            TurnDeviceOnCommand = new RelayCommand<string>(TurnDeviceOnCommandExecute, TurnDeviceOnCommandCanExecute);
            TurnDeviceOffCommand = new RelayCommand<string>(TurnDeviceOffCommandExecute, TurnDeviceOffCommandCanExecute);
            TurnDeviceStandbyCommand = new RelayCommand<string>(TurnDeviceStandbyCommandExecute, TurnDeviceStandbyCommandCanExecute);

            // Visibility is read once here; a permission change afterwards is not reflected until
            // a new instance is created.
            ShowTurnDeviceOn = _accessPermissionCheck.IsControlVisible(ProcessTurnOnDevicePermission);
            ShowTurnDeviceOff = _accessPermissionCheck.IsControlVisible(ProcessTurnOffDevicePermission);
            ShowTurnDeviceStandby = _accessPermissionCheck.IsControlVisible(ProcessSetDeviceIntoStandbyPermission);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of device status information.
        /// This information is what is used to populate the DeviceStatusView's grid.
        /// </summary>
        public ObservableBindingList<RunStatusItem> StatusInfo => _controller.RunningStatus;

        /// <summary>
        /// Gets the view name. This is what appears in the host tab later.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets SelectionChanged command bound to XamDataGrid.
        /// </summary> 
        public ICommand SelectedItemChangedCommand { get; }
        /// <summary>
        ///  Gets the TurnDeviceOn command on state changed.
        /// </summary>
        public ICommand TurnDeviceOnCommand { get; }
        /// <summary>
        /// Gets the TurnDeviceStandby command on state changed.
        /// </summary>
        public ICommand TurnDeviceStandbyCommand { get; }
        /// <summary>
        /// Gets the TurnDeviceOff command on state changed.
        /// </summary>
        public ICommand TurnDeviceOffCommand { get; }
        /// <summary>
        /// Gets Or Sets a value indicating whether [show turn device on].
        /// </summary>
        /// <value><c>true</c> if [show turn device on]; otherwise, <c>false</c>.</value>
        public bool ShowTurnDeviceOn
        {
            get { return _showTurnDeviceOn; }

            set { SetProperty(ref _showTurnDeviceOn, value); }
        }
        /// <summary>
        /// Gets Or Sets a value indicating whether [show turn device off].
        /// </summary>
        public bool ShowTurnDeviceOff
        {
            get { return _showTurnDeviceOff; }

            set { SetProperty(ref _showTurnDeviceOff, value); }
        }
        /// <summary>
        /// Gets Or Sets a value indicating whether [show turn device standby].
        /// </summary>
        public bool ShowTurnDeviceStandby
        {
            get { return _showTurnDeviceStandby; }

            set { SetProperty(ref _showTurnDeviceStandby, value); }
        }
        #endregion

        #region Event Handlers

        private void DisplayMessageSendFromInstrument(object sender, DeviceMessage displayMessage)
        {
            // Shown off the calling thread so the instrument's event is not blocked while the user
            // reads the pop up.
            Task.Run(() =>
            {
                // Blank messages are dropped; message types other than the four listed are also
                // never shown.
                if (!string.IsNullOrWhiteSpace(displayMessage.Message))
                {
                    switch (displayMessage.MessageType)
                    {
                        case DisplayMessageType.Information:
                            _messageBoxService.Show(displayMessage.Message, displayMessage.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                            break;
                        case DisplayMessageType.Warning:
                            _messageBoxService.Show(displayMessage.Message, displayMessage.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                            break;
                        case DisplayMessageType.Action:
                        // Action and Trigger share the same icon and are not distinguished for the
                        // user.
                        case DisplayMessageType.Trigger:
                            _messageBoxService.Show(displayMessage.Message, displayMessage.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// For Status Log: To show control device UI on the AppLibraryHost.
        /// </summary>
        /// <param name="selectedItem">The selected grid item.</param>
        private void SelectedItemChangedCommandExecute(object selectedItem)
        {
            var selectedDeviceName = String.Empty;
            // Check if Child Node is selected
            var selectedItemNodeModel = selectedItem as RunStatusItem;
            // A child row carries its device in the first node model; a row with a null or empty
            // node array falls through to the parent check below.
            if (selectedItemNodeModel != null && selectedItemNodeModel.IsInstrumentNode && selectedItemNodeModel.RunStatusNodeModel != null && selectedItemNodeModel.RunStatusNodeModel.Length > 0)
            {
                selectedDeviceName = selectedItemNodeModel.RunStatusNodeModel[0].DeviceName;
            }
            else
            {
                // Check if Parent Node is selected
                var selectedRunStatusNodeModel = selectedItem as RunStatusNodeModel;
                // Non-instrument rows leave the name empty, so nothing is loaded and no message is
                // shown.
                if (selectedRunStatusNodeModel != null && selectedRunStatusNodeModel.IsInstrumentNode)
                {
                    selectedDeviceName = selectedRunStatusNodeModel.DeviceName;
                }
            }

            if (!string.IsNullOrWhiteSpace(selectedDeviceName))
            {
                if (_controller != null)
                {
                    // Load the device status control
                    var message =_controller.LoadDeviceStatusControl(selectedDeviceName);
                    // A non-blank return from the controller is a message meant for the user;
                    // blank means the control loaded silently.
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        // Display message from the instrument in a message pop up.
                        _messageBoxService.Show(message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.None);
                    }
                }
            }
        }

        /// <summary>
        /// Turn Off the Device Mode.
        /// </summary>
        /// <param name="deviceName">The device name.</param>
        private void TurnDeviceOffCommandExecute(string deviceName)
        {
            // Acquire current device name from device status controller
            string deviceDisplayName = GetChangeDeviceDisplayName(deviceName);

            // Check that the user is authorized
            if (!_accessPermissionCheck.IdCheckForUser(ProcessTurnOffDevicePermission,
                string.Format(AuthorizationEventStrings.DeviceOff, deviceDisplayName), string.Empty))
            {
                // A refused or cancelled check leaves the device mode unchanged and writes nothing
                // to the audit trail.
                return;
            }

            // The raw device name goes to the acquisition manager; only the display name is used
            // in the authorisation and audit texts.
            _acquisitionManager.SetDeviceOperatingMode(deviceName, DeviceOperatingModeEnum.Off);

            // The record is logged only after the mode change call returns, so an exception there
            // leaves no audit entry.
            _auditTrailManager.LogEventRecord(string.Format(AuditTrailStrings.ChangeDeviceMode, deviceDisplayName,
                                AuditTrailStrings.DeviceModeOff), string.Empty, string.Empty);

            // The event is only written once committed; the logged record alone is not kept.
            _auditTrailManager.CommitEvent();
        }

        /// <summary>
        /// Turn Standby the Device Mode.
        /// </summary>
        /// <param name="deviceName">The device name.</param>
        private void TurnDeviceStandbyCommandExecute(string deviceName)
        {
            // Acquire current device name from device status controller
            string deviceDisplayName = GetChangeDeviceDisplayName(deviceName);

            // Check that the user is authorized
            if (!_accessPermissionCheck.IdCheckForUser(ProcessSetDeviceIntoStandbyPermission,
                string.Format(AuthorizationEventStrings.DeviceStandby, deviceDisplayName), string.Empty))
            {
                // A refused or cancelled check leaves the device mode unchanged and writes nothing
                // to the audit trail.
                return;
            }

            // Standby uses the same flow as on and off: authorise, change the mode, then log and
            // commit the audit event.
            _acquisitionManager.SetDeviceOperatingMode(deviceName, DeviceOperatingModeEnum.StandBy);

            _auditTrailManager.LogEventRecord(string.Format(AuditTrailStrings.ChangeDeviceMode, deviceDisplayName,
                                AuditTrailStrings.DeviceModeStandby), string.Empty, string.Empty);

            _auditTrailManager.CommitEvent();
        }

        /// <summary>
        /// Turn On the Device Mode.
        /// </summary>
        /// <param name="deviceName">The device name.</param>
        private void TurnDeviceOnCommandExecute(string deviceName)
        {
            // Acquire current device name from device status controller
            string deviceDisplayName = GetChangeDeviceDisplayName(deviceName);

            // Check that the user is authorized
            if (!_accessPermissionCheck.IdCheckForUser(ProcessTurnOnDevicePermission,
                string.Format(AuthorizationEventStrings.DeviceOn, deviceDisplayName), string.Empty))
            {
                // A refused or cancelled check leaves the device mode unchanged and writes nothing
                // to the audit trail.
                return;
            }

            // Only runs after the user passed the identity check for the turn-on permission.
            _acquisitionManager.SetDeviceOperatingMode(deviceName, DeviceOperatingModeEnum.On);

            _auditTrailManager.LogEventRecord(string.Format(AuditTrailStrings.ChangeDeviceMode, deviceDisplayName,
                                AuditTrailStrings.DeviceModeOn), string.Empty, string.Empty);

            _auditTrailManager.CommitEvent();
        }

        /// <summary>
        /// To Check Whether DeviceMode can be able to Execute or Not.
        /// </summary>
        bool TurnDeviceOnCommandCanExecute(string deviceName = null)
        {
            // Uses the forbidden check, not the visibility check, so a visible button can still be
            // disabled.
            return !_accessPermissionCheck.IsControlForbidden(ProcessTurnOnDevicePermission);
        }

        /// <summary>
        /// To Check DeviceMode can be able to Execute or Not.
        /// </summary>
        bool TurnDeviceOffCommandCanExecute(string deviceName = null)
        {
            return !_accessPermissionCheck.IsControlForbidden(ProcessTurnOffDevicePermission);
        }

        /// <summary>
        /// To Check DeviceMode can be able to Execute or Not.
        /// </summary>
        bool TurnDeviceStandbyCommandCanExecute(string deviceName = null)
        {
            return !_accessPermissionCheck.IsControlForbidden(ProcessSetDeviceIntoStandbyPermission);
        }

        private string GetChangeDeviceDisplayName(string deviceName)
        {
            // With no status list the display name is empty, so the authorisation and audit texts
            // are formatted with an empty device name.
            if (_controller.RunningStatus == null)
            {
                return string.Empty;
            }

            foreach (var device in _controller.RunningStatus)
            {
                var currentDeviceName = device.DeviceName;
                // Only instrument rows match, and the name comparison is exact and case-sensitive;
                // the first match wins if names repeat.
                if ((device.IsInstrumentNode) &&
                    !string.IsNullOrWhiteSpace(currentDeviceName) && currentDeviceName == deviceName)
                {
                    return device.Name;
                }
            }

            // An unknown device still proceeds to the permission check with an empty display name.
            return string.Empty;
        }

        #endregion
    }
}
