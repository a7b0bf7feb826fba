/*
 * Backs the AcquireX home view, a browser-hosted page, by connecting page callbacks to desktop
 * services. SetBrowserService creates an AcquireXExchangeProxy and a DialogServicesProxy and hands
 * them delegates for saving, opening, importing and exporting experiment files, validating methods
 * and vials, and supplying autosampler defaults. A submission starts at the page's submit
 * callback, Submit. Submit deserializes the JSON and builds a back-end experiment with the
 * configuration text read in OnInitialize. It then checks vials and passes the experiment to
 * SubmitAcquireX. The selected tray name, the dirty flag and the loaded experiment settings model
 * are shared state that the open, save and submit paths read and write in turn, while menus and
 * toolbar buttons are built in the base class's create hooks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Polly;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Extensions;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Services.XcalService;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence;
using BrimerelFisher.Xcalibur.InstrumentControlHost;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.MethodManagement.Contracts.Controllers;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;
using BrimerelFisher.Xcalibur.Service.Contract.Utilities;

using BrimerelFisher.Xcalibur.Utilities;
using Action = System.Action;
namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquireX
{
    /// <summary>
    /// Exported both under its own type and as ViewModelBase, and registered as a home-menu view
    /// with the display key and toolbar images declared below.
    /// </summary>
    [Export, Export(typeof(ViewModelBase))]
    [ViewMetaData(nameof(AcquireXViewModel), ViewDisplayNameKey, EnumRelativeMenuPosition.Home,
        RegularImageSource,
        LargeImageSource, null)]
    internal class AcquireXViewModel : ProvideCommandsViewModelBase, ISupportBrowserService, ISavable, IGhSavable, IUseTrayName
    {
        /// <summary>
        /// Captured on the thread that constructs the view model, so button updates from
        /// PauseStateChanged run on that thread whichever thread raises the event.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        private const string LargeImageSource = "/Resources/Images/Toolbar_AcquireXView_Large.png";
        private const string RegularImageSource = "/Resources/Images/Toolbar_AcquireXView.png";
        private const string ViewDisplayNameKey = "View_AutoMSView_MenuLabel";
        /// <summary>
        /// Relative fallback path, combined with the assembly folder when the ProgramData copy of
        /// the ion definitions is absent.
        /// </summary>
        private const string PreferredIonsXml = @"Resources\Files\DefaultIonDefinitions.xml";
        /// <summary>
        /// Format string whose {0} slot receives the last folder name of the installed path
        /// returned by the registry provider; ReadPreferredIonsFromXml checks this location first.
        /// </summary>
        private const string FolderProgramDataBrimerel = @"C:/ProgramData/Brimerel/{0}/MagellanDBs/DefaultIonDefinitions.xml";
        /// <summary>
        /// Both template folders are relative paths, so Directory.Exists and File.Exists resolve
        /// them against the process's current directory.
        /// </summary>
        private const string ExperimentFolderPath = @"Resources\Templates\ExperimentFolder\";
        private const string SharedFolderPath = @"Resources\Templates\Shared\";
        /// <summary>
        /// Read from SharedFolderPath in GetAllConfiguration; its whole text is passed to
        /// BuildExperimentForSubmit on each submission.
        /// </summary>
        private const string AcquireXActionConfigFile = "aqxConfig.atn";
        /// <summary>
        /// Copy of Source taken in the constructor; the page navigates back to it on activation and
        /// on the reload command, and it is null when the AcquireXHostAddress setting is missing or
        /// empty.
        /// </summary>
        private readonly string _orgHomeSource;

        /// <summary>
        /// Filled once from the registry provider in the constructor and passed to method
        /// validation and to experiment building.
        /// </summary>
        private readonly string _supportedDevice;
        private readonly string _supportedModel;
        private readonly string _supportedFamily;


        public ICommand AutoMsHelpCommand { get; }
        private readonly ISequenceDataValidator _sequenceDataValidator;
        private readonly IAcquisitionController _acquisitionController;
        private readonly IAcquisitionProxyController _acquisitionProxyController;
        private readonly IAccessPermissionCheck _accessPermissionCheck;
        private readonly IXsldFileManager _xsldFileManager;
        private readonly IExperimentManager _experimentManager;
        private readonly IAcquisitionManager _acquisitionManager;
        private readonly IAutosamplerProvider _autosamplerProvider;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IApplicationController _applicationController;
        private readonly IFileSystemDialogService _fileDialogService;
        private readonly IExperimentSettingsProvider _experimentSettingsProvider;
        private readonly IAuditTrailManager _auditTrailManager;
        /// <summary>
        /// A single instance reused by every GetAcquireXSubmissionSettings call, so each call
        /// overwrites the values handed out by the previous one.
        /// </summary>
        private readonly AcquireXSubmissionSettings _acquireXSubmissionSettings;
        private readonly ILogger _logger;
        private readonly ILegacyRegistryProvider _legacyRegistryProvider;
        private readonly IApplicationDimmerService _dimmerService;
        private readonly MruHelper _recentIaExperiments;
        private readonly PycoAlgoHelper _pycoAlgo;
        private readonly IShowHelpService _showHelpService;
        private readonly IExportImportFactory _exportImportFactory;
        private readonly ICurrentExperimentController _currentExperimentController;
        private readonly IEquilibrateManager _equilibrateManager;
        private readonly IModalDialogService _dialogService;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IMethodManagementGhController _methodManagementGhController;
        private readonly XsldHelper _xsldHelper;
        /// <summary>
        /// Created once in SetBrowserService; serves the page's file and folder browse requests.
        /// </summary>
        private DialogServicesProxy _dialogServices;
        //  Used to decide whether to open MRU file while navigating if pane is expanded
        private bool _openMruFileOnExpanderClicked;

        // Used to decide whether to select Browse and open experiment
        private bool _browseExpanderClicked;
        private LoggerServiceProxy _loggerService;
        /// <summary>
        /// Set by GetAcquireXSubmissionSettings and written back by SaveSubmissionSettings; until
        /// the first load it is null and submission settings are not persisted.
        /// </summary>
        private ExperimentSettingsModel _currentExperimentSettingsModel;
        /// <summary>
        /// Set when the page reports grid changes; cleared by the page, by ClearDirtyFlag, after
        /// Persist in Save(string) and on every SetBrowserService call.
        /// </summary>
        private bool _isDirty;
        private string _currentStudyName;
        private IBrowserService _browserService;
        /// <summary>
        /// Built in OnInitialize; GetAllConfiguration runs its read through this policy, so the
        /// policy must exist before that call.
        /// </summary>
        private Policy _retryPolicy;
        /// <summary>
        /// Text of the action config file; empty until GetAllConfiguration reads the file.
        /// </summary>
        private string _allMyConfig;
        /// <summary>
        /// Set to false in the constructor and not changed afterwards; passed to the settings
        /// provider's Load and Write.
        /// </summary>
        private bool _isLegacySettings;

        /// <summary>
        /// Raised from the first SetBrowserService call, after the data exchange and dialog proxies
        /// exist but before _browserService is assigned.
        /// </summary>
        public event EventHandler<EventArgs> BrowserServiceSet;

        //  Used to decide whether to open MRU file while navigating if pane is expanded
        public bool OpenMruFileExpanderClicked
        {
            set => _openMruFileOnExpanderClicked = value;
        }

        /// <summary>
        /// Write-only; when true, the next browser load opens the experiment browse dialog and then
        /// resets the flag.
        /// </summary>
        public bool BrowseExpanderClicked
        {
            set => _browseExpanderClicked = value;
        }

        //  NOTE: This value is set based on the URL specified as an Application setting
        public string Source { get; }

        public ICommand TrayNameCommand { get; }
        public ICommand InvokeAuditTrailViewerCommand { get; }

        public string CurrentStudyName
        {
            set => _currentStudyName = value;
        }

        /// <summary>
        /// Null until SetBrowserService runs; Save and SaveByGhSourceChange call into it.
        /// </summary>
        internal AcquireXExchangeProxy DataExchangeProxy { get; private set; }

        /// <summary>
        /// Tray chosen by the user or read from an opened experiment; when blank, vial checks and
        /// next-vial lookups fall back to the autosampler's default tray.
        /// </summary>
        private string SelectedTrayName { get; set; }
        private string CurrentUserName { get; set; }

        /// <summary>
        /// The equilibrate manager is imported with AllowDefault, so it may be null; the pause
        /// button treats null as not equilibrating. The constructor only stores services and reads
        /// settings, and the config file is loaded later in OnInitialize.
        /// </summary>
        [ImportingConstructor]
        public AcquireXViewModel(IExperimentManager experimentManager, IXsldFileManager xsldFileManager,
            IAcquisitionManager acquisitionManager,
            IAcquisitionController acquisitionController, IAcquisitionProxyController acquisitionProxyController,
            IViewDefaultServices viewServices, IMessageBoxService messageBoxService,
            IExperimentSettingsProvider experimentSettingsProvider, IUserNameProvider userNameProvider, 
            ISequenceDataValidator sequenceDataValidator, ILegacyRegistryProvider legacyRegistryProvider,
            IAuditTrailManager auditTrailManager, ILogger logger, IAutosamplerProvider autosamplerProvider, 
            ICurrentExperimentController currentExperimentController,
            IMethodManagementGhController methodManagementGhController, IExportImportFactory exportImportFactory,
            [Import(AllowDefault = true)]IEquilibrateManager equilibrateManager)
            : base(viewServices.MenuService, viewServices.ToolBarService, viewServices.StatusBarService)
        {
            //  Create a Dimmer for application content.
            _dimmerService = new ApplicationDimmerService();

            _xsldFileManager = xsldFileManager;
            _experimentManager = experimentManager;
            _acquisitionManager = acquisitionManager;
            _autosamplerProvider = autosamplerProvider;
            _messageBoxService = messageBoxService;
            _applicationController = viewServices.ApplicationController;
            // Subscribed here so the reload command can send the page back to its home source.
            _applicationController.ModuleCommandInvoked += ApplicationControllerModuleCommandInvoked;

            _accessPermissionCheck = viewServices.AccessPermissionCheck;
            _acquisitionController = acquisitionController;
            _acquisitionProxyController = acquisitionProxyController;
            _experimentSettingsProvider = experimentSettingsProvider;
            _sequenceDataValidator = sequenceDataValidator;
            _legacyRegistryProvider = legacyRegistryProvider;
            _currentExperimentController = currentExperimentController;
            _equilibrateManager = equilibrateManager;

            _logger = logger;

            _isDirty = false;

            _auditTrailManager = auditTrailManager;

            _currentStudyName = ViewTemplates.AcquireX;
            _methodManagementGhController = methodManagementGhController;
            _xsldHelper = new XsldHelper(_logger);
            _showHelpService = viewServices.ShowHelpService;
            _exportImportFactory = exportImportFactory;

            // When this setting is missing or empty, Source is not set and _orgHomeSource is null
            // as well.
            string acquireXHostAddress = ConfigurationManager.AppSettings["AcquireXHostAddress"];
            if (!string.IsNullOrEmpty(acquireXHostAddress))
            {

                // Example: an assembly in C:\App and a setting of Web\index.html give Source
                // C:\App\Web\index.html; an absolute setting replaces appRoot entirely, as
                // Path.Combine does.
                string appRoot = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Main file and resources for xcalNG.AcquisitionConsole can be found next to our DLL
                if (appRoot != null)
                {
                    Source = Path.Combine(appRoot, acquireXHostAddress);
                }
                _orgHomeSource = Source;

                //  Ensure index file exists
                if (!File.Exists(Source))
                {
                    // A missing page is only logged; construction continues.
                    _logger.LogError("AcquireX Page not found at location {0}", Source);
                }
            }

            // Returns the supported device and fills model and family through out parameters; all
            // three feed method validation and BuildExperimentForSubmit.
            _supportedDevice = _legacyRegistryProvider
            .GetAcquireXSupportedInstalledDeviceModelAndFamily(out _supportedModel, out _supportedFamily);

            _logger.LogInformation("_supportedDevice = " + _supportedDevice + ", supported model = " +
                _supportedModel + " supported family = " + _supportedFamily);

            _fileDialogService = viewServices.FileDialogService;
            _dialogService = viewServices.DialogService;
            _viewModelFactory = viewServices.ViewModelFactory;

            // Default user name for submission settings; SaveSubmissionSettings later replaces it
            // with the user name from the submitted experiment settings.
            CurrentUserName = userNameProvider.GetUserName();

            _acquireXSubmissionSettings = new AcquireXSubmissionSettings();

            _isLegacySettings = false;

            // Added MRU (recently used) for iA experiments here
            _recentIaExperiments = new MruHelper(HomePageConstants.MostRecentIaExperimentsRegistryKey);

            _pycoAlgo = new PycoAlgoHelper();


            TrayNameCommand = new RelayCommand(TrayNameCommandExecute);
            AutoMsHelpCommand = new RelayCommand(AutoMsHelpCommandExecute);
            InvokeAuditTrailViewerCommand = new RelayCommand(InvokeAuditTrailViewerCommandExecute);
        }

        /// <summary>
        /// Order matters: the retry policy must exist before GetAllConfiguration runs it, and
        /// resetting _allMyConfig to empty forces a fresh read of the config file on each
        /// initialize.
        /// </summary>
        protected override void OnInitialize()
        {
            InitializeRetryPolicies();
            _allMyConfig = string.Empty;
            GetAllConfiguration();
        }

        [ExcludeFromCodeCoverage]
        private void TrayNameCommandExecute()
        {
            // Opens the tray name dialog with the current selection.
            _applicationController.ShowTrayNameDialog(SelectedTrayName);
        }

        /// <summary>
        /// Stores the tray name; the isDirty argument does not affect _isDirty.
        /// </summary>
        public void UpdateTrayInfo(String selectedTrayName, bool isDirty) => SelectedTrayName = selectedTrayName;

        /// <summary>
        /// Reflects the flag set and cleared by the page's grid events and by saves.
        /// </summary>
        public bool IsDirty() => _isDirty;

        protected override void CreateMenu()
        {
            base.CreateMenu(); // Not necessary - but good practice - and sets required menu region properties
            // Add 'File' drop-down menu with 'Audit Trail'
            BuildFileMenu();
            // Add 'Change' drop-down menu with 'Tray Name'
            BuildChangeMenu();

            BuildHelpMenu();
            //  GHS menu
            BuildGatesHeadMenu();
        }

        /// <summary>
        /// Toggle button whose checked state follows the acquisition controller's pause state. It
        /// is enabled unless the optional equilibrate manager reports equilibration in progress,
        /// and the same rule is applied again whenever the pause state changes.
        /// </summary>
        private ToolBarToggleCommandItem CreatePauseAnalysisButton()
        {
            ToolBarToggleCommandItem newButton = ToolbarService.CreateToolBarToggleCommandItem();
            newButton.DisplayName = CommandStrings.RTD_PauseAnalysis_ToolBarLabel;
            newButton.RegularImageSource = "/Resources/Images/Toolbar_Sample_Pause_Analysis.png";
            newButton.LargeImageSource = "/Resources/Images/Toolbar_Sample_Pause_Analysis_Large.png";
            newButton.IsChecked = _acquisitionController.IsPaused;
            newButton.Command = _acquisitionProxyController.TogglePauseCommand;
            // If this control is visible it should also be Enabled, otherwise it is ambiguous (grayed out)
            newButton.IsEnabled = _equilibrateManager == null || ! _equilibrateManager.IsEquilibrating;
            // A handler is added each time this method runs; Dispatcher.Invoke runs the update
            // synchronously on the captured thread.
            _acquisitionController.PauseStateChanged += (sender, paused) =>
            {
                _dispatcher?.Invoke(new Action(() =>
                {
                    newButton.IsChecked = paused;
                    newButton.IsEnabled = _equilibrateManager == null || !_equilibrateManager.IsEquilibrating;
                }));
            };

            return newButton;
        }
        /// <summary>
        /// Plain command button bound to the proxy controller's stop command; no permission or
        /// enable rule is applied here.
        /// </summary>
        private ToolBarCommandItem CreateStopAnalysisButton()
        {
            ToolBarCommandItem newButton = ToolbarService.CreateToolBarCommandItem();
            newButton.DisplayName = CommandStrings.RTD_StopAnalysis_ToolBarLabel;
            newButton.RegularImageSource = "/Resources/Images/Toolbar_Sample_Stop_Analysis.png";
            newButton.LargeImageSource = "/Resources/Images/Toolbar_Sample_Stop_Analysis_Large.png";
            newButton.Command = _acquisitionProxyController.StopCommand;
            return newButton;
        }
        /// <summary>
        /// Create RAS button
        /// </summary>
        /// <returns></returns>
        private ToolBarCommandItem CreateRestartAcquisitionServiceButton()
        {
            // Returns the controller's own toolbar item instead of building a new one.
            return _acquisitionController.RestartAcqSvcToolbarCommandItem;
        }
        /// <summary>
        /// Visibility comes from the access permission check for the StartAnalysis command, so a
        /// user without that permission does not see the button.
        /// </summary>
        private ToolBarCommandItem CreateStartAnalysisButton()
        {
            ToolBarCommandItem newButton = ToolbarService.CreateToolBarCommandItem();
            newButton.DisplayName = CommandStrings.RTD_StartAnalysis_ToolBarLabel;
            newButton.RegularImageSource = "/Resources/Images/Toolbar_Sample_Start_Analysis.png";
            newButton.LargeImageSource = "/Resources/Images/Toolbar_Sample_Start_Analysis_Large.png";
            newButton.Command = _acquisitionProxyController.StartCommand;
            newButton.IsVisible = _accessPermissionCheck.IsControlVisible((uint)CommandNameGuid.StartAnalysis);
            return newButton;
        }
        /// <summary>
        /// Shares AutoMsHelpCommand with the F1 binding in the Help menu.
        /// </summary>
        private ToolBarCommandItem CreateHelpButton()
        {
            ToolBarCommandItem newButton = ToolbarService.CreateToolBarCommandItem();
            newButton.DisplayName = CommandStrings.SEQ_Help_ToolBarLabele;
            newButton.RegularImageSource = "/Resources/Images/Toolbar_Help.png";
            newButton.LargeImageSource = "/Resources/Images/Toolbar_Help_Large.png";
            newButton.Command = AutoMsHelpCommand;
            return newButton;
        }
        /// <summary>
        /// All buttons go into one toolbar group in a fixed order: restart service, start, stop,
        /// pause, help, then any GH items.
        /// </summary>
        protected override void CreateToolbar()
        {
            base.CreateToolbar(); // Not necessary - but good practice - and sets required menu region properties
            var toolBarGroupItem = ToolbarService.CreateToolBarGroupItem();
            var itemToolBarGroupItems = toolBarGroupItem.Items;

            itemToolBarGroupItems.Add(CreateRestartAcquisitionServiceButton());
            itemToolBarGroupItems.Add(CreateStartAnalysisButton());
            itemToolBarGroupItems.Add(CreateStopAnalysisButton());
            itemToolBarGroupItems.Add(CreatePauseAnalysisButton());
            itemToolBarGroupItems.Add(CreateHelpButton());

            // Add the GH toolbar items ...
            // Need to allow GH null test as method management can be turned off in the config version of the class used
            if (_methodManagementGhController.ToolBarItems != null)
            {
                foreach (var ghToolBarItem in _methodManagementGhController.ToolBarItems)
                {
                    itemToolBarGroupItems.Add(ghToolBarItem);
                }
            }

            ToolBars.Add(toolBarGroupItem);
        }
        /// <summary>
        /// The File menu holds one Audit Trail item that launches the external viewer.
        /// </summary>
        private void BuildFileMenu()
        {
            var fileMenuItem = MenuService.CreateMenuGroupItem();
            fileMenuItem.DisplayName = CommandStrings.File_TopMenu_MenuLabel;

            // Audit Viewer
            var auditViewer = MenuService.CreateMenuCommandItem();
            auditViewer.DisplayName = CommandStrings.File_ViewAuditTrail_MenuLabel;
            auditViewer.Command = InvokeAuditTrailViewerCommand;
            auditViewer.Order = 110;  // As even groups separate, and odd ones build on main list
            fileMenuItem.Items.Add(auditViewer);

            MenuItems.Add(fileMenuItem);
        }
        /// <summary>
        /// Each GH menu item is added as a top-level menu entry; nothing is added when MenuItems is
        /// null.
        /// </summary>
        private void BuildGatesHeadMenu()
        {
            // GHS menu - only if method management supplies menu items
            if (_methodManagementGhController.MenuItems != null)
            {
                foreach (var ghMenuItem in _methodManagementGhController.MenuItems)
                {
                    MenuItems.Add(ghMenuItem);
                }
            }
        }
        private void BuildChangeMenu()
        {
            // 'Change' menu with a single item that opens the tray name dialog
            var sequenceChangeMenu = MenuService.CreateMenuGroupItem();
            sequenceChangeMenu.DisplayName = CommandStrings.Change_TopMenu_MenuLabel;
            sequenceChangeMenu.Order = 17; // As even groups separate, and odd ones build on main list

            // Change Trayname ...
            var changeTrayname = MenuService.CreateMenuCommandItem();
            changeTrayname.DisplayName = CommandStrings.Change_TrayName_MenuLabel;
            changeTrayname.Command = TrayNameCommand;
            sequenceChangeMenu.Items.Add(changeTrayname);

            MenuItems.Add(sequenceChangeMenu);
        }
        /// <summary>
        /// The underscore in the display name makes H the menu's access key.
        /// </summary>
        private void BuildHelpMenu()
        {
            //  Add 'Help' drop-down menu with direct link to help index page
            MenuGroupItem helpTopMenuItem = MenuService.CreateMenuGroupItem();
            helpTopMenuItem.DisplayName = "_Help";

            //  Help Command
            MenuCommandItem autoMsHelpItem = MenuService.CreateMenuCommandItem();
            autoMsHelpItem.DisplayName = CommandStrings.Help_AutoMS_MenuLabel;
            // F1 runs the same command as choosing the menu item.
            autoMsHelpItem.KeyBinding = new KeyBinding { Command = AutoMsHelpCommand, Key = Key.F1 };
            autoMsHelpItem.Command = AutoMsHelpCommand;
            autoMsHelpItem.Order = 12;  // As even groups separate, and odd ones build on main list
            helpTopMenuItem.Items.Add(autoMsHelpItem);
            MenuItems.Add(helpTopMenuItem);

        }
        private void AutoMsHelpCommandExecute()
        {
            _showHelpService.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_AutoMSViewHelp);
        }
        /// <summary>
        /// Handed to the page through SetOpenHelpChangeInstruments.
        /// </summary>
        private void ChangeInstrumentsHelpCommandExecute()
        {
            _showHelpService.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_ChangeInstruments);
        }
        /// <summary>
        /// Handed to the page through SetOpenHelpSubmitExperiment.
        /// </summary>
        private void AutoMsSubmitHelpCommandExecute()
        {
            _showHelpService.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_RunSequence);
        }

        /// <summary>
        /// Reads aqxConfig.atn from the shared templates folder into _allMyConfig under the retry
        /// policy. A missing folder or file throws ArgumentException, which the policy retries, and
        /// read errors are logged and rethrown so they are retried as well. After the last retry
        /// fails, the exception leaves this method and OnInitialize.
        /// </summary>
        private void GetAllConfiguration()
        {
            _logger.LogInformation("GetAllConfiguration");
            
            //  NOTE: Only read config contents once per view creation
            if (_allMyConfig == string.Empty)
            {
                _retryPolicy.Execute(() =>
                {
                    //  1.) Ensure Resources folder exists as part of current app
                    if (Directory.Exists(SharedFolderPath))
                    {
                        //  2.) Ensure config file exists as part of current app
                        var fileName = Path.Combine(SharedFolderPath, AcquireXActionConfigFile);
                        if (File.Exists(fileName))
                        {
                            try
                            {
                                _allMyConfig = File.ReadAllText(fileName);
                            }
                            catch (Exception exception)
                            {
                                _logger.LogError("Invalid config File: {0}, error :{1}", fileName, exception.Message);
                                throw;
                            }
                        }
                        else
                        {
                            throw new ArgumentException($"{fileName} does not exist");
                        }
                    }
                    else
                    {
                        throw new ArgumentException($"{SharedFolderPath} does not exist");
                    }
                });
            }
        }

        /// <summary>
        /// Retries any exception three times with a fixed 500 ms wait. That gives up to four
        /// attempts and 1.5 s of waiting before Execute rethrows, and each retry is logged with the
        /// exception message.
        /// </summary>
        private void InitializeRetryPolicies()
        {
            var waitTime = TimeSpan.FromMilliseconds(500);
            _retryPolicy = Policy.Handle<Exception>().WaitAndRetry(3,
                _ => waitTime, (result, timeSpan, context) =>
                {
                    //  Code not covered in unit tests
                    _logger?.LogInformation("Polly Retry: " + result?.Message);
                });
        }

        /// <summary>
        /// async void because it is handed to the page as the submit callback; a caller cannot
        /// observe its exceptions, so all of them are caught and reported here.
        /// </summary>
        private async void Submit(string experimentJsonData, string submissionDetailsJsonData)
        {
            try
            {
                // The wait cursor stays until the using block ends, which is after SubmitAcquireX
                // completes or after a bad vial stops the loop.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // For backward compatibility, change with new xsld schema to deserialize
                    var acqXExperiment =
                        _xsldHelper.DeserializeLatestSchemaString(experimentJsonData);

                    var submissionSettings = JsonConvert.DeserializeObject<AcquireXSubmissionSettings>(submissionDetailsJsonData);

                    // Combines the page's experiment and submission settings with the supported
                    // device data from the registry and the config text loaded in OnInitialize.
                    var backEndExperiment = _xsldFileManager.BuildExperimentForSubmit(acqXExperiment, submissionSettings,
                        _supportedFamily, _supportedDevice, _supportedModel, _allMyConfig);

                    // Each injection is checked against the selected tray (the default tray when
                    // none is selected) before anything is submitted; the first bad vial stops the
                    // submission, and the message uses the selected tray name.
                    foreach (var injection in backEndExperiment.Injections)
                    {
                        if (!ValidateVial(injection.VialPosition))
                        {
                            var errorMessage = _sequenceDataValidator.ValidateVialPosition(injection.VialPosition, SelectedTrayName);
                            _messageBoxService.Show(errorMessage, AppStrings.ApplicationTitle,
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }
                    // SubmitAcquireX catches and shows its own errors; once it returns, the view
                    // switches to the realtime display.
                    await SubmitAcquireX(backEndExperiment, submissionSettings);
                    _applicationController.ShowView(nameof(RealtimeDisplay.RealtimeDisplayViewModel));
                }
            }
            catch (Exception exception)
            {
                _logger.LogError(exception);
                _logger.LogError(exception.StackTrace);

                _messageBoxService.Show(ErrorStrings.AcqXSubmitError,
                    AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Prompts the user to save on close. Cancel returns true. Yes saves through the data
        /// exchange proxy and returns false. No returns false without saving.
        /// </summary>
        public bool Save()
        {

            MessageBoxResult result = _messageBoxService.Show(AppStrings.ApplicationClosingMessageAcqXNeedsSaving, AppStrings.ApplicationTitle,
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            if (result == MessageBoxResult.Cancel)
            {
                return true;
            }

            if (result == MessageBoxResult.Yes)
            {
                // Result blocks until the proxy's save task finishes, so this method does not
                // return before the page data is saved.
                _ = Task.Run(() => { return DataExchangeProxy.Save(); }).Result;
            }

            return false;
        }

        /// <summary>
        /// Asks what to do with the open experiment when the device source switches to or away from
        /// GH. The message text depends on switchToGh, and the close-app button is disabled. Save
        /// runs the proxy save and Save As opens the save dialog, while any other choice does
        /// nothing. The result is false in every case.
        /// </summary>
        public bool SaveByGhSourceChange(bool switchToGh)
        {
            var format =  switchToGh ? AppStrings.ApplicationClosingMessageGhSourceChangeAqxSelect : AppStrings.ApplicationClosingMessageSourceChangeSelect;
            //  Create new device change settings view model
            var deviceSourceChangedViewModel = _viewModelFactory.GetOrCreateViewModel<DeviceSourceChangedViewModel>();

            deviceSourceChangedViewModel.Message = string.Format(format, DialogStrings.GatesheadDisplayName);
            deviceSourceChangedViewModel.EnableSaveAndCloseButton = true;
            deviceSourceChangedViewModel.EnableSaveAsAndCloseButton = true;
            deviceSourceChangedViewModel.EnableCloseAppButton = false;
            //  Show the view model
            _dialogService.ShowModalDialog(deviceSourceChangedViewModel);

            switch (deviceSourceChangedViewModel.SelectedAction)
            {
                case DeviceSourceChangedAction.SaveAndClose:
                    _ = Task.Run(() => { return DataExchangeProxy.Save(); })
                        .Result;
                    break;
                case DeviceSourceChangedAction.SaveAsAndClose:
                    SaveAsExperimentBrowse();
                    break;
            }

            return false;
        }

        /// <summary>
        /// Sets the same flag on both controllers and then refreshes the toolbar and menu so the
        /// change shows at once.
        /// </summary>
        private void DisableAnalysisButtonCommands(bool isDisable)
        {
            _currentExperimentController.DisableAnalysisButtonCommands = isDisable;
            _acquisitionController.DisableAnalysisButtonCommands = isDisable;
            _applicationController.RefreshToolbarAndMenu();
        }

        /// <summary>
        /// Persists the page's experiment JSON as an .xsld file and returns an empty string on
        /// success or an error message otherwise. The file goes under
        /// StorageFolder\ExperimentName\ExperimentName.xsld; for example, D:\Data and Run1 give
        /// D:\Data\Run1\Run1.xsld. After the write it audits the save and the algorithm choice,
        /// adds the file to the MRU list and records the Pyco choice for the experiment type.
        /// </summary>
        private string Save(string jsonData)
        {
            try
            {

                // For backward compatibility, change with new xsld schema to deserialize
                var acqXExperiment = _xsldHelper.DeserializeLatestSchemaString(jsonData);

                if (!string.IsNullOrWhiteSpace(acqXExperiment?.StorageFolder) && !string.IsNullOrWhiteSpace(acqXExperiment.ExperimentName))
                {
                    string storageFolder = acqXExperiment.StorageFolder;
                    string experimentName = acqXExperiment.ExperimentName;
                    string fileNameWithUniqueExtension = string.Empty;

                    //If not empty creates xslfileName
                    if (!string.IsNullOrWhiteSpace(experimentName))
                    {
                        //Gets the file name
                        fileNameWithUniqueExtension = $"{experimentName}{@".xsld"}";
                    }

                    var directory = Path.Combine(storageFolder, experimentName);
                    // If the drive or share root of the path does not exist, nothing is created
                    // and a message naming that root is returned.
                    var pathRoot = Path.GetPathRoot(directory);

                    if (!Directory.Exists(pathRoot))
                    {
                        return $"Drive {pathRoot}" + " in experiment path not found or inaccessible";
                    }

                    //Check if the directory exists.If not create the directory
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    var storageFileName = Path.Combine(directory, fileNameWithUniqueExtension);
                    // A new file keeps the enum's default status; an existing file starts as
                    // Admin|Modified and records its write time for the check after persisting.
                    FileTrackingStatus status;
                    // MaxValue for a new file makes the later write-time comparison false, so a
                    // new file keeps the default status.
                    var lastWriteTime = DateTime.MaxValue;

                    //Check if the file to be saved already exist
                    if (!File.Exists(storageFileName))
                    {
                        //File doesn't exists
                        status = default(FileTrackingStatus);
                    }
                    else
                    {
                        lastWriteTime = File.GetLastWriteTime(storageFileName);
                        //File already exists
                        status = FileTrackingStatus.Admin |
                                 FileTrackingStatus.Modified;
                    }

                    // The tray selection held by the view model is written into the saved file,
                    // overriding the value sent by the page.
                    acqXExperiment.SelectedTrayName = SelectedTrayName;

                    //  NOTE: IA persists the latest schema model, regardless of the original deserialized schema version
                    _xsldHelper.Persist(acqXExperiment, storageFileName, true);
                    // Cleared right after Persist returns, before the existence check below.
                    UnsetGridDirtyFlag();

                    if (File.Exists(storageFileName))
                    {
                        // Example: an existing file last written at 10:00 and rewritten at 10:05
                        // passes this test and stays Admin|Modified.
                        if (File.GetLastWriteTime(storageFileName) >= lastWriteTime)
                        {
                            status = FileTrackingStatus.Admin |
                                     FileTrackingStatus.Modified;
                        }

                        var experimentTypeString = GetExperimentStringForAudit(acqXExperiment.ExperimentType);
                        var auditLog = string.Format(AuditTrailStrings.AxSavedSequencefile, experimentTypeString);
                        LogToAuditTrailAndCommitAll(status, auditLog, storageFileName);

                        // Added MRU (recently used) for iA experiments here
                        _recentIaExperiments.InsertFile(storageFileName);

                        // The second audit entry records which algorithm template was chosen and
                        // uses the same file status as the first.
                        var algoString = acqXExperiment.SelectPycoTemplate
                            ? AuditTrailStrings.AxNewAlgorithmName
                            : AuditTrailStrings.AxLegacyAlgorithmName;
                        var auditLogPyc = string.Format(AuditTrailStrings.AxDefaultAlgorithmSelected, algoString);
                        LogToAuditTrailAndCommitAll(status, auditLogPyc, storageFileName);
                        // Stores the Pyco choice by experiment type so SelectPycoTemplate can
                        // return it when the page asks.
                        _pycoAlgo.UpdateStatus(acqXExperiment.SelectPycoTemplate, acqXExperiment.ExperimentType.ToString());
                        return string.Empty;
                    }

                    // Reached when the file does not exist after Persist.
                    return string.Format(ErrorStrings.ErrorSavingAxSequenceFile, storageFileName);
                }

                return ErrorStrings.CheckStorageFolderAndExpName;
            }
            catch (Exception exception)
            {
                // The raw JSON is logged for diagnosis; the message returned below carries an
                // empty file name.
                _logger.LogError(exception);
                _logger.LogInformation("jsonData when failed saving AcqX experiment:" + jsonData);
            }

            return string.Format(ErrorStrings.ErrorSavingAxSequenceFile, string.Empty);
        }
        [ExcludeFromCodeCoverage]
        private void InvokeAuditTrailViewerCommandExecute()
        {
            // The viewer executable is resolved from the installed path returned by the registry
            // provider.
            string auditViewerAppNameWithPath = Path.Combine(_legacyRegistryProvider.GetFoundationInstalledPath(), HomePageConstants.AuditViewerAppName);

            // Pass the current running applications display name, to facilitate detection by AuditViewer
            BrimerelFisher.Xcalibur.Service.Contract.Extensions.Utilities.TryCatchMessageBox(() =>
            {
                InvokeApp.Launch(auditViewerAppNameWithPath, $"/App \"{AppStrings.ApplicationName}\"");
            });
        }

        /// <summary>
        /// Writes three audit records in order: file tracking with the given status, an event with
        /// the file name as comment, then a commit of the file name and its folder. Example:
        /// D:\Data\Run1\Run1.xsld commits as Run1.xsld in D:\Data\Run1\, with the trailing
        /// backslash added here.
        /// </summary>
        private void LogToAuditTrailAndCommitAll(FileTrackingStatus status, string eventString, string filename)
        {
            _auditTrailManager.LogFileTracking(filename, status, "");
            _auditTrailManager.LogEventRecord(eventString, "", string.Format(AuditTrailStrings.SequenceFileName, filename));
            _auditTrailManager.CommitAll(Path.GetFileName(filename), Path.GetDirectoryName(filename) + "\\");
        }

        /// <summary>
        /// Each activation returns the page to its home address when a browser service is set, and
        /// writes an application-started audit record.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            _browserService?.Navigate(_orgHomeSource);
            _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.AxApplicationStarted, "", "");
        }

        [ExcludeFromCodeCoverage]
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            UnsubscribeAndDisposeDataExchangeService();
        }

        /// <summary>
        /// Submits the built experiment and reports any failure in one message box. Analysis
        /// buttons are disabled for the whole attempt, and the finally block enables them again
        /// even after the early return for missing settings. Error text is collected in error and
        /// shown once at the end.
        /// </summary>
        private async Task SubmitAcquireX(AcqXExperiment acqXExperiment, AcquireXSubmissionSettings submissionSettings)
        {
            string error = string.Empty;
            try
            {
                DisableAnalysisButtonCommands(true);
                if (acqXExperiment.Settings == null)
                {
                    error = ErrorStrings.RunAcquireXSubmissionFalseError + Environment.NewLine + "AcquireX run experiment settings is missing";
                    return;
                }

                // Need to set to true, before validation, due to the version checking being tied to submission
                acqXExperiment.Settings.IsAcquireXSubmission = true;

                // if the SelectedTrayName in acqXExperiment is empty then the user did not change it, so populate it with the correct default
                if (!string.IsNullOrWhiteSpace(SelectedTrayName))
                {
                    acqXExperiment.SelectedTrayName = SelectedTrayName;
                }
                else
                {
                    //If autosampler is not present, get the virtual tray name
                    acqXExperiment.SelectedTrayName = _autosamplerProvider.HasAutosampler
                        ? _autosamplerProvider.GetAutosamplerDefaultTrayName()
                        : string.Empty;
                }

                // Save data from instrument settings to UserExperimentSettings (Instrument Management)
                SaveSubmissionSettings(submissionSettings.AvailableInstrumentSettingsModels, acqXExperiment.Settings);

                // Validation runs on the experiment manager rather than on acqXExperiment; a blank
                // result means no issues were reported.
                var validationErr = _experimentManager.Validate();

                // UserLabel is replaced with 20 empty strings; index 19, the last slot, carries
                // the serialized sequence extension with a ReInject capability.
                var reInjectCapability = new ReInjectCapability();
                acqXExperiment.UserLabel = Enumerable.Repeat(string.Empty, 20).ToArray();
                acqXExperiment.UserLabel[19] = JsonTypeNameSerializer.Serialize(new SequenceExtensionInfo()
                {
                    Capabilities = new Dictionary<CapabilityTypes, BaseCapability>()
                    {
                        { CapabilityTypes.ReInject, reInjectCapability }
                    }
                });

                if (string.IsNullOrWhiteSpace(validationErr))
                {
                    // A blank job id sets the generic submission error.
                    var jobId = await _experimentManager.SubmitExperiment(acqXExperiment);
                    if (string.IsNullOrWhiteSpace(jobId))
                    {
                        error = ErrorStrings.RunAcquireXSubmissionFalseError;
                    }

                    const string fileExtension = ".xsld";
                    // The audited path uses the same
                    // StorageFolder\ExperimentName\ExperimentName.xsld layout as Save.
                    var submittedFileName = acqXExperiment.ExperimentName + fileExtension;

                    LogToAuditTrailAndCommitAll(FileTrackingStatus.Completed, AuditTrailStrings.AxSubmitExperiment,
                        Path.Combine(acqXExperiment.StorageFolder, acqXExperiment.ExperimentName, submittedFileName));
                }
                else  // validation reported issues, let the user decide whether to submit anyway
                {
                    var userChoice = _messageBoxService.Show(validationErr, AppStrings.ApplicationTitle,
                        MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                    // Cancel ends without submitting and without an error message.
                    if (userChoice == MessageBoxResult.OK)
                    {
                        var jobId = await _experimentManager.SubmitExperiment(acqXExperiment);
                        if (string.IsNullOrWhiteSpace(jobId))
                        {
                            error = ErrorStrings.RunAcquireXSubmissionFalseError;
                        }
                    }
                }
            }
            catch (AggregateException ex)
            {
                // The web client extension flattens the AggregateException into one message.
                error = WebClientExceptionExtensions.FlattenWebClientException(ex);
            }
            catch (Brimerel.Xcalibur.Common.Models.Exceptions.XcsWebClientException ex) when (!ex.ResponseContent.Contains(ConstantStrings.Dash.ToString()))
            {
                // Only web client errors whose response text has no dash get this form; the rest
                // fall to the general catch. Example: a response of "Tray busy" in quotes becomes
                // Tray busy. on the line after the ADS error text.
                error = $"{ErrorStrings.RunAcquireXADSSubmissionError}{Environment.NewLine}{ex.ResponseContent.TrimEnd('\"').TrimStart('"')}.";
            }
            catch (Exception exception)
            {
                // Only the message is logged here; the user sees the generic submission error.
                _logger?.LogError(exception.Message);
                error = ErrorStrings.RunAcquireXSubmissionFalseError;
            }
            finally
            {
                // Runs on every exit path, so the buttons are enabled again after success, failure
                // or the early return.
                DisableAnalysisButtonCommands(false);
                if(!string.IsNullOrWhiteSpace(error))
                {
                    _logger?.LogError(error);
                    _messageBoxService?.Show(error, AppStrings.ApplicationTitle, MessageBoxButton.OK,
                    MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Supplies the page's first vial: the vial that follows an empty previous position on the
        /// selected or default tray.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private string GetNextAutoSamplerVial()
        {
            var trayName = string.IsNullOrWhiteSpace(SelectedTrayName) ? _autosamplerProvider.GetAutosamplerDefaultTrayName() : SelectedTrayName;
            return _autosamplerProvider.GetNextAutosamplerVial(string.Empty, trayName);
        }

        /// <summary>
        /// Loads the current instrument settings and copies them into the shared submission
        /// settings object returned to the page. When the instrument model is null, it uses empty
        /// arrays, an instrument with an empty name and Index -1, and false flags. The loaded model
        /// is kept in _currentExperimentSettingsModel so SaveSubmissionSettings can write it back
        /// at submit time.
        /// </summary>
        private async Task<AcquireXSubmissionSettings> GetAcquireXSubmissionSettings()
        {
            //  Get the latest instrument settings information
            _currentExperimentSettingsModel = await _experimentSettingsProvider.Load(_isLegacySettings).ConfigureAwait(false);

            var instrumentSettings = _currentExperimentSettingsModel.ExperimentInstrumentSettingsModel;

            _acquireXSubmissionSettings.ConfiguredDeviceInfos =
                instrumentSettings?.ConfiguredDeviceInfos.ToArray() ?? new DeviceDetailStatus[] { };

            foreach (var deviceDetailStatus in _acquireXSubmissionSettings.ConfiguredDeviceInfos)
            {
                //  ExperimentInstrumentSettingsModel serializable but not the ExecutingDeviceModel it contains - so remove ExecutingDeviceModel here
                deviceDetailStatus.AcqDeviceStatus = null;
            }

            _acquireXSubmissionSettings.AvailableInstrumentSettingsModels =
                instrumentSettings?.AvailableInstrumentSettingsModels.ToArray() ?? new InstrumentInUseModel[] { };

            _acquireXSubmissionSettings.SelectedStartInstrument = instrumentSettings?.SelectedStartInstrument ?? new InstrumentInUseModel { Name = string.Empty, Index = -1 };
            _acquireXSubmissionSettings.SelectedStartInstrumentName = _currentExperimentSettingsModel.SelectedStartInstrumentName ?? string.Empty;
            _acquireXSubmissionSettings.NewDevicesAvailable = instrumentSettings?.NewDevicesAvailable ?? false;
            _acquireXSubmissionSettings.MissingPreviousDevices = instrumentSettings?.UsedDevicesFailed ?? false;
            // CurrentUserName starts from the user name provider and is later replaced by the user
            // name from the last submitted settings.
            _acquireXSubmissionSettings.UserName = CurrentUserName;
            _acquireXSubmissionSettings.Priority = _currentExperimentSettingsModel.Priority;
            _acquireXSubmissionSettings.StartupInstrumentMethod = _currentExperimentSettingsModel.StartupInstrumentMethod;
            _acquireXSubmissionSettings.ShutdownInstrumentMethod = _currentExperimentSettingsModel.ShutdownInstrumentMethod;
            _acquireXSubmissionSettings.SystemPowerScheme = _currentExperimentSettingsModel.SystemPowerScheme;

            return _acquireXSubmissionSettings;
        }

        /// <summary>
        /// The page calls this directly, and Submit and ValidateXsldData call it for each
        /// injection.
        /// </summary>
        private bool ValidateVial(string vial)
        {
            // Vials are validated against the tray the user selected, or the default tray when none is selected.
            var trayName = string.IsNullOrWhiteSpace(SelectedTrayName) ? _autosamplerProvider.GetAutosamplerDefaultTrayName() : SelectedTrayName;
            return _autosamplerProvider.ValidateVial(vial, trayName, false);
        }
        
        /// <summary>
        /// Page events relayed by the data exchange proxy; these two handlers only change _isDirty.
        /// </summary>
        private void OnDataExchangeServiceOnClearGridDirty(object s, EventArgs e)
        {
            UnsetGridDirtyFlag();
        }

        private void OnDataExchangeServiceOnSetGridDirty(object s, EventArgs e)
        {
            SetGridDirtyFlag();
        }

        private void OnDataExchangeServiceOnSwitchToRoadMapView(object s, EventArgs e)
        {
            OpenRoadMapView();
        }

        /// <summary>
        /// Both the data exchange proxy and the dialog proxy route folder requests here; the chosen
        /// path is written into the event args.
        /// </summary>
        private void OnDataExchangeServiceOnGetSaveLocationFolderPath(object s, SaveLocationFolderArgs e)
        {
            e.FolderName = GetFolderPathSaveExperiment();
        }

        /// <summary>
        /// Both proxies route method-file requests here; the chosen path, or an empty string, is
        /// written into the event args.
        /// </summary>
        private void OnDataExchangeServiceOnGetMethodFilePath(object s, SaveLocationFolderArgs e)
        {
            e.FullPath = GetFullPathMethodFile();
        }

        private void SetGridDirtyFlag()
        {
            _isDirty = true;
        }

        private void UnsetGridDirtyFlag()
        {
            _isDirty = false;
        }

        /// <summary>
        /// Public counterpart of UnsetGridDirtyFlag for callers outside the view model.
        /// </summary>
        public void ClearDirtyFlag()
        {
            _isDirty = false;
        }
        /// <summary>
        /// No owner window is passed; the dialog shows a New Folder button, and its result is
        /// returned as is.
        /// </summary>
        private string GetFolderPathSaveExperiment()
        {
            System.Windows.Window window = null;
            return _fileDialogService.ShowSelectDirectoryDialog(window, new SelectDirectoryDialogOptions
            {
                IsNewFolderButtonShown = true
            });
        }

        /// <summary>
        /// Lets the user pick one .meth file; a selection is audited and returned, and a cancel
        /// gives an empty string.
        /// </summary>
        private string GetFullPathMethodFile()
        {
            var result = _fileDialogService.ShowFileOpenDialog(null, new FileOpenDialogOptions
            {
                DefaultExtension = "*.meth",
                Filter = "Instrument method file (.meth)|*.meth",
                Title = "Select instrument method",
                IsMultipleSelectionAllowed = false
            });

            if (result.Any())
            {
                _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.AxOpenedMethodFile, "", string.Format(AuditTrailStrings.AxMethodFileName, result[0]));
                return result[0];
            }

            return string.Empty;
        }
        /// <summary>
        /// Dims the application while the external method editor runs, then returns the method file
        /// the editor saved or an empty string. A returned file is audited as opened.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private string NewInstMethod(string methodFile)
        {

            using (_dimmerService.CreateDimmer())
            {
                string methodFileName = OpenMethod("InstSetup.exe");

                if (!string.IsNullOrWhiteSpace(methodFileName))
                {
                    _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.AxOpenedMethodFile, "", string.Format(AuditTrailStrings.AxMethodFileName, methodFileName));
                }

                return methodFileName;
            }
        }
        /// <summary>
        /// Detects whether the external program saved a method by comparing the editor's MRU file
        /// from the registry before and after LaunchAsModal returns. If the same path comes back
        /// with an unchanged write time, an empty string is returned; otherwise the later path is
        /// returned. Example: a.meth written at 10:00 before and 10:05 after returns a.meth, while
        /// an unchanged write time returns empty.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private string OpenMethod(string program)
        {
            string mruFileBefore = _legacyRegistryProvider.RetrieveInstEditorMruFile();

            var lastWriteBefore = DateTime.MinValue;
            if (!string.IsNullOrWhiteSpace(mruFileBefore) && File.Exists(mruFileBefore))
            {
                lastWriteBefore = File.GetLastWriteTime(mruFileBefore);
            }

            InvokeApp.LaunchAsModal(
                Path.Combine(_legacyRegistryProvider.GetHomePageAppPath(), program),
                "\"\"");

            var lastWriteAfter = DateTime.MinValue;
            string mruFileAfter = _legacyRegistryProvider.RetrieveInstEditorMruFile();
            if (!string.IsNullOrWhiteSpace(mruFileAfter) && File.Exists(mruFileAfter))
            {
                lastWriteAfter = File.GetLastWriteTime(mruFileAfter);
            }

            if (File.Exists(mruFileAfter) && mruFileBefore != null && mruFileBefore.Equals(mruFileAfter) && lastWriteBefore == lastWriteAfter)
            {
                return String.Empty;
            }

            return mruFileAfter;
        }
        /// <summary>
        /// Target of the page's SwitchToRoadMapView event.
        /// </summary>
        private void OpenRoadMapView()
        {
            _applicationController.ShowView(nameof(RoadMapViewModel));
        }
        /// <summary>
        /// Builds the page's recent-file list as number, space, path strings, for example 1
        /// D:\Data\Run1\Run1.xsld. Returns null rather than an empty array when the MRU list is
        /// empty, and skips entries without a path.
        /// </summary>
        private String[] GetMostRecentlyUsedSldxFiles()
        {
            //  NOTE: For a implementation-specific use case, AcquireX supports a 'single list' (vs. a MRU list)

            if (!(_recentIaExperiments.RecentFiles.Count > 0))
            {
                _logger?.LogInformation("RecentFiles.Count is 0");
                return null;
            }
            List<String> recentFilesList = new List<String>();
            foreach (MruHelper.RecentFile file in _recentIaExperiments.RecentFiles)
            {
                if (string.IsNullOrEmpty(file?.Filepath))
                {
                    _logger?.LogInformation("file or filepath is null or empty");
                    continue;
                }
                string entry = string.Format("{0} {1}", file.Number, file.Filepath);
                recentFilesList.Add(entry);
            }
            _logger?.LogInformation("GetMostRecentlyUsedSldxFiles returns");
            return recentFilesList.ToArray();
        }
        /// <summary>
        /// Returns the Pyco template choice stored by Save for the experiment type.
        /// </summary>
        private bool SelectPycoTemplate(string experimentType)
        {
            _logger?.LogInformation("Getting pyco algorithm status");
            return _pycoAlgo.GetStatus(experimentType);
        }
        /// <summary>
        /// Path of the most recent file, or null when the list is empty.
        /// </summary>
        private string GetMostRecentlyUsedSldxFile()
        {
            var result = _recentIaExperiments.RecentFiles.FirstOrDefault();
            return result?.Filepath;
        }
        /// <summary>
        /// On the first call, sets up every page bridge: the data exchange proxy with all the
        /// callbacks the page uses, the dialog, logger, file and hyperlink proxies, and the
        /// browser's loaded actions. Every call clears the dirty flag, but later calls change
        /// nothing else, including _browserService.
        /// </summary>
        public void SetBrowserService(IBrowserService browserService)
        {
            _isDirty = false;
            // only create once since switching the event subscriptions later won't happen if we re-create here.
            if (DataExchangeProxy == null)
            {
                DataExchangeProxy = new AcquireXExchangeProxy(browserService);
                DataExchangeProxy.SetSubmit(Submit);
                DataExchangeProxy.SwitchToRoadMapView += OnDataExchangeServiceOnSwitchToRoadMapView;
                DataExchangeProxy.SetGridDirty += OnDataExchangeServiceOnSetGridDirty;
                DataExchangeProxy.ClearGridDirty += OnDataExchangeServiceOnClearGridDirty;
                DataExchangeProxy.GetSaveLocationFolderPath += OnDataExchangeServiceOnGetSaveLocationFolderPath;
                DataExchangeProxy.GetMethodFilePath += OnDataExchangeServiceOnGetMethodFilePath;
                DataExchangeProxy.SetFirstVialPosition(GetNextAutoSamplerVial);
                DataExchangeProxy.SetInjectionVolumeDefault(_autosamplerProvider.GetInjectionVolumeDefault);
                DataExchangeProxy.SetInjectionVolumeLowLimit(_autosamplerProvider.GetInjectionVolumeLowLimit);
                DataExchangeProxy.SetInjectionVolumeHighLimit(_autosamplerProvider.GetInjectionVolumeHighLimit);
                DataExchangeProxy.SetValidateVial(ValidateVial);
                DataExchangeProxy.SetopenInstMethodEditor(NewInstMethod);
                DataExchangeProxy.SetIsGlobalAutoMsEnabled(method => IsGlobalAutoMsEnabled(method));
                DataExchangeProxy.SetIsMethodValid((method, needInclusion, needExclusion, isFragmentInjection) => IsMethodValid(method, needInclusion, needExclusion, isFragmentInjection));
                DataExchangeProxy.SetIsExclusionWindowValid((maxHours, method) => IsExclusionWindowValid(maxHours, method));
                DataExchangeProxy.SetAcquireXSubmissionSettingsFunc(GetAcquireXSubmissionSettings);
                DataExchangeProxy.SetRetrievePreferedIonsList(ReadPreferredIonsFromXml);
                DataExchangeProxy.SetGetMruSldxList(GetMostRecentlyUsedSldxFiles);
                DataExchangeProxy.SetNewAlgoStatus(SelectPycoTemplate);
                DataExchangeProxy.SetOpenExperimentFile(OpenExperimentFile);
                DataExchangeProxy.SetGetExperimentType(GetExperimentType);
                DataExchangeProxy.SetOpenHelpChangeInstruments(ChangeInstrumentsHelpCommandExecute);
                DataExchangeProxy.SetOpenHelpSubmitExperiment(AutoMsSubmitHelpCommandExecute);
                DataExchangeProxy.SetExperimentTemplatesGetter(GetExperimentTemplates);
                DataExchangeProxy.SetExportToCsv(ExportToCsv);
                DataExchangeProxy.SetImportFromCsv(ImportFromCsv);
                DataExchangeProxy.SetGetLatestExperimentSchemaVersion(GetLatestExperimentSchemaVersion);
                DataExchangeProxy.SetNextVialPosition(GetNextAutoSamplerVialPosition);
                DataExchangeProxy.SetSave(Save);
                DataExchangeProxy.SetValidateXsldData(ValidateXsldData);

                bool isAsync;
                // A missing or unparsable AcquireXAsynch setting leaves isAsync false; the value
                // configures the dialog and logger proxies.
                bool.TryParse(ConfigurationManager.AppSettings["AcquireXAsynch"], out isAsync);
                _logger?.LogInformation("AcquireXAsynch = " + isAsync.ToString());
                _dialogServices = new DialogServicesProxy(browserService, _messageBoxService,isAsync);
                _dialogServices.SetOpenExperimentFileBrowse(ExperimentBrowse);
                _dialogServices.SetOpenExperimentPathBrowse(ExperimentPathBrowse);
                _dialogServices.SetSaveAsExperimentFileBrowse(SaveAsExperimentBrowse);
                _dialogServices.GetSaveLocationFolderPath += OnDataExchangeServiceOnGetSaveLocationFolderPath;
                _dialogServices.GetMethodFilePath += OnDataExchangeServiceOnGetMethodFilePath;
                _dialogServices.SetFileFromBrowseDialog(SelectFileFromBrowseDialog);

                _loggerService = new LoggerServiceProxy(browserService, _logger,isAsync);
                // The file and hyperlink proxies are constructed with the browser service and not
                // kept in fields.
                _ = new FileServiceProxy(browserService, _logger, _messageBoxService);
                _ = new HyperLinkServiceProxy(browserService, _logger, _messageBoxService);
                BrowserServiceSet?.Invoke(this, EventArgs.Empty);
                _browserService = browserService;
                // Registered so OnBrowserLoadedActions can act on expander requests set before
                // navigation.
                _browserService.SetLoadedActions(OnBrowserLoadedActions);
            }
        }

        /// <summary>
        /// Runs on a thread-pool task. Each pending expander flag triggers its action and is then
        /// cleared; when both are set, the last-accessed experiment opens first and the browse
        /// dialog follows.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void OnBrowserLoadedActions()
        {
            Task.Factory.StartNew(() =>
            {
                if (_openMruFileOnExpanderClicked)
                {
                    ExpanderLastAccessedExperimentClicked();
                    _openMruFileOnExpanderClicked = false;
                }

                if (_browseExpanderClicked)
                {
                    ExpanderOpenExperimentClicked();
                    _browseExpanderClicked = false;
                }
            });
        }

        /// <summary>
        /// Opens the most recent file in the page without awaiting the result; mruFile is null when
        /// the list is empty.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void ExpanderLastAccessedExperimentClicked()
        {
            var mruFile = GetMostRecentlyUsedSldxFile();
            Task.Run(async () =>
            {
                return await DataExchangeProxy.OpenExperiment(mruFile);
            });
        }

        /// <summary>
        /// Shows the experiment open dialog and, if a file is picked, opens it in the page without
        /// awaiting.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void ExpanderOpenExperimentClicked()
        {
            var filename = SelectFileFromBrowseDialog();
            if (filename != null)
            {
                Task.Run(async () =>
                {
                    return await DataExchangeProxy.OpenExperiment(filename);
                });
            }
        }

        /// <summary>
        /// When either simulator check on the acquisition manager is true, the method file is not
        /// inspected and the result is true.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private bool IsGlobalAutoMsEnabled(string method)
        {
            return _acquisitionManager.IsMsSimulatorConfigured() || _acquisitionManager.IsSiiSimulationConfigured()
                                                                 || AcqXMethodValidator.IsGlobalAutoMsEnabled(method, _supportedDevice, _logger);
        }

        /// <summary>
        /// Uses the same simulator bypass as IsGlobalAutoMsEnabled; otherwise the inclusion,
        /// exclusion and fragment-injection flags are passed to the validator with the supported
        /// device.
        /// </summary>
        private bool IsMethodValid(string method, bool needInclusion, bool needExclusion, bool isFragmentInjection)
        {
            return _acquisitionManager.IsMsSimulatorConfigured() || _acquisitionManager.IsSiiSimulationConfigured()
                                                                 || AcqXMethodValidator.IsMethodValid(method, needInclusion, needExclusion, 
                                                                     isFragmentInjection, _supportedDevice, _logger);
        }

        /// <summary>
        /// Checks an exclusion window of the given hours against the method for the supported
        /// device; no simulator bypass applies here.
        /// </summary>
        private bool IsExclusionWindowValid(double value, string method)
        {
            return AcqXMethodValidator.IsExclusionWindowValid(value, method, _supportedDevice);
        }

        /// <summary>
        /// Takes an MRU entry of the form number, space, path and returns the experiment type of
        /// that file. Splitting into at most two parts keeps spaces in the path, so 1 D:\My
        /// Data\Run1.xsld gives D:\My Data\Run1.xsld. An entry without a space returns
        /// BackgroundExclusion, and a file that fails to open returns null.
        /// </summary>
        private string GetExperimentType(string experimentFilePathWithIndex)
        {
            var experimentFilePath = experimentFilePathWithIndex.Split(new[] {' '}, 2);
            if (experimentFilePath.Length > 1)
            {
                try
                {
                    var acqXExperiment = _xsldHelper.OpenFileToLatestSchema(experimentFilePath[1]);
                    return acqXExperiment?.ExperimentType.ToString();
                }
                catch (Exception e)
                {
                    _logger.LogError(nameof(GetExperimentType), e);
                    return null;
                }
            }
            return "BackgroundExclusion";
        }

        /// <summary>
        /// Templates come from the experiment and shared folders for the current study, with the
        /// workflow template chosen by GetWorkflowTemplateName.
        /// </summary>
        private Tuple<string[], string[]> GetExperimentTemplates()
        {
            _logger.LogInformation("GetExperimentTemplates() called");
            return _xsldFileManager.GetExperimentTemplates(ExperimentFolderPath, SharedFolderPath, _currentStudyName, GetWorkflowTemplateName(_currentStudyName));
        }
        
        /// <summary>
        /// Schema version string from XsldHelper, handed to the page.
        /// </summary>
        private string GetLatestExperimentSchemaVersion()
        {
            return _xsldHelper.GetLatestExperimentSchemaVersion();
        }
        
        /// <summary>
        /// Next vial after prevVial on the selected tray, or on the default tray when none is
        /// selected.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private string GetNextAutoSamplerVialPosition(string prevVial)
        {
            var trayName = string.IsNullOrWhiteSpace(SelectedTrayName) ? _autosamplerProvider.GetAutosamplerDefaultTrayName() : SelectedTrayName;
            return _autosamplerProvider.GetNextAutosamplerVial(prevVial, trayName);
        }

        /// <summary>
        /// For the AcquireX study, reads the workflow template from app settings and uses Acqx.wfdt
        /// when the setting is blank; other studies use Gsh.wfdt. Example: study AcquireX with no
        /// setting gives Acqx.wfdt.
        /// </summary>
        private static string GetWorkflowTemplateName(string studyName)
        {
            var defaultWorkflowTemplate = "Gsh.wfdt";
            if (studyName == ViewTemplates.AcquireX)
            {
                defaultWorkflowTemplate = ConfigurationManager.AppSettings[ViewTemplates.AcqxWfTemplate];
            }

            if (string.IsNullOrWhiteSpace(defaultWorkflowTemplate))
            {
                defaultWorkflowTemplate = "Acqx.wfdt";
            }

            return defaultWorkflowTemplate;
        }

        private static void UnsubscribeAndDisposeDataExchangeService()
        {
        }

        /// <summary>
        /// Looks for the ion definitions under ProgramData first, using the last folder name of the
        /// installed path, and then next to the assembly. Returns null when neither file is read
        /// because the assembly folder cannot be found.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private string[] ReadPreferredIonsFromXml()
        {
            _logger.LogInformation("ReadPreferredIonsFromXml() called");
            var installedFolderName = Path.GetFileName(_legacyRegistryProvider.GetCompoundDiscovererInstalledFolder());
            string windowsPath =
                string.Format(FolderProgramDataBrimerel, installedFolderName);
            string[] approvedPreferredList = null;
            if (File.Exists(windowsPath))
            {
                _logger.LogInformation("ReadPreferredIonsFromXml() called - {0}", windowsPath);
                approvedPreferredList = ReadPreferredIonsFromXml(windowsPath);
            }
            else
            {
                // Main file and resources for xcalNG.AcquisitionConsole can be found next to our DLL
                string appRoot = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (appRoot != null)
                {
                    string file = Path.Combine(appRoot, PreferredIonsXml);
                    _logger.LogInformation("ReadPreferredIonsFromXml() called - {0}", file);
                    approvedPreferredList = ReadPreferredIonsFromXml(file);
                }
            }
            return approvedPreferredList;
        }

        /// <summary>
        /// Builds labels such as [M+2H]+2 by summing adduct charges read from the file. The three
        /// built-in ions come first, followed by the distinct AbstractIon values from the file. A
        /// parse error, or an adduct missing from the file, is logged and ends the loop, and the
        /// labels built so far are returned; a missing file returns an empty array.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private string[] ReadPreferredIonsFromXml(string useFile)
        {
            //[M + H] +1
            //[M - H] -1
            //[M + 2H]2 + 2
            //[M + 2H]++ +2
            //[M + 3H]3 + 3
            //[M + 3H]+++ +3
            //try to get from XML file
            List<string> preferredList = new List<string>();

            if (File.Exists(useFile))
            {
                _logger.LogInformation("ReadPreferredIonsFromXml(string useFile) called - file {0} exists", useFile);
                try
                {
                    IEnumerable<string> abstractIons = new[] { "M+H", "M-H", "M+NH4" }.Concat(XDocument.Load(useFile)
                        .Descendants("AbstractIon").Select(x => x.Value)).ToArray().Distinct();

                    IEnumerable<(string name, string charge)> adductsCharges = XDocument.Load(useFile)
                        .Descendants("Adduct")
                        .Select( adduct => (name:adduct.Elements("Name").First().Value,
                            charge:adduct.Elements("Charge").First().Value));

                    foreach (var abstractIon in abstractIons)
                    {
                        // Example: M+2H splits to M, +, 2H, where 2H means two of adduct H, so
                        // with H listed at charge 1 the total is +2. M-H sets the sign to -1,
                        // giving a charge of -1.
                        var adductCharges = Regex.Split(abstractIon, @"(\+|-)"); //split elements of "M+2H" into: M,+,2,H
                        int charge = 0;
                        int sign = 1;
                        // Index 0 holds the molecule M and is skipped; each sign token sets the
                        // sign for the adduct that follows.
                        for (int i = 1; i < adductCharges.Length; i++)
                        {
                            string element = adductCharges[i];
                            if (element == "-")
                                sign = -1;
                            else if (element == "+")
                                sign = 1;
                            else if (!Regex.IsMatch(element,"^\\d"))
                            {
                                var charges = adductsCharges.Where(name => name.name == element).Select(adductAndCharge => adductAndCharge.charge);
                                charge += Convert.ToInt32(charges.First())* sign;
                            }
                            else
                            {
                                // Strips digits and dashes to get the adduct name and reads the
                                // leading digits as its count.
                                string adductName = Regex.Replace(element, "[\\d-]", string.Empty);
                                int adductCount = Convert.ToInt32(Regex.Match(element, "^\\d+").ToString());
                                var charges = adductsCharges.Where(name => name.name == adductName).Select(adductAndCharge => adductAndCharge.charge);
                                charge += Convert.ToInt32(charges.First())* adductCount* sign;
                            }
                        }
                        
                        // Positive totals get an explicit plus sign; negative totals already carry
                        // a minus, and zero is written as 0.
                        var correctSign = charge > 0 ? "+" + charge.ToString() : charge.ToString();
                        preferredList.Add("[" + abstractIon + "]" + correctSign);
                    }
                    _logger.LogInformation("Preferred ions count - {0}", preferredList.Count);
                }
                catch (Exception ex)
                {
                    _logger.LogError("Error reading preferred ions from {0} - {1}", useFile, ex);
                }
            }
            return preferredList.ToArray();
        }

        /// <summary>
        /// Opens a save dialog that adds the .xsld extension and confirms overwriting; the dialog's
        /// result is returned.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private string SaveAsExperimentBrowse()
        {
            System.Windows.Window window = null;
            var filename = _fileDialogService.ShowFileSaveDialog(window, new FileSaveDialogOptions
            {
                Title = "Save As AcquireX Experiment",
                AddExtension = true,
                DefaultExtension = ".xsld",
                OverwritePrompt = true
            });
            return filename;
        }
        /// <summary>
        /// Returns the picked experiment path, or an empty string when the dialog is cancelled;
        /// nothing is opened or audited.
        /// </summary>
        public string ExperimentPathBrowse()
        {
            var filename = SelectFileFromBrowseDialog();
            if (!string.IsNullOrEmpty(filename) && filename.Length > 0)
            {
                return filename;
            }

            return string.Empty;
        }
        /// <summary>
        /// Opens a picked experiment for the page. The path goes into the MRU list before loading,
        /// and the file is upgraded to the latest schema. Its tray becomes the selected tray, the
        /// open is audited, and the upgraded experiment is returned as serialized text. A cancel or
        /// a load error returns an empty string.
        /// </summary>
        public String ExperimentBrowse()
        {
            var filename = SelectFileFromBrowseDialog();

            if (!string.IsNullOrEmpty(filename) && filename.Length > 0)
            {
                _recentIaExperiments.InsertFile(filename);

                try
                {
                    var acqXExperiment = _xsldHelper.OpenFileToLatestSchema(filename);
                    SelectedTrayName = acqXExperiment.SelectedTrayName;

                    var experimentTypeString = GetExperimentStringForAudit(acqXExperiment.ExperimentType);
                    var auditLog = String.Format(AuditTrailStrings.AxOpenedExperiment, experimentTypeString);
                    _auditTrailManager.LogEventRecordAndCommit(auditLog, "", String.Format(AuditTrailStrings.FileNameComment, filename));

                    return _xsldHelper.Serialize(acqXExperiment);
                }
                catch (Exception e)
                {
                    _logger.LogError(nameof(ExperimentBrowse), e);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Single .xsld selection; returns null when nothing was chosen, whereas
        /// ExperimentPathBrowse turns that into an empty string.
        /// </summary>
        private string SelectFileFromBrowseDialog()
        {
            System.Windows.Window window = null;
            var result = _fileDialogService.ShowFileOpenDialog(window, new FileOpenDialogOptions
            {
                DefaultExtension = "*.xsld",
                Filter = "Experiment file (.xsld)|*.xsld",
                Title = "Select Experiment",
                IsMultipleSelectionAllowed = false
            });

            if (result.Any())
            {
                return result[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same steps as ExperimentBrowse for a path supplied by the page, except that the MRU
        /// entry is added only after the file loads, so a file that fails to open is not listed.
        /// </summary>
        private string OpenExperimentFile(string filePath)
        {
            try
            {
                var acqXExperiment = _xsldHelper.OpenFileToLatestSchema(filePath);

                // Added MRU (recently used) for iA experiments here
                _recentIaExperiments.InsertFile(filePath);

                var experimentTypeString = GetExperimentStringForAudit(acqXExperiment.ExperimentType);
                var auditLog = String.Format(AuditTrailStrings.AxOpenedExperiment, experimentTypeString);
                _auditTrailManager.LogEventRecordAndCommit(auditLog, "", String.Format(AuditTrailStrings.FileNameComment, filePath));

                SelectedTrayName = acqXExperiment.SelectedTrayName;

                return _xsldHelper.Serialize(acqXExperiment);
            }
            catch (Exception e)
            {
                _logger.LogError(nameof(OpenExperimentFile), e);
            }

            return string.Empty;
        }

        /// <summary>
        /// Copies the submitted settings into the loaded settings model and writes it through the
        /// provider; does nothing if GetAcquireXSubmissionSettings has not run. The chained
        /// assignment also updates CurrentUserName, so the next settings request reports this user.
        /// </summary>
        private void SaveSubmissionSettings(InstrumentInUseModel[] availableInstrumentSettingsModels, AcquisitionSettings experimentSettings)
        {
            if (_currentExperimentSettingsModel != null)
            {
                _currentExperimentSettingsModel.UserName = CurrentUserName = experimentSettings.UserName;
                _currentExperimentSettingsModel.InstrumentInUseModels = availableInstrumentSettingsModels;
                _currentExperimentSettingsModel.SelectedStartInstrumentName = experimentSettings.SelectedStartInstrumentName;
                _currentExperimentSettingsModel.StartupInstrumentMethod = experimentSettings.StartupInstrumentMethod;
                _currentExperimentSettingsModel.ShutdownInstrumentMethod = experimentSettings.ShutdownInstrumentMethod;
                _currentExperimentSettingsModel.Priority = experimentSettings.Priority;
                _currentExperimentSettingsModel.SystemPowerScheme = experimentSettings.SystemPowerScheme;
                _currentExperimentSettingsModel.IsAutosamplerInUse = experimentSettings.IsAutosamplerInUse;
                _currentExperimentSettingsModel.NamedInstConfgSelectedIndex =
                    experimentSettings.NamedInstConfgSelectedIndex;

                _experimentSettingsProvider.Write(_currentExperimentSettingsModel, _isLegacySettings);
            }
        }

        /// <summary>
        /// Exports the page's experiment JSON to a CSV file through the Excel export manager and
        /// returns that manager's message; the export is audited only when the message is
        /// ExportSuccess. Blank JSON or a cancelled dialog returns an empty string, and an
        /// exception returns the default export error.
        /// </summary>
        public string ExportToCsv(string expName, string jsonData)
        {
            if (string.IsNullOrWhiteSpace(jsonData))
            {
                return string.Empty;
            }
            
            try
            {
                // The default name is name_date_time with slashes and colons removed; a time of
                // 14:05:09 becomes 140509, and the date part follows the current culture's short
                // date format.
                string defaultFileName = $"{expName}_{DateTime.Now.ToShortDateString().Replace("/", string.Empty)}_{DateTime.Now.ToString("HH:mm:ss").Replace(" ", string.Empty).Replace(":", string.Empty)}"; 
                var exportFile = _fileDialogService.ShowFileSaveDialog(null, new FileSaveDialogOptions
                {
                    CheckPathExists = true,
                    AddExtension = true,
                    Title = "Export",
                    DefaultExtension = "*.csv",
                    FileName = defaultFileName,
                    OverwritePrompt = true,
                    Filter = "CSV File(.csv) | *.csv"
                });

                if (string.IsNullOrEmpty(exportFile) || exportFile.Length == 0)
                {
                    return string.Empty;
                }
		
                // An existing file is not overwritten: the date and time suffix is appended again,
                // so Run1.csv becomes Run1_<date>_140509.csv in the same folder.
                if (File.Exists(exportFile))
                {
                    var tempName = Path.GetFileNameWithoutExtension(exportFile);
                    var newExpName = $"{tempName}_{DateTime.Now.ToShortDateString().Replace("/", string.Empty)}_{DateTime.Now.ToString("HH:mm:ss").Replace(" ", string.Empty).Replace(":", string.Empty)}"; 
                    exportFile = Path.Combine(Path.GetDirectoryName(exportFile) ?? string.Empty,
                        newExpName + Path.GetExtension(exportFile));
                }

                var experiment = JsonConvert.DeserializeObject<AcquireXExperiment>(jsonData);
                if (experiment == null)
                {
                    return ErrorStrings.AcqxExport_DefaultExportError;
                }

                var returnMsg = _exportImportFactory.GetAcquireXExportManager(ExportFormat.Excel).ExportExperiment(exportFile, experiment);
                if (returnMsg.Equals("ExportSuccess"))
                {
                    _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.AxExportExperiment, "", String.Format(AuditTrailStrings.FileNameComment, exportFile));
                }
                return returnMsg;
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, LogCategory.Error);
                return ErrorStrings.AcqxExport_DefaultExportError;
            }
        }

        /// <summary>
        /// Imports a CSV for the given experiment type and returns the experiment as camelCase
        /// JSON, or a camelCase error object with errorMessage. A blank type returns the default
        /// import error, and a cancelled dialog returns an empty string.
        /// </summary>
        public string ImportFromCsv(string experimentType)
        {
            if (string.IsNullOrEmpty(experimentType))
            {
                return JsonConvert.SerializeObject(
                    new AcquireXErrorModel {ErrorMessage = ErrorStrings.AcqxImport_DefaultImportError},
                    new JsonSerializerSettings
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    });
            }

            var experimentJsonString = string.Empty;
            var filenameArray = _fileDialogService.ShowFileOpenDialog(null, new FileOpenDialogOptions
            {
                CheckPathExists = true,
                CheckFileExists = true,
                IsMultipleSelectionAllowed = false,
                Filter = "CSV File(.csv) | *.csv"
            });

            var filename = filenameArray.FirstOrDefault();

            if (filenameArray.Any() && filename != null && !string.IsNullOrWhiteSpace(filename))
            {
                var exportImportWorker = _exportImportFactory.GetAcquireXExportManager(ExportFormat.Excel);
                try
                {
                    // If the type text does not parse, expType keeps the enum's default value.
                    Enum.TryParse(experimentType, out AcquireXExperimentType expType);
                    var experiment = exportImportWorker.ImportExperiment(expType, filename, out var returnMsg);
                    // A non-empty returnMsg is treated as an error even when an experiment came
                    // back.
                    if (experiment != null && string.IsNullOrEmpty(returnMsg))
                    {
                        experimentJsonString = JsonConvert.SerializeObject(experiment,
                            new JsonSerializerSettings
                            {
                                ContractResolver = new CamelCasePropertyNamesContractResolver()
                            });
                        _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.AxImportExperiment, "",
                            String.Format(AuditTrailStrings.FileNameComment, filename));
                    }
                    else
                    {
                        experimentJsonString =
                            JsonConvert.SerializeObject(
                                new AcquireXErrorModel
                                {
                                    ErrorMessage = returnMsg
                                },
                                new JsonSerializerSettings
                                {
                                    ContractResolver =
                                        new CamelCasePropertyNamesContractResolver()
                                });
                    }
                }
                catch (Exception e)
                {
                    _logger.Log(e.Message, LogCategory.Error);

                    experimentJsonString =
                        JsonConvert.SerializeObject(new AcquireXErrorModel {ErrorMessage = e.Message},
                            new JsonSerializerSettings
                            {
                                ContractResolver = new CamelCasePropertyNamesContractResolver()
                            });
                }
                
            }

            return experimentJsonString;
        }

        /// <summary>
        /// Checks the page's experiment, first the group methods and then each injection vial.
        /// BackgroundExclusion and IPE check the MSn template with needExclusion and DeepScan with
        /// needInclusion, while IPE passes isFragmentInjection for both files. All three flags must
        /// be true, so with no checked groups or no injections the result is false.
        /// </summary>
        private bool ValidateXsldData(string jsonExperiment)
        {
            var acqXExperiment = _xsldHelper.DeserializeLatestSchemaString(jsonExperiment);
            var fullscanMethodValid = false;
            var msnMethodValid = false;
            var vialsValid = false;
            // Every group with both method files present must be valid; the first invalid one
            // ends the check; groups with a missing file are skipped.
            foreach (var groupParameters in acqXExperiment.GroupParametersDictionary.Values)
            {
                if (File.Exists(groupParameters.FullScanMethod) && File.Exists(groupParameters.MsnTemplateMethod))
                {
                    switch (acqXExperiment.ExperimentType)
                    {
                        case AcquireXExperimentType.BackgroundExclusion:
                            fullscanMethodValid = IsMethodValid(groupParameters.FullScanMethod, false, false, false);
                            msnMethodValid = IsMethodValid(groupParameters.MsnTemplateMethod, false, true, false);
                            break;
                        case AcquireXExperimentType.MixedMode:
                            fullscanMethodValid = IsMethodValid(groupParameters.FullScanMethod, false, false, false);
                            msnMethodValid = IsMethodValid(groupParameters.MsnTemplateMethod, false, false, false);
                            break;
                        case AcquireXExperimentType.IPE:
                            fullscanMethodValid = IsMethodValid(groupParameters.FullScanMethod, false, false, true);
                            msnMethodValid = IsMethodValid(groupParameters.MsnTemplateMethod, false, true, true);
                            break;
                        case AcquireXExperimentType.DeepScan:
                            fullscanMethodValid = IsMethodValid(groupParameters.FullScanMethod, false, false, false);
                            msnMethodValid = IsMethodValid(groupParameters.MsnTemplateMethod, true, false, false);
                            break;
                    }
                    if (!fullscanMethodValid || !msnMethodValid)
                    {
                        break;
                    }
                }
            }

            // The loop stops at the first invalid vial, and vialsValid keeps the last result
            // checked.
            foreach (var injection in acqXExperiment.Injections)
            {
                vialsValid = ValidateVial(injection.VialPosition);
                if (!vialsValid)
                {
                    break;
                }
            }
            return fullscanMethodValid & msnMethodValid & vialsValid;

        }

        /// <summary>
        /// Acts only on the reload command aimed at this module: the page returns home and any
        /// pending MRU open is cancelled.
        /// </summary>
        private void ApplicationControllerModuleCommandInvoked(object sender, ModuleCommandInvokedArgs e)
        {

            // Could take place when returning to iA view via AcquireXViewModel
            if (e.ModuleName == nameof(AcquireXViewModel)
                && e.CommandName == HomePageConstants.ReloadAcquireXHomeCommand)
            {
                _browserService?.Navigate(_orgHomeSource);
                _openMruFileOnExpanderClicked = false;
            }
        }

        /// <summary>
        /// Maps the experiment type to its audit label; a type without a case gives an empty
        /// string.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private string GetExperimentStringForAudit(AcquireXExperimentType expType)
        {
            switch (expType)
            {
                case AcquireXExperimentType.BackgroundExclusion:
                    return AuditTrailStrings.AxBackgroundExclusion;
                case AcquireXExperimentType.MixedMode:
                    return AuditTrailStrings.AxMixedMode;
                case AcquireXExperimentType.IPE:
                    return AuditTrailStrings.AxIPE;
                case AcquireXExperimentType.DeepScan:
                    return AuditTrailStrings.AxDeepScan;
                case AcquireXExperimentType.ADS:
                    return AuditTrailStrings.AxADS;
                default: 
                    return string.Empty;
            }
         }
    }
}
