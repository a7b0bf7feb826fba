/*
 * Declares service contracts for the home page: user permission checks, configured host addresses,
 * loading and writing experiment settings, instrument control hosting, registry-backed settings,
 * main window command groups, a named pipe channel, and the user name. IViewDefaultServices
 * extends IViewCoreServices with the application controller, permission check and audit trail
 * manager, so views receive these services as one object. The registry provider pairs Retrieve and
 * Write methods for each settings model. All types are internal except IConfigurationService,
 * which is public.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces
{
    /// <summary>
    /// Checks the access permissions of the user.
    /// </summary>
    internal interface IAccessPermissionCheck : IErrors
    {
        bool IsAllowedToRunApplication();

        /// <summary>
        /// Control ids are uint, the same type taken by IsControlVisible, IdCheckForUser and
        /// IsPermissionIdExist.
        /// </summary>
        bool IsControlForbidden(uint id);

        bool IsControlVisible(uint id);

        string GetSecuritySignature();

        /// <summary>
        /// comment and useSecurityWarnings are optional, so a two-argument call passes an empty
        /// comment and false.
        /// </summary>
        bool IdCheckForUser(uint id, string eventType, string comment = "", bool useSecurityWarnings = false);

        bool IsAuthorizationTurnedOn();

        void SetAuditDataSetName(string dataSetName, object appAuditSessionObject);

        bool IsPermissionIdExist(uint controlId);
    }

    /// <summary>
    /// Provides the host addresses of the configured services.
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// Public interface whose three members are all get-only strings.
        /// </summary>
        string AlmanacHostAddress { get; }

        string GhMethodSelectionHostAddress { get; }

        string GhCardHostAddress { get; }
    }

    /// <summary>
    /// Loads and writes the experiment settings.
    /// </summary>
    internal interface IExperimentSettingsProvider
    {
        /// <summary>
        /// Load and Write both default isLegacySettings to true. The registry methods
        /// RetrieveExperimentLastSettingsFromRegistry and WriteExperimentLastSettingsToRegistry
        /// take the same flag but with no default.
        /// </summary>
        Task<ExperimentSettingsModel> Load(bool isLegacySettings = true);

        void Write(ExperimentSettingsModel experimentSettingsModel, bool isLegacySettings = true);
    }

    /// <summary>
    /// Hosts the instrument controls.
    /// </summary>
    internal interface IInstrumentControlHostController
    {
        string LoadInstrumentControl(string deviceName);

        void UnloadAllInstrumentControls();
    }

    /// <summary>
    /// Reads and writes the settings kept in the registry.
    /// </summary>
    internal interface ILegacyRegistryProvider
    {
        string GetFoundationInstalledPath();

        string GetHomePageAppPath();

        string GetXcaliburRootPath();

        string GetAlmanacRootPath();

        ExperimentLastSettingsModel RetrieveExperimentLastSettingsFromRegistry(bool isLegacySettings);

        void WriteExperimentLastSettingsToRegistry(ExperimentLastSettingsModel experimentLastSettingsModel, bool isLegacySettings);

        HomePageLayoutModel RetrieveHomePageLayoutFromRegistry();

        /// <summary>
        /// Returns the same HomePageLayoutModel type as RetrieveHomePageLayoutFromRegistry.
        /// WriteSequenceEditorColumnsAndWidthsToRegistry takes that type back.
        /// </summary>
        HomePageLayoutModel RetrieveSequenceEditorColumnsAndWidthsFromRegistry();

        AboutBoxInfoModel RetrieveAboutBoxInfoFromRegistry();

        void WriteSequenceEditorColumnsAndWidthsToRegistry(HomePageLayoutModel layout);

        void WriteHomePageLayoutToRegistry(HomePageLayoutModel layout);

        DefaultFoldersSettingsModel RetrieveDefaultFoldersSettingsFromRegistry();

        void WriteDefaultFoldersSettingsToRegistry(DefaultFoldersSettingsModel settings);

        NewSequenceModel RetrieveNewSequenceSettingsFromRegistry();

        void WriteDefaultNewSequenceSettingsToRegistry(NewSequenceModel settings);

        bool RetrieveDevicesAutomaticOnFromRegistry();

        void WriteDevicesAutomaticOnToRegistry(bool value);

        DataSetValsModel RetrieveStudyDisplayName();

        DataSetList RetrieveDataSetList();

        void UpdateSelectedDataSetName(string selectedItem);

        BatchReprocessSettings RetrieveBatchReprocessSettingsFromRegistry();

        /// <summary>
        /// Returns a bool and yields the file and class names through out parameters. C# requires
        /// both to be assigned before returning, whatever the bool.
        /// </summary>
        bool RetrieveTuneFileInfoFromRegistry(string deviceName, out string fileName, out string className);

        void WriteBatchReprocessSettingsToRegistry(BatchReprocessSettings batchReprocessSettings);

        bool IsAcquireXDriverInstalled();

        /// <summary>
        /// Returns a string and also yields the model and family through out parameters.
        /// </summary>
        string GetAcquireXSupportedInstalledDeviceModelAndFamily(out string model, out string family);

        string RetrieveInstEditorMruFile();

        string GetCompoundDiscovererInstalledFolder();

        void ClearAcquisitionQueueCount();

        string GetDefaultDataFolder();

        bool IsSiiDriverInstalled();

        bool RetrieveSaveSequenceWithValidationErrorsOnFromRegistry();

        void WriteSaveSequenceWithValidationErrorsOnToRegistry(bool enable);
    }

    /// <summary>
    /// A controller for the Gh commands.
    /// </summary>
    internal interface IMainWindowGhController
    {
        ICommand OpenGhCardTargetApplicationCommand { get; }

        ICommand GhCardInitializationCommand { get; }

        /// <summary>
        /// Takes the MenuGroupItem type that IAcquisitionController.ActionMenu and
        /// IAcquisitionProxyController.ActionMenu expose.
        /// </summary>
        void BuildMenu(MenuGroupItem actionMenu);

        bool BackendRequestedPromptBeforeApplicationClosing(List<ISavable> toSaveList, bool switchToGh);
    }

    /// <summary>
    /// A controller for the help menu commands.
    /// </summary>
    internal interface IMainWindowHelpController
    {
        ICommand HomePageHelpCommand { get; }

        ICommand XCaliburHelpCommand { get; }

        ICommand HelpGlossaryCommand { get; }

        ICommand HowToUseHelpCommand { get; }

        ICommand PresentAboutBoxCommand { get; }

        ICommand ReportAnIssueCommand { get; }
    }

    /// <summary>
    /// A controller for the study commands.
    /// </summary>
    internal interface IMainWindowStudyController
    {
        ICommand ChangeStudyNameCommand { get; }

        ICommand ChangeMenuItemTextCommand { get; }
    }

    /// <summary>
    /// Sends and receives text over a named pipe.
    /// </summary>
    internal interface INamedPipeManager
    {
        /// <summary>
        /// Received text is delivered as an Action&lt;string&gt; event. Initialize takes the pipe
        /// name, and StartServer and StopServer are separate calls.
        /// </summary>
        event Action<string> ReceiveString;

        void Initialize(string name);

        void StartServer();

        void StopServer();

        /// <summary>
        /// Returns a bool; connectTimeout is 300 when omitted.
        /// </summary>
        bool Write(string text, int connectTimeout = 300);
    }

    /// <summary>
    /// Provides the name of the user.
    /// </summary>
    internal interface IUserNameProvider
    {
        string GetUserName();
    }

    /// <summary>
    /// Default services of the views.
    /// </summary>
    internal interface IViewDefaultServices : IViewCoreServices
    {
        /// <summary>
        /// Adds these three members to IViewCoreServices, so anything typed as IViewDefaultServices
        /// hands views the application controller, permission check and audit trail together.
        /// </summary>
        IApplicationController ApplicationController { get; }

        /// <summary>
        /// IAccessPermissionCheck inherits IErrors, the type
        /// IRunStatusController.UpdateRunStateChanged takes, so a permission check can be passed
        /// where IErrors is expected.
        /// </summary>
        IAccessPermissionCheck AccessPermissionCheck { get; }

        IAuditTrailManager AuditTrailManager { get; }
    }
}
