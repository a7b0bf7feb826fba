/*
 * Ties the real-time display's toolbar and menu commands to acquisition state reported by the
 * experiment client. Injection start and end events set or clear _isInAcquisition and raise
 * Acquiring or SampleCompleted; every command's can-execute reads that flag, so the commands are
 * enabled only during acquisition. The toolbar and menu items are assigned from outside after
 * construction; menu handlers copy their check state onto the matching toolbar item and run the
 * toolbar handler, which raises the event and mirrors the state back to the menu. Zoom commands
 * first release the lock, then raise ZoomActionOccurred with the action followed by None.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;

using BrimerelFisher.UXLibrary.Common;

using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using BrimerelFisher.Xcalibur.Service.Contracts.Common.Client;
using Brimerel.Xcalibur.Common.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;


namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.RealtimeDisplay
{
    [Export(typeof(IRealTimeDisplayController))]
    internal class RealTimeDisplayController : DisposableObject, IRealTimeDisplayController
    {
        /// <summary>
        /// May be null when the factory returns no client; then no injection events are hooked and
        /// the acquisition flag changes only through SetIsInAcquisitionState.
        /// </summary>
        private readonly IExperimentClient _experimentClient;
        private bool _isInAcquisition;
        /// <summary>
        /// Set to the runtime type name, so a derived class reports its own name.
        /// </summary>
        public string Name { get; protected set; }

        [ImportingConstructor]
        public RealTimeDisplayController(IExperimentManager experimentManager, IServiceClientFactory serviceClientFactory)
        {
            Name = GetType().Name;
            _experimentClient = serviceClientFactory.GetExperimentClient();
            if (_experimentClient != null)
            {
                _experimentClient.InjectionAcquireStartEventRaised += InjectionAcquireStartEventRaised;
                _experimentClient.InjectionAcquireEndEventRaised += InjectionAcquireEndEventRaised;
            }

            // Default settings, replaceable through the public setter and pushed to listeners by
            // UpdateRealTimeDisplay.
            RealTimeDisplaySettings = new RealTimeDisplaySettingsModel();

            // Set the command handlers
            ToggleLockRtdCommand = new RelayCommand<ToolBarTriStateCommandItem>(ToggleLockRtdCommandExecute, TriStateCommandCanExecuteInAcquisition);
            // CommandCanExecuteInAcquisition has two overloads; the delegate type picks the
            // MenuCommandItem one here.
            MenuLockRealtimeCommand = new RelayCommand<MenuCommandItem>(MenuLockRealtimeCommandExecute, CommandCanExecuteInAcquisition);

            // Here the ToolBarToggleCommandItem overload is chosen, again only checking the
            // acquisition flag.
            ToggleShowSpectrumCommand = new RelayCommand<ToolBarToggleCommandItem>(ToggleShowSpectrumCommandExecute, CommandCanExecuteInAcquisition);
            MenuShowSpectrumCommand = new RelayCommand<MenuCommandItem>(MenuShowSpectrumCommandExecute, CommandCanExecuteInAcquisition);

            // Parameterless commands; each can-execute also just returns the acquisition flag.
            ZoomInYCommand = new RelayCommand(ZoomInYCommandExecute, ZoomInYCommandCanExecute);
            ZoomOutYCommand = new RelayCommand(ZoomOutYCommandExecute, ZoomOutYCommandCanExecute);
            NormalizeYCommand = new RelayCommand(NormalizeYCommandExecute, NormalizeYCommandCanExecute);

            ZoomInXCommand = new RelayCommand(ZoomInXCommandExecute, ZoomInXCommandCanExecute);
            ZoomOutXCommand = new RelayCommand(ZoomOutXCommandExecute, ZoomOutXCommandCanExecute);
            ResetXCommand = new RelayCommand(ResetXCommandExecute, ResetXCommandCanExecute);

            // Previous and next scan differ only in the step they raise, -1 or 1.
            ShowPreviousScanCommand = new RelayCommand(ShowPreviousScanExecute, ShowPreviousScanCommandCanExecute);
            ShowNextScanCommand = new RelayCommand(ShowNextScanExecute, ShowNextScanCommandCanExecute);
        }

        public event EventHandler<ToolBarTriStateCommandItem> LockRealTimeDisplayStateChanged;
        public event EventHandler<EventArgs> SampleCompleted;
        public event EventHandler<RealTimeDisplaySettingsModel> RealTimeDisplaySettingsChanged;
        public event EventHandler<ZoomActionData> ZoomActionOccurred;

        public event EventHandler<int> ShowScanOccurred;
        public event EventHandler<bool> ShowSpectrumOccurred;
        public event EventHandler<RunStateModelInfo> Acquiring;

        public RealTimeDisplaySettingsModel RealTimeDisplaySettings { get; set; }

        #region Commands

        public ICommand NormalizeYCommand { get; }

        public ICommand ResetXCommand { get; }

        public ICommand ShowNextScanCommand { get; }

        public ICommand ShowPreviousScanCommand { get; }

        public ICommand ToggleLockRtdCommand { get; }

        public ICommand MenuLockRealtimeCommand { get; }

        public ICommand ZoomInXCommand { get; }

        public ICommand ZoomInYCommand { get; }

        public ICommand ZoomOutXCommand { get; }

        public ICommand ZoomOutYCommand { get; }

        public ICommand ToggleShowSpectrumCommand { get; set; }

        public ICommand MenuShowSpectrumCommand { get; set; }
        #endregion

        public ToolBarTriStateCommandItem ToolBarLockedRealtimeCommandItem { get; set; }
        public ToolBarToggleCommandItem ToolBarShowSpectrumTraceCommandItem { get; set; }
        public MenuCommandItem MenuShowSpectrumTraceCommandItem { get; set; }
        public MenuCommandItem MenuLockedRealtimeCommandItem { get; set; }

        /// <summary>
        /// Counts as locked when no toolbar item has been assigned yet, so the display defaults to
        /// locked until the item is wired.
        /// </summary>
        public bool IsRealTimeDisplayLocked => ToolBarLockedRealtimeCommandItem == null || ToolBarLockedRealtimeCommandItem.IsChecked;

        public bool IsInAcquisitionState()
        {
            return _isInAcquisition;
        }

        /// <summary>
        /// Lets callers set the flag directly; the next injection start or end event overwrites it.
        /// </summary>
        public void SetIsInAcquisitionState(bool isInAcquisition)
        {
            _isInAcquisition = isInAcquisition;
        }

        /// <summary>
        /// Async void, with the event raised on a thread-pool thread, so subscribers run off the
        /// calling thread and must marshal any UI work themselves.
        /// </summary>
        public async void UpdateRealTimeDisplay()
        {
            //Set the chromatogram so the trace will appear.
            await Task.Run(() =>
            {
                RealTimeDisplaySettingsChanged?.Invoke(this, RealTimeDisplaySettings);
            });
        }

        /// <summary>
        /// Invokes the lock handler only when the item is unchecked, so a second call with the item
        /// still unchecked repeats it; without a toolbar item nothing happens. The handler itself
        /// does not change IsChecked.
        /// </summary>
        public void StartAutoDisplay()
        {
            if (ToolBarLockedRealtimeCommandItem != null)
            {
                if (!ToolBarLockedRealtimeCommandItem.IsChecked)
                {
                    ToggleLockRtdCommandExecute(ToolBarLockedRealtimeCommandItem);
                }
            }
        }

        /// <summary>
        /// Mirror of StartAutoDisplay: acts only when the item is checked and a toolbar item
        /// exists.
        /// </summary>
        public void StopAutoDisplay()
        {
            if (ToolBarLockedRealtimeCommandItem != null)
            {
                if (ToolBarLockedRealtimeCommandItem.IsChecked)
                {
                    ToggleLockRtdCommandExecute(ToolBarLockedRealtimeCommandItem);
                }
            }
        }

        /// <summary>
        /// The parameter is ignored; all can-execute predicates in this class return the same flag.
        /// </summary>
        private bool CommandCanExecuteInAcquisition(ToolBarToggleCommandItem toolBarToggleItem)
        {
            return IsInAcquisitionState();
        }

        private bool TriStateCommandCanExecuteInAcquisition(ToolBarTriStateCommandItem toolBarToggleItem)
        {
            return IsInAcquisitionState();
        }

        private bool CommandCanExecuteInAcquisition(MenuCommandItem menuCommandItem)
        {
            return IsInAcquisitionState();
        }


        /// <summary>
        /// The event carries the item's IsChecked at the time of the call, and the menu item is
        /// then set to that same value.
        /// </summary>
        private void ToggleShowSpectrumCommandExecute(ToolBarToggleCommandItem toolBarTogglerItem)
        {
            ShowSpectrumOccurred?.Invoke(this, toolBarTogglerItem.IsChecked);

            if (MenuShowSpectrumTraceCommandItem != null)
            {
                MenuShowSpectrumTraceCommandItem.IsChecked = toolBarTogglerItem.IsChecked;
            }
        }

        /// <summary>
        /// Does nothing without a toolbar item; the menu's state is copied first so the toolbar
        /// handler reports the menu's choice and copies it back unchanged.
        /// </summary>
        private void MenuShowSpectrumCommandExecute(MenuCommandItem showSpectrumTraceMenuCommandItem)
        {
            if (ToolBarShowSpectrumTraceCommandItem != null)
            {
                ToolBarShowSpectrumTraceCommandItem.IsChecked = showSpectrumTraceMenuCommandItem.IsChecked;
                ToggleShowSpectrumCommandExecute(ToolBarShowSpectrumTraceCommandItem);
            }
        }

        /// <summary>
        /// Raises the event with the item itself, so subscribers can read both IsChecked and State.
        /// </summary>
        private void ToggleLockRtdCommandExecute(ToolBarTriStateCommandItem toolBarTogglerItem)
        {
            LockRealTimeDisplayStateChanged?.Invoke(this, toolBarTogglerItem);

            if (MenuLockedRealtimeCommandItem != null)
                MenuLockedRealtimeCommandItem.IsChecked = toolBarTogglerItem.IsChecked;
        }

        /// <summary>
        /// Same pattern as MenuShowSpectrumCommandExecute, routed through the lock handler.
        /// </summary>
        private void MenuLockRealtimeCommandExecute(MenuCommandItem lockRealtimeMenuCommandItem)
        {
            if (ToolBarLockedRealtimeCommandItem != null)
            {
                ToolBarLockedRealtimeCommandItem.IsChecked = lockRealtimeMenuCommandItem.IsChecked;
                ToggleLockRtdCommandExecute(ToolBarLockedRealtimeCommandItem);
            }
        }

        /// <summary>
        /// -1 asks listeners to step one scan back; ShowNextScanExecute raises 1.
        /// </summary>
        private void ShowPreviousScanExecute()
        {
            ShowScanOccurred?.Invoke(this, -1);
        }

        private bool NormalizeYCommandCanExecute()
        {
            return IsInAcquisitionState();
        }

        private void NormalizeYCommandExecute()
        {
            UnlockAndZoom(ZoomAction.ZoomAllY);
        }

        private bool ResetXCommandCanExecute()
        {
            return IsInAcquisitionState();
        }

        private void ResetXCommandExecute()
        {
            UnlockAndZoom(ZoomAction.ZoomAllX);
        }

        private bool ShowNextScanCommandCanExecute()
        {
            return IsInAcquisitionState();
        }

        private void ShowNextScanExecute()
        {
            ShowScanOccurred?.Invoke(this, 1);
        }

        private bool ShowPreviousScanCommandCanExecute()
        {
            return IsInAcquisitionState();
        }

        private bool ZoomInXCommandCanExecute()
        {
            return IsInAcquisitionState();
        }

        private void ZoomInXCommandExecute()
        {
            UnlockAndZoom(ZoomAction.ZoomInX);
        }

        /// <summary>
        /// Trace: if the item is checked, the lock handler runs once; if it is unchecked with State
        /// LockDisabled, it runs twice; otherwise it does not run. The zoom events are raised in
        /// every case.
        /// </summary>
        private void UnlockAndZoom(ZoomAction action)
        {
            // If the lock is checked, then we just need to uncheck it
            if (ToolBarLockedRealtimeCommandItem.IsChecked)
            {
                ToggleLockRtdCommandExecute(ToolBarLockedRealtimeCommandItem);
            }
            // The lock can also be in the indeterminate state - this means the checkbox is disabled. In this case we'll uncheck it, then re-check it
            else if (ToolBarLockedRealtimeCommandItem.State == TriStateButtonState.LockDisabled)
            {
                ToggleLockRtdCommandExecute(ToolBarLockedRealtimeCommandItem);

                ToggleLockRtdCommandExecute(ToolBarLockedRealtimeCommandItem);
            }

            // When a legacy RTD user clicks a zoom button twice an event is not raised (it's raised once after a single click)
            ZoomActionOccurred?.Invoke(this, new ZoomActionData() { Action = action });
            // A Zoom In X button clicked twice therefore produces ZoomInX, None, ZoomInX, None, so
            // each click reaches subscribers as a change.
            ZoomActionOccurred?.Invoke(this, new ZoomActionData() { Action = ZoomAction.None });
        }

        private bool ZoomInYCommandCanExecute()
        {
            return IsInAcquisitionState();
        }

        private void ZoomInYCommandExecute()
        {
            UnlockAndZoom(ZoomAction.ZoomInY);
        }

        private bool ZoomOutXCommandCanExecute()
        {
            return IsInAcquisitionState();
        }

        private void ZoomOutXCommandExecute()
        {
            UnlockAndZoom(ZoomAction.ZoomOutX);
        }

        private bool ZoomOutYCommandCanExecute()
        {
            return IsInAcquisitionState();
        }

        private void ZoomOutYCommandExecute()
        {
            UnlockAndZoom(ZoomAction.ZoomOutY);
        }

        /// <summary>
        /// Sets the flag before raising Acquiring, so handlers already see commands as executable;
        /// the first constructor argument is the sequence id as text.
        /// </summary>
        private void InjectionAcquireStartEventRaised(object sender, InjectionAcquireStartEventArgs e)
        {
            _isInAcquisition = true;
            RunStateModelInfo info = new RunStateModelInfo(e.SequenceId.ToString(), e.AcqRunState)
            {
                SampleId = e.SampleId,
                SequenceId = e.SequenceId,
                AcqRunStateAlias = e.AcqRunStateAlias
            };
            Acquiring?.Invoke(this, info);
        }

        /// <summary>
        /// Clears the flag before SampleCompleted, so commands are already disabled when its
        /// handlers run.
        /// </summary>
        private void InjectionAcquireEndEventRaised(object sender, InjectionAcquireEndEventArgs e)
        {
            _isInAcquisition = false;
            SampleCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
