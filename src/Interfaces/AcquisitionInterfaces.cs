/*
 * Declares contracts for starting, stopping and pausing acquisition, switching devices between on,
 * standby and off, tracking the running experiment, and selecting autosampler vials.
 * IAcquisitionCommandButtons holds the start, stop and pause commands that IAcquisitionController
 * and ICurrentExperimentController both inherit. IAcquisitionProxyController repeats those three
 * commands plus the action menu without inheriting anything. Status leaves these contracts through
 * events: pause changes, service status text, toolbar icon refreshes, and per-injection changes of
 * the current experiment.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces
{
    /// <summary>
    /// Commands of the acquisition buttons.
    /// </summary>
    internal interface IAcquisitionCommandButtons
    {
        ICommand StartCommand { get; }

        ICommand StopCommand { get; }

        ICommand TogglePauseCommand { get; }

        /// <summary>
        /// The only settable member, next to three get-only commands.
        /// </summary>
        bool DisableAnalysisButtonCommands { get; set; }
    }

    /// <summary>
    /// Controls the acquisition and the devices.
    /// </summary>
    internal interface IAcquisitionController : IAcquisitionCommandButtons
    {
        MenuGroupItem ActionMenu { get; }

        ToolBarCommandItem RestartAcqSvcToolbarCommandItem { get; }

        bool IsPaused { get; }

        event EventHandler<bool> PauseStateChanged;

        ICommand TurnAutoDevicesOnCommand { get; }

        ICommand TurnDevicesOffCommand { get; }

        ICommand TurnDevicesStandbyCommand { get; }

        ICommand TurnDevicesOnCommand { get; }

        ICommand RestartAcquisitionServiceOnCommand { get; }

        /// <summary>
        /// A Func&lt;bool&gt; event: when several handlers are attached, invoking it returns only
        /// the last handler's result.
        /// </summary>
        event Func<bool> IsAcqQueueEmpty;

        event Action<string> RefreshRestartAcquisitionServiceStatus;

        bool IsAutomaticDevicesOn { get; }

        bool IsConnected { get; }

        /// <summary>
        /// Returns the tooltip text and reports three service flags through out parameters. C#
        /// requires every implementation to assign all three before returning.
        /// </summary>
        string RestartAcqSvcTooltip(out bool isMonitorServiceRunning, out bool isAcquisitionServicePaused, out bool isAcquisitionServiceStopped);

        event Action<bool, string> RefreshRestartAcqSvcToolbarIcon;

        void FoundationServicesStateChanged();

        string[] GetInstalledDeviceNames();
    }

    /// <summary>
    /// Proxy of the acquisition controller.
    /// </summary>
    internal interface IAcquisitionProxyController
    {
        /// <summary>
        /// Mirrors members of IAcquisitionCommandButtons and IAcquisitionController but inherits
        /// neither, so an instance cannot be passed where those interfaces are expected.
        /// </summary>
        MenuGroupItem ActionMenu { get; }

        ICommand StartCommand { get; }

        ICommand StopCommand { get; }

        ICommand TogglePauseCommand { get; }
    }

    /// <summary>
    /// An autosampler manager to handle user selected vials.
    /// </summary>
    internal interface IAutoSamplerManager
    {
        /// <summary>
        /// The vial positions, vial types and tray name are passed by ref, so the method can
        /// replace the caller's arrays and string. The bool is returned separately.
        /// </summary>
        bool SelectVials(int options, ref string[] vialPositions, ref int[] vialTypes, ref string trayName);
    }

    /// <summary>
    /// Maintains the current experiment which is being executed.
    /// </summary>
    internal interface ICurrentExperimentController : IAcquisitionCommandButtons
    {
        AcqXExperiment CurrentExperiment { get; }

        /// <summary>
        /// Returns Task&lt;bool&gt;, so the caller must await it to get the bool and to observe any
        /// exception.
        /// </summary>
        Task<bool> Init();

        string CurrentExperimentJobId { get; set; }

        event EventHandler<string> CurrentExperimentStarted;

        event EventHandler<string> CurrentExperimentEnded;

        event EventHandler<string> CurrentExperimentAborted;

        event EventHandler<ExperimentInjectionSkippedEventArgs> CurrentExperimentInjectionSkipped;

        event EventHandler<InjectionEventArgsBase> CurrentInjectionChanged;

        event EventHandler<InjectionStatusChangedEventArgs> CurrentInjectionStatusChanged;

        event EventHandler<InjectionFileNameChangedEventArgs> CurrentInjectionFileNameChanged;

        event EventHandler<InjectionErrorEventArgs> CurrentInjectionError;

        event EventHandler<string> CurrentExperimentChanged;

        /// <summary>
        /// Typed like the payload of CurrentInjectionError, so the same InjectionErrorEventArgs can
        /// be read here.
        /// </summary>
        InjectionErrorEventArgs LastError { get; }
    }
}
