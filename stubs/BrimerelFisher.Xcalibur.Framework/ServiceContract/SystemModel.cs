// Stand-in for the system model contracts of the instrument software (not available here); see
// README.md. They sit in the framework assembly because the framework's application controller
// base hands the system model out, and the framework does not reference the service contracts.
using Brimerel.Xcalibur.Common.Models.Devices;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;

namespace BrimerelFisher.Xcalibur.Service.Contract.Application
{
    /// <summary>
    /// What the application knows of the system it runs on: the instrument configuration, the
    /// Gateshead configuration and the client features that follow from them.
    /// </summary>
    public interface ISystemModel
    {
        IClientFeatures ClientFeatures { get; }

        /// <summary>
        /// The Gateshead configuration of the system; null when it has none.
        /// </summary>
        GatesheadConfigurationModel GatesheadConfiguration { get; }

        /// <summary>
        /// What the configured instruments can do together.
        /// </summary>
        InstConfigCapabilitiesEnum DeviceConfiguration { get; }

        /// <summary>
        /// True while a Gateshead card is inserted.
        /// </summary>
        bool IsGatesheadCardInserted { get; }
    }

    /// <summary>
    /// The parts of the client that are shown or enabled for the system.
    /// </summary>
    public interface IClientFeatures
    {
        bool ShowRestartAcqToolBar { get; }

        bool ShowDefaultGhSequenceGridColumns { get; }

        bool ShowLcPanel { get; }

        bool ShowGhRecentMethods { get; }

        bool HideMonitorView { get; }

        /// <summary>
        /// True when the LC is equilibrated through Gateshead before a submission.
        /// </summary>
        bool GatesheadEquilibrateLC { get; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.GatesheadConfiguration
{
    /// <summary>
    /// The kind of Gateshead configuration.
    /// </summary>
    public enum GhConfigurationType
    {
        GhTrial,
        GhMsOnly,
        AcquireXGateshead,
        GradientOnly,
        TandemWorking
    }

    /// <summary>
    /// The Gateshead configuration of a system.
    /// </summary>
    public class GatesheadConfigurationModel
    {
        /// <summary>
        /// True when the system has the full Gateshead configuration (LC and MS).
        /// </summary>
        public bool IsFullGatesheadConfiguration { get; set; }

        public GhConfigurationType GatesheadConfigurationType { get; set; }

        /// <summary>
        /// True when the LC can run two columns in tandem.
        /// </summary>
        public bool CanLcSupportTandemMode { get; set; }
    }
}

namespace Brimerel.Xcalibur.Common.Models.Devices
{
    /// <summary>
    /// What the configured instruments can do together.
    /// </summary>
    public enum InstConfigCapabilitiesEnum
    {
        LC,
        IsolatedLC_MS
    }
}
