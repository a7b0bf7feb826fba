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

    /// <summary>
    /// The system model the application fills in at start-up.
    /// </summary>
    public class SystemModel : ISystemModel
    {
        /// <summary>
        /// A <see cref="Application.ClientFeatures"/> object, which the application controller sets.
        /// </summary>
        public IClientFeatures ClientFeatures { get; } = new ClientFeatures();

        public GatesheadConfigurationModel GatesheadConfiguration { get; set; }

        public InstConfigCapabilitiesEnum DeviceConfiguration { get; set; }

        public bool IsGatesheadCardInserted { get; set; }
    }

    /// <summary>
    /// The client features, set from the Gateshead configuration and the user settings. All are
    /// off until they are set.
    /// </summary>
    public class ClientFeatures : IClientFeatures
    {
        public bool ShowRestartAcqToolBar { get; set; }

        public bool ShowDefaultGhSequenceGridColumns { get; set; }

        public bool ShowLcPanel { get; set; }

        public bool ShowGhRecentMethods { get; set; }

        public bool HideMonitorView { get; set; }

        public bool GatesheadEquilibrateLC { get; set; }

        public bool ShowInstrumentSetupChevron { get; set; }

        public bool ShowSequenceSetupChevron { get; set; }

        public bool ShowGhMenuItems { get; set; }

        public bool ShowGhDownloadIcons { get; set; }

        public bool ShowAcquireXItems { get; set; }

        /// <summary>
        /// True when the applications of the app store update themselves.
        /// </summary>
        public bool EnableXAppStoreAutoUpdate { get; set; }
    }

    /// <summary>
    /// The settings of the user that the application keeps between runs.
    /// </summary>
    public interface IUserSettings
    {
        /// <summary>
        /// True when the applications of the app store update themselves.
        /// </summary>
        bool EnableXAppStoreAutoUpdate { get; }

        /// <summary>
        /// True when the toolbar shows its large images.
        /// </summary>
        bool ShowLargeIcons { get; }

        /// <summary>
        /// The five headings of the user columns of a sequence.
        /// </summary>
        string[] UserLabels { get; }

        /// <summary>
        /// True when the next save is to write the <see cref="UserLabels"/> too.
        /// </summary>
        bool SaveUserLabels { get; set; }

        /// <summary>
        /// Reads the settings; failures are written to <paramref name="logger"/>.
        /// </summary>
        void Load(BrimerelFisher.UXLibrary.Common.Logging.ILogger logger);

        /// <summary>
        /// Writes the settings; the user labels only when <paramref name="includeUserLabels"/> and
        /// <see cref="SaveUserLabels"/> are both set.
        /// </summary>
        void Save(bool includeUserLabels = true);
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
