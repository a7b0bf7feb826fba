/*
 * Backs the sequence setup screen by gathering injected services, wrapping the commands of the
 * sequence editor and acquisition proxy controller alongside its own relay commands, and exposing
 * them through menus, a toolbar and a context menu. The constructor stores every dependency,
 * creates the commands, builds the context menu, then subscribes to editor, LcPanel, application
 * controller and sequence view controller events. Dispose removes those same subscriptions. The
 * CreateMenu and CreateToolbar overrides assemble groups in a fixed sequence: permission checks
 * decide which guarded items are visible, and the EquilibrateLc and method management Gh
 * controllers add items of their own. Save and SaveByGhSourceChange ask the user in a dialog
 * before delegating to the save commands.
 */
namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel.Composition;
  using System.IO;
  using System.Timers;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Threading;

  using BrimerelFisher.CommonCore.Data.Business;
  using BrimerelFisher.UXLibrary.Common;
  using BrimerelFisher.UXLibrary.Common.Logging;
  using BrimerelFisher.UXLibrary.Common.Services;
  using BrimerelFisher.Xcalibur.AppLibrary.Control;
  using BrimerelFisher.Xcalibur.AppLibrary.Control.Commands;
  using BrimerelFisher.Xcalibur.AppLibrary.Control.Dialogs.File;
  using BrimerelFisher.Xcalibur.Framework.Common;
  using BrimerelFisher.Xcalibur.Framework.UI;
  using BrimerelFisher.Xcalibur.Framework.UI.Helps;
  using BrimerelFisher.Xcalibur.Framework.UI.Menu;
  using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
  using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
  using BrimerelFisher.Xcalibur.Gateshead.Contracts;
  using BrimerelFisher.Xcalibur.Gateshead.Contracts.InvokeSpecification;
  using BrimerelFisher.Xcalibur.Gateshead.ViewModels.EquilibrateLC;
  using BrimerelFisher.Xcalibur.HomePage.Constants;
  using BrimerelFisher.Xcalibur.HomePage.Interfaces;
  using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
  using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
  using BrimerelFisher.Xcalibur.AcquireX.Contracts;
  using BrimerelFisher.Xcalibur.HomePage.Utilities;
  using BrimerelFisher.Xcalibur.Localization;
  using BrimerelFisher.Xcalibur.MethodManagement.Contracts.Controllers;
  using BrimerelFisher.Xcalibur.MethodManagement.Contracts.ViewModels;
  using BrimerelFisher.Xcalibur.Sequence.Data;
  using BrimerelFisher.Xcalibur.Sequence.Processing.FileOperation.Exceptions;
  using BrimerelFisher.Xcalibur.Sequence.ViewModels;
  using BrimerelFisher.Xcalibur.Service.Contract;
  using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
  using BrimerelFisher.Xcalibur.Service.Contract.Vial;
  using AppStrings = BrimerelFisher.Xcalibur.Localization.AppStrings;
  using DialogStrings = BrimerelFisher.Xcalibur.Localization.DialogStrings;
  using IFileSystemDialogService = BrimerelFisher.UXLibrary.Common.Services.IFileSystemDialogService;
  using LogStrings = BrimerelFisher.Xcalibur.Localization.LogStrings;

  /// <summary>
  ///   ViewModel that provides the sequence control.
  /// </summary>
  [Export]
  [Export( typeof( ViewModelBase ) )]
  [ViewMetaData( ViewNames.SequenceSetupView, ViewDisplayNameKey, 1,
    RegularImageSource, LargeImageSource )]
  internal partial class SequenceViewModel : ProvideCommandsViewModelBase, ISavable, IGhSavable,
                                            IUseTrayName
  {
    #region Constants

    /// <summary>
    /// Icon paths consumed by the ViewMetaData attribute on the class; they must be constants
    /// because attribute arguments only accept compile-time values.
    /// </summary>
    private const string LargeImageSource = "/Resources/Images/Toolbar_SequenceEditorView_Large.png";

    private const string RegularImageSource = "/Resources/Images/Toolbar_SequenceEditorView.png";

    /// <summary>
    /// A resource key rather than display text, handed to ViewMetaData so the menu label can be
    /// looked up for the view.
    /// </summary>
    private const string ViewDisplayNameKey = "View_SequenceSetupView_MenuLabel";

    /// <summary>
    /// Order values bracketing the MRU entries of a menu. The start value 160 is also reused as the
    /// Order of the save-with-validation-errors item in BuildActionMenu, which puts that item after
    /// the entries ordered 10 to 16.
    /// </summary>
    private const int MruMenuEndSeparatorOrder = 170;

    private const int MruMenuStartSeparatorOrder = 160;
    
    private const int DefaultTimeOut = 6000;

    /// <summary>
    /// Each user label constant matches an entry in ColumnNames, for example UserLabel1 at index 14
    /// and UserLabel5 at index 18.
    /// </summary>
    private const string UserLabel1 = "UserLabel1";

    private const string UserLabel2 = "UserLabel2";

    private const string UserLabel3 = "UserLabel3";

    private const string UserLabel4 = "UserLabel4";

    private const string UserLabel5 = "UserLabel5";

    /// <summary>
    /// Shared with ColumnNames, where it sits at index 4, so both refer to the instrument method
    /// column by the same text.
    /// </summary>
    private const string InstrumentMethodColumnName = "InstMeth";

    /// <summary>
    /// Composite format string with a single placeholder, so string.Format with one argument such
    /// as a bracket type name yields "Bracket Type=" followed by that name.
    /// </summary>
    private const string CsvBracketType = "Bracket Type={0}";

    /// <summary>
    /// Positions index into both ColumnNames and CsvColumnLabels. Index 6 is "CalibrationFile" in
    /// the first array and "Calibration File" in the second.
    /// </summary>
    private const int CalibrationFilePosition = 6;

    /// <summary>
    /// Positions 14 to 18 are consecutive, so the five user labels occupy one contiguous run:
    /// ColumnNames[14] is "UserLabel1" and CsvColumnLabels[18] is "User Label5".
    /// </summary>
    private const int UserLabel1Position = 14;

    private const int UserLabel2Position = 15;

    private const int UserLabel3Position = 16;

    private const int UserLabel4Position = 17;

    private const int UserLabel5Position = 18;

    /// <summary>
    /// Key text with its trailing equals sign included, to be used together with
    /// CapabilityDelimiter for the capability entry of the sequence CSV text.
    /// </summary>
    private const string SequenceCapabilityCsvKeyString = "Sequence Capabilites=";

    private const string CapabilityDelimiter = "&&";
    #endregion

    #region Fields

    /// <summary>
    /// Available and displayed column labels and names, plus displayed widths, describe the column
    /// arrangement. The constructor creates all of them empty.
    /// </summary>
    private readonly ObservableCollection<string> _availableColumnLabels;

    private readonly ObservableCollection<string> _displayedColumnLabels;

    /// <summary>
    /// A plain List rather than an ObservableCollection, so changing widths raises no
    /// collection-change notification.
    /// </summary>
    private readonly List<int> _displayedColumnWidths;

    private readonly ObservableCollection<string> _displayedColumnNames;

    private readonly ObservableCollection<string> _availableColumnNames;

    /// <summary>
    /// Answers IsControlVisible for numeric control ids, and it gates the Save, run, batch
    /// reprocess and analysis items in the toolbar and Action menu.
    /// </summary>
    private readonly IAccessPermissionCheck _accessPermissionCheck;

    private readonly IAcquisitionController _acquisitionController;

    private readonly IAcquisitionProxyController _acquisitionProxyController;

    private readonly IAutosamplerProvider _autosamplerProvider;

    private readonly ISequenceViewController _sequenceViewController;

    private readonly IApplicationController _applicationController;

    private readonly IModalDialogService _dialogService;

    private readonly IExperimentManager _experimentManager;

    private readonly FileSummaryDialogViewModel _fileSummaryDialogViewModel;

    private readonly IMessageBoxService _messageBoxService;

    private readonly IFileSystemDialogService _fileDialogService;

    private readonly IPrintSequenceService _printSequenceService;

    private readonly IAuditTrailManager _auditTrailManager;

    /// <summary>
    /// Created in the constructor with the default registry key for SLD files, so the recent-file
    /// list is read from and written to that key.
    /// </summary>
    private readonly MruHelper _recentFileList;

    private readonly ISequenceDataValidator _sequenceDataValidator;

    private readonly IProcessingMethodProvider _processingMethodProvider;

    private readonly ISequenceManager _sequenceManager;

    private readonly ISequenceProvider _sequenceProvider;

    private readonly IShowHelpService _showHelpService;

    private readonly IViewModelFactory _viewModelFactory;

    private readonly ILegacyRegistryProvider _legacyRegistryProvider;

    private readonly ILogger _logger;

    /// <summary>
    /// Internal names of the 21 grid columns. They line up position by position with
    /// CsvColumnLabels, so index i in one array names the same column as index i in the other;
    /// index 20 is "SampleName" and "Sample Name".
    /// </summary>
    private string[] ColumnNames = { "SampleType", "FileName", "SampleId", "Path", InstrumentMethodColumnName, "ProcMeth", "CalibrationFile", "Position", "InjVol", "Level",
        "SampleWeight", "SampleVolume", "IstdAmount", "DilutionFactor", "UserLabel1", "UserLabel2", "UserLabel3", "UserLabel4", "UserLabel5", "Comment", "SampleName" };

    /// <summary>
    /// Human-readable CSV header labels that follow the same order as ColumnNames. Inserting or
    /// moving an entry in only one array shifts every later position constant out of line with the
    /// other array.
    /// </summary>
    private string[] CsvColumnLabels =
    {
      "Sample Type", "File Name", "Sample ID", "Path", "Instrument Method", "Processing Method",
      "Calibration File", "Position", "Inj Vol", "Level", "Sample Weight", "Sample Volume", "ISTD Corr Amt",
      "Dilution Factor", "User Label1", "User Label2", "User Label3", "User Label4", "User Label5", "Comment", "Sample Name"
    };

    /// <summary>
    /// Attached to the undo toolbar item in CreateToolbar as its tooltip opening and closing
    /// commands.
    /// </summary>
    private readonly ICommand _undoTooltipOpeningCommand;

    private readonly ICommand _undoTooltipClosingCommand;

    /// <summary>
    /// The import and export dialogs come from the view model factory. Only the import one is given
    /// IsImport = true in the constructor.
    /// </summary>
    private readonly ImportExportSequenceDialogViewModel _importSequenceDialogViewModel;

    private readonly ImportExportSequenceDialogViewModel _exportSequenceDialogViewModel;

    private readonly UserLabelsViewModel _userLabelsViewModel;

    private readonly IDataProcessingManager _dataProcessingManager;

    /// <summary>
    /// Captured from Application.Current during construction and null when there is no running
    /// application. Calls made through ?.Invoke then do nothing, so pause state updates are
    /// dropped.
    /// </summary>
    private readonly Dispatcher _dispatcher;

    /// <summary>
    /// A ConcurrentDictionary allows concurrent reads and writes without an external lock. It
    /// starts empty.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _usedValidVials;

    private readonly IExtraColumnValueProvider _extraColumnValueProvider;

    private readonly ICapabilityManager _capabilityManager;

    private readonly IGhCardController _gatesHeadCardController;

    private readonly IGhSequenceController _gatesHeadViewController;

    private readonly IMethodManagementGhController _methodManagementGhController;

    private readonly IEquilibrateLcController _equilibrateLcController;

    private readonly IEquilibrateManager _equilibrateManager;

    private string _lcPanelInstrumentMethod;

    private ISequenceData _currentSequence;

    private MenuCommandItem _pasteMenuItem;

    private MenuCommandItem _browseMenuItem;

    private MenuCommandItem _openMethodFileMenuItem;

    private MenuSeparatorItem _browseSeparatorMenuItem;

    private MenuSeparatorItem _clearSeparatorMenuItem;

    /// <summary>
    /// Kept in a field, together with its default label below, so the undo button and its text can
    /// be reached after CreateToolbar has returned.
    /// </summary>
    private ToolBarCommandItem _undoToolBarItem;

    private string _undoToolBarItemDisplayName;

    private bool _skipAuditing;

    /// <summary>
    /// Tracks whether the tray name has changed. The field next to it marks the time while Gh rows
    /// are being initialised.
    /// </summary>
    private bool _isTrayNameDirty;
    private bool _isGatesHeadRowsInitializing;

    private bool _isLoadSldFileFromCmdLineArgs;

    private int _revalidateVialPositionFlag;

    private IAcquisitionQueueController _acquisitionQueueController;

    private EquilibrateConfirmationViewModel _equilibrateConfirmationViewModel;

    #endregion

    #region Command Properties

    /// <summary>
    /// Bound by menus, toolbar and context menu. Most of these are RelayCommands built in the
    /// constructor, but Copy and Undo are the editor's own command objects.
    /// </summary>
    public ICommand ClearCommand { get; }

    public ICommand CopyCommand { get; }

    public ICommand DeleteCommand { get; }

    public ICommand FillDownCommand { get; }

    public ICommand GotoCommand { get; }

    public ICommand InitSequenceCommand { get; }

    public ICommand InsertCommand { get; }

    public ICommand InvokeAuditTrailViewerCommand { get; }

    public ICommand NewSequenceCommand { get; }

    public ICommand NewSequenceForGhCommand { get; }

    public ICommand OpenFileCommand { get; }

    public ICommand OpenMruFileCommand { get; }

    public ICommand PasteCommand { get; }

    public ICommand PrintCommand { get; }

    public ICommand PrintPageSetupCommand { get; }

    public ICommand PrintPreviewCommand { get; }

    public ICommand SaveSequenceAsCommand { get; }

    public ICommand SaveSequenceCommand { get; }

    public ICommand ImportSequenceCommand { get; }
    public ICommand ExportSequenceCommand { get; }

    #endregion

    #region Public Properties

    public ISequenceEditorViewModel SequenceEditor { get; }

    public LcPanelViewModel LcPanel { get; }

    public ICommand ShowBatchReprocessSetupDialogCommand { get; }

    public ICommand ShowColumnArrangementCommand { get; }

    public ICommand ShowSubmitSampleDialogCommand { get; }

    public ICommand ShowSubmitSequenceDialogCommand { get; }

    public ICommand ShowUserLabelsDialogCommand { get; }

    public ICommand TrayNameCommand { get; }

    public ICommand UndoCommand { get; }

    public ICommand BrowseFileCommand { get; }

    public ICommand OpenMethodFileCommand { get; }

    public ICommand TurnSaveSequenceWithValidationErrorsOnCommand { get; }

    /// <summary>
    /// Read from the registry during construction, and settable only inside this class. The
    /// checkable Action menu item takes both its label and its checked state from this value.
    /// </summary>
    public bool IsSaveSequenceWithValidationErrorsOn { get; private set; }

    public ICommand SequenceSetupHelpCommand { get; }

    /// <summary>
    /// Start and stop come directly from the acquisition proxy controller, so enabling and
    /// disabling them follows that controller's state, not this view model's.
    /// </summary>
    public ICommand StartAnalysisCommand { get; }

    public ICommand StopAnalysisCommand { get; }

    #endregion

    #region Constructors

    /// <summary>
    ///   Takes the services of the screen, creates its commands, builds the grid's context menu
    ///   and subscribes to the editor, the LC panel and the controllers.
    /// </summary>
    [ImportingConstructor]
    public SequenceViewModel( IViewDefaultServices viewServices, ISequenceEditorViewModel sequenceEditor, LcPanelViewModel lcPanel,
      IAcquisitionController acquisitionController, IAcquisitionProxyController acquisitionProxyController,
      IAcquisitionQueueController acquisitionQueueController, IAutosamplerProvider autosamplerProvider,
      ISequenceViewController sequenceViewController, IExperimentManager experimentManager,
      FileSummaryDialogViewModel fileSummaryDialogViewModel, IPrintSequenceService printSequenceService,
      ISequenceDataValidator sequenceDataValidator, ISequenceManager sequenceManager, ISequenceProvider sequenceProvider,
      ILegacyRegistryProvider legacyRegistryProvider, IDataProcessingManager dataProcessingManager,
      IExtraColumnValueProvider extraColumnValueProvider, ICapabilityManager capabilityManager,
      IGhCardController gatesHeadCardController, IGhSequenceController gatesHeadViewController,
      IMethodManagementGhController methodManagementGhController, IEquilibrateLcController equilibrateLcController,
      IEquilibrateManager equilibrateManager, IProcessingMethodProvider processingMethodProvider )
      : base( viewServices.MenuService, viewServices.ToolBarService, viewServices.StatusBarService )
    {
      // View-wide services arrive bundled in viewServices and are unpacked into fields. The base
      // constructor has already taken the menu, toolbar and status bar services from the same
      // bundle.
      this._applicationController = viewServices.ApplicationController;
      this._accessPermissionCheck = viewServices.AccessPermissionCheck;
      this._auditTrailManager = viewServices.AuditTrailManager;
      this._viewModelFactory = viewServices.ViewModelFactory;
      this._dialogService = viewServices.DialogService;
      this._messageBoxService = viewServices.MessageBoxService;
      this._fileDialogService = viewServices.FileDialogService;
      this._showHelpService = viewServices.ShowHelpService;
      this._logger = viewServices.Logger;
      // The editor and the LC panel are exposed as properties because the view binds to them
      // directly. The other dependencies stay in private fields.
      this.SequenceEditor = sequenceEditor;
      this.LcPanel = lcPanel;
      this._acquisitionController = acquisitionController;
      this._acquisitionProxyController = acquisitionProxyController;
      this._acquisitionQueueController = acquisitionQueueController;
      this._autosamplerProvider = autosamplerProvider;
      this._sequenceViewController = sequenceViewController;
      this._experimentManager = experimentManager;
      this._fileSummaryDialogViewModel = fileSummaryDialogViewModel;
      this._printSequenceService = printSequenceService;
      this._sequenceDataValidator = sequenceDataValidator;
      this._processingMethodProvider = processingMethodProvider;
      this._sequenceManager = sequenceManager;
      this._sequenceProvider = sequenceProvider;
      this._legacyRegistryProvider = legacyRegistryProvider;
      this._dataProcessingManager = dataProcessingManager;
      this._extraColumnValueProvider = extraColumnValueProvider;
      this._capabilityManager = capabilityManager;
      this._gatesHeadCardController = gatesHeadCardController;
      this._gatesHeadViewController = gatesHeadViewController;
      this._methodManagementGhController = methodManagementGhController;
      this._equilibrateLcController = equilibrateLcController;
      this._equilibrateManager = equilibrateManager;
      // Application.Current is null outside a running WPF application, for example in a test host.
      // The null-conditional keeps construction from throwing in that case and leaves _dispatcher
      // null.
      this._dispatcher = Application.Current?.Dispatcher;
      this._recentFileList = new MruHelper( HomePageConstants.DefaultMostRecentSldsRegistryKey );
      this._availableColumnLabels = new ObservableCollection<string>();
      this._displayedColumnLabels = new ObservableCollection<string>();
      this._displayedColumnWidths = new List<int>();
      this._displayedColumnNames = new ObservableCollection<string>();
      this._availableColumnNames = new ObservableCollection<string>();
      this._usedValidVials = new ConcurrentDictionary<string, string>();
      // Dialog view models are obtained through GetOrCreateViewModel, so what comes back depends
      // on the factory's own caching, not on this constructor.
      this._userLabelsViewModel = this._viewModelFactory.GetOrCreateViewModel<UserLabelsViewModel>();
      this._importSequenceDialogViewModel = this._viewModelFactory.GetOrCreateViewModel<ImportExportSequenceDialogViewModel>();
      // Only the import dialog is flagged here. The export dialog keeps whatever IsImport value
      // the factory gave it.
      this._importSequenceDialogViewModel.IsImport = true;
      this._exportSequenceDialogViewModel = this._viewModelFactory.GetOrCreateViewModel<ImportExportSequenceDialogViewModel>();
      // Read through the injected legacyRegistryProvider parameter; the matching field is assigned
      // a few lines earlier with the same instance.
      this.IsSaveSequenceWithValidationErrorsOn = legacyRegistryProvider.RetrieveSaveSequenceWithValidationErrorsOnFromRegistry();

      // In each RelayCommand, the second delegate is the can-execute check. Commands created
      // without one, such as GotoCommand, are always enabled.
      this.ClearCommand = new RelayCommand( this.ClearCommandExecute, this.ClearCommandCanExecute );
      // The editor's own copy command is reused, so the menu, the toolbar and the grid share one
      // enablement state instead of keeping parallel copies.
      this.CopyCommand = sequenceEditor.CopyCommand;
      this.DeleteCommand = new RelayCommand( this.DeleteCommandExecute, this.DeleteCommandCanExecute );
      this.FillDownCommand = new RelayCommand( this.FillDownCommandExecute, this.FillDownCommandCanExecute );
      this.GotoCommand = new RelayCommand( this.GotoCommandExecute );
      // The generic RelayCommand hands the bound command parameter to the handler as a
      // BracketType. NewSequenceForGhCommand does the same with MethodConfigSelections.
      this.InitSequenceCommand = new RelayCommand<BracketType>( this.InitializeSequenceCommandExecute );
      this.InsertCommand = new RelayCommand( this.InsertCommandExecute );
      this.InvokeAuditTrailViewerCommand = new RelayCommand( this.InvokeAuditTrailViewerCommandExecute );
      this.NewSequenceCommand = new RelayCommand( this.NewSequenceCommandExecute );
      this.NewSequenceForGhCommand = new RelayCommand<MethodConfigSelections>( this.NewSequenceForGhCommandExecute );
      this.OpenFileCommand = new RelayCommand( this.OpenFileCommandExecute );
      this.OpenMruFileCommand = new RelayCommand<MenuCommandItem>( this.OpenMruFileCommandExecute, this.OpenMruFileCommandCanExecute );
      this.PasteCommand = new RelayCommand( this.PasteCommandExecute, this.PasteCommandCanExecute );
      this.PrintCommand = new RelayCommand( this.PrintCommandExecute, this.PrintCommandCanExecute );
      this.PrintPageSetupCommand = new RelayCommand( this.PrintPageSetupCommandExecute );
      this.PrintPreviewCommand = new RelayCommand( this.PrintPreviewCommandExecute, this.PrintPreviewCommandCanExecute );
      this.SaveSequenceAsCommand = new RelayCommand( this.SaveSequenceAsCommandExecute, this.SaveSequenceAsCommandCanExecute );
      this.SaveSequenceCommand = new RelayCommand( this.SaveSequenceCommandExecute, this.SaveSequenceCommandCanExecute );
      this.ImportSequenceCommand = new RelayCommand( this.ImportSequenceCommandExecute, this.ImportSequenceCommandCanExecute );
      this.ExportSequenceCommand = new RelayCommand( this.ExportSequenceCommandExecute, this.ExportSequenceCommandCanExecute );
      this.ShowBatchReprocessSetupDialogCommand = new RelayCommand( this.ShowBatchReprocessSetupDialogCommandExecute, this.ShowBatchReprocessSetupDialogCommandCanExecute );
      this.ShowColumnArrangementCommand = new RelayCommand( this.ShowColumnArrangementCommandExecute );
      // The submit-sample and submit-sequence dialogs use AsyncCommand, so their handlers run
      // asynchronously. All other commands here are synchronous relay commands.
      this.ShowSubmitSampleDialogCommand = new AsyncCommand( this.ShowSubmitSampleDialogCommandExecute, this.ShowSubmitSampleDialogCommandCanExecute );
      this.ShowSubmitSequenceDialogCommand = new AsyncCommand( this.ShowSubmitSequenceDialogCommandExecute, this.ShowSubmitSequenceDialogCommandCanExecute );
      this.ShowUserLabelsDialogCommand = new RelayCommand( this.ShowUserLabelsDialogCommandExecute );
      this.TrayNameCommand = new RelayCommand( this.TrayNameCommandExecute );
      this.UndoCommand = sequenceEditor.UndoCommand;
      this.BrowseFileCommand = new RelayCommand( this.BrowseFileCommandExecute, this.BrowseFileCommandCanExecute );
      this.OpenMethodFileCommand = new RelayCommand( this.OpenMethodFileCommandExecute, this.OpenMethodFileCommandCanExecute );
      // Takes an object parameter because BuildActionMenu sets the checkable menu item itself as
      // CommandParameter, and the handler receives that item.
      this.TurnSaveSequenceWithValidationErrorsOnCommand = new RelayCommand<object>( this.TurnSaveSequenceWithValidationErrorsOnCommandExecute,
        this.TurnSaveSequenceWithValidationErrorsOnCommandCanExecute );
      this.SequenceSetupHelpCommand = new RelayCommand( this.SequenceSetupHelpCommandExecute );
      this.StartAnalysisCommand = acquisitionProxyController.StartCommand;
      this.StopAnalysisCommand = acquisitionProxyController.StopCommand;
      this._undoTooltipOpeningCommand = new RelayCommand( this.UndoTooltipOpeningCommandExecute );
      this._undoTooltipClosingCommand = new RelayCommand( this.UndoTooltipClosingCommandExecute );

      // Called only after every command property above has been assigned, so the context menu is
      // built once the commands exist.
      this.BuildContextMenu();

      // Each handler attached here has a matching detach in Dispose. Adding a subscription without
      // also adding its removal leaves the publisher holding a reference to this instance.
      this.SequenceEditor.RequestUserProvidesFile += this.SequenceEditorRequestUserProvidesFile;
      this.SequenceEditor.RequestUserProvidesFolder += this.SequenceEditorRequestUserProvidesFolder;
      this.SequenceEditor.RequestShowOkayMessageBox += this.SequenceEditorRequestShowOkayMessageBox;
      this.SequenceEditor.RowUndone += this.SequenceEditorRowUndone;
      // Item-level change events exist only on editors that also implement
      // IItemPropertyValueChanged. For any other editor, these two subscriptions are skipped.
      if ( this.SequenceEditor is IItemPropertyValueChanged sequenceEditorChanges )
      {
        sequenceEditorChanges.ItemPropertyValueChanged += this.EditorItemPropertyValueChanged;
        sequenceEditorChanges.SequenceItemsCollectionChanged += this.EditorItemsCollectionChanged;
      }

      // The LC panel reports mode, method and fail-over changes. The application controller
      // reports module commands and the end of initialisation.
      this.LcPanel.LcModeSelectionChanged += this.OnLcModeSelectionChanged;
      this.LcPanel.SelectedMethodChanged += this.SelectedMethodChangedEvent;
      this.LcPanel.FailOverChanged += this.OnFailOverChanged;
      this._applicationController.ModuleCommandInvoked += this.ApplicationControllerModuleCommandInvoked;
      this._applicationController.ApplicationInitialized += this.OnApplicationInitialized;
      this._sequenceViewController.RequestShowErrorMessage += this.SequenceViewControllerRequestShowErrorMessage;
      this._sequenceViewController.RequestSubmitProcessing += this.SequenceViewControllerRequestSubmitProcessing;
    }

    #endregion

    #region ISavable Members

    /// <summary>
    ///   Determines whether this instance is dirty.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance is dirty; otherwise, <c>false</c>.
    /// </returns>
    public bool IsDirty() => SequenceEditor.CheckIfDirty();

    /// <summary>
    /// Asks the user with Yes, No and Cancel. Cancel returns true without saving. Yes runs the
    /// normal save command and returns false. No returns false and saves nothing.
    /// </summary>
    public bool Save()
    {
        // The trailing null is passed as the service's final argument. The dialog uses the
        // question icon with the application title as caption.
        MessageBoxResult messageBoxResult = _messageBoxService.Show(AppStrings.ApplicationClosingMessage, AppStrings.ApplicationTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, null);

        if (messageBoxResult == MessageBoxResult.Cancel)
            return true;

        if (messageBoxResult == MessageBoxResult.Yes)
            this.SaveSequenceCommandExecute();

        return false;
    }

    /// <summary>
    /// switchToGh chooses between two messages, and each is formatted with the Gatesheads display
    /// name in place of its placeholder.
    /// </summary>
    public bool SaveByGhSourceChange(bool switchToGh)
    {
        string message = switchToGh
            ? AppStrings.ApplicationClosingMessageGhSourceChangeSelect
            : AppStrings.ApplicationClosingMessageSourceChangeSelect;

        var deviceSourceChangedViewModel = _viewModelFactory.GetOrCreateViewModel<DeviceSourceChangedViewModel>();
        deviceSourceChangedViewModel.Message = string.Format(message, DialogStrings.GatesheadDisplayName);
        // The dialog offers save and save-as but hides its close-application option, because the
        // choice here concerns only the sequence.
        deviceSourceChangedViewModel.EnableSaveAndCloseButton = true;
        deviceSourceChangedViewModel.EnableSaveAsAndCloseButton = true;
        deviceSourceChangedViewModel.EnableCloseAppButton = false;
        // ShowModalDialog blocks until the dialog closes, so SelectedAction is read only after the
        // user has made a choice.
        _dialogService.ShowModalDialog(deviceSourceChangedViewModel, null);
            // Only SaveAsAndClose and SaveAndClose trigger work. Any other selected action falls
            // through, saves nothing, and the method still returns false.
            switch ( deviceSourceChangedViewModel.SelectedAction )
            {
                case DeviceSourceChangedAction.SaveAsAndClose:
                    this.SaveSequenceAsCommandExecute();
                    break;
                case DeviceSourceChangedAction.SaveAndClose:
                    this.SaveSequenceCommandExecute();
                    break;
            }

            return false;
        }

    /// <summary>
    /// The body is empty, so calling it changes no state. The dirty state is reported only by the
    /// editor through IsDirty.
    /// </summary>
    public void ClearDirtyFlag()
    {
    }

    /// <summary>
    ///   Validates the sequence data.
    ///   sequenceData is assumed not to be null.
    /// </summary>
    /// <param name="sequenceData">The sequence data.</param>
    /// <returns>true if the sequence data is valid, false if is not.</returns>
    /// <exception cref="ArgumentNullException">
    ///   Thrown when <paramref name="sequenceData">sequenceData</paramref> is
    ///   <c>null</c>.
    /// </exception>
    private bool ValidateSequenceData( ISequenceData sequenceData )
    {
      // A null argument throws ArgumentNullException with the parameter name sequenceData.
      if ( sequenceData == null )
      {
        throw new ArgumentNullException( "sequenceData", "Sequence data object cannot be NULL" );
      }

      // A null Samples collection and an empty one both throw ArgumentException. The single return
      // statement therefore yields true, and failures reach callers only as exceptions.
      if ( sequenceData.Samples == null || sequenceData.Samples.Count == 0 )
      {
        throw new ArgumentException( "There is no sample data." );
      }

      return true;
    }

    /// <summary>
    /// Returns false on a null sequence, a null Samples list or zero samples. With one sample it
    /// returns true.
    /// </summary>
    private bool HasSamples( ISequenceData seqData ) =>
      seqData?.Samples != null && seqData.Samples.Count > 0;

    /// <summary>
    /// The as-cast yields null for anything that is not a MenuGroupItem, so a plain
    /// MenuCommandItem, or a group whose Tag is null, disables the command.
    /// </summary>
    private bool OpenMruFileCommandCanExecute( MenuCommandItem menu ) => ( menu as MenuGroupItem )?.Tag != null;

    private void SequenceEditorRequestShowOkayMessageBox( object sender, string message )
    {
      // Null, empty and whitespace-only messages are dropped without showing a box. Any other
      // message is shown with an OK button, the application name and a warning icon.
      if ( !string.IsNullOrWhiteSpace( message ) )
      {
        this._messageBoxService.Show(
          message,
          AppStrings.ApplicationName,
          MessageBoxButton.OK,
          MessageBoxImage.Warning );
      }
    }

    #endregion

    /// <summary>
    /// The base menus are created first, then this view's groups. The Change group is given Order
    /// 17 and the Action group Order 20. Gh and EquilibrateLc items are appended last, exactly as
    /// their controllers supply them.
    /// </summary>
    protected override void CreateMenu()
    {
      base.CreateMenu();

      this.BuildFileMenu();
      this.BuildActionMenu();
      this.BuildChangeMenu();
      this.BuildEditMenu();
      this.BuildHelpMenu();
      this.BuildGatesHeadMenu();
      this.BuildEquilibrateLcMenu();
    }

    /// <summary>
    /// Every item goes into one toolbar group, added in the sequence written here. The group is
    /// added to ToolBars only at the end, once it is complete.
    /// </summary>
    protected override void CreateToolbar()
    {
      base.CreateToolbar();

      var sequenceSetupGroupToolbarItems = this.ToolbarService.CreateToolBarGroupItem();

      // The restart item is the acquisition controller's existing instance, not a new one, so its
      // state stays under that controller's control.
      sequenceSetupGroupToolbarItems.Items.Add( this.CreateRestartAcquisitionServiceButton() );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_New_ToolBarLabel, "/Resources/Images/Toolbar_File_New.png",
        "/Resources/Images/Toolbar_File_New_Large.png", this.NewSequenceCommand );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_Open_ToolBarLabel, "/Resources/Images/Toolbar_File_Open.png",
        "/Resources/Images/Toolbar_File_Open_Large.png", this.OpenFileCommand );

      // The trailing argument sets visibility from the permission check for the given control id.
      // Items that omit it stay visible through the default of true.
      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_Save_ToolBarLabel, "/Resources/Images/Toolbar_File_Save.png",
        "/Resources/Images/Toolbar_File_Save_Large.png", this.SaveSequenceCommand,
        this._accessPermissionCheck.IsControlVisible( 57603u ) );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_Copy_ToolBarLabel, "/Resources/Images/Toolbar_Edit_Copy.png",
        "/Resources/Images/Toolbar_Edit_Copy_Large.png", this.CopyCommand );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_Paste_ToolBarLabel, "/Resources/Images/Toolbar_Edit_Paste.png",
        "/Resources/Images/Toolbar_Edit_Paste_Large.png", this.PasteCommand );

      // The returned item is kept so that the tooltip commands can be attached and its default
      // label remembered for later use.
      this._undoToolBarItem = this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_Undo_ToolBarLabel, "/Resources/Images/Toolbar_Edit_Undo.png",
        "/Resources/Images/Toolbar_Edit_Undo_Large.png", this.UndoCommand );
      this._undoToolBarItem.ToolTipOpeningCommand = this._undoTooltipOpeningCommand;
      this._undoToolBarItem.ToolTipClosingCommand = this._undoTooltipClosingCommand;
      this._undoToolBarItemDisplayName = CommandStrings.SEQ_Undo_ToolBarLabel;

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_FillDown_ToolBarLabel, "/Resources/Images/Toolbar_Filldown.png",
        "/Resources/Images/Toolbar_Filldown_Large.png", this.FillDownCommand );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_Browse_ToolBarLabel, "/Resources/Images/Toolbar_File_Browse.png",
        "/Resources/Images/Toolbar_File_Browse_Large.png", this.BrowseFileCommand );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_UserLabels_ToolBarLabel, "/Resources/Images/Toolbar_User_Labels.png",
        "/Resources/Images/Toolbar_User_Labels_Large.png", this.ShowUserLabelsDialogCommand );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_ColumnArrangements_ToolBarLabel,
        "/Resources/Images/Toolbar_Change_Columns.png",
        "/Resources/Images/Toolbar_Change_Columns_Large.png", this.ShowColumnArrangementCommand );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_RunSample_ToolBarLabel,
        "/Resources/Images/Toolbar_Run_This_Sample.png",
        "/Resources/Images/Toolbar_Run_This_Sample_Large.png", this.ShowSubmitSampleDialogCommand,
        this._accessPermissionCheck.IsControlVisible( 7073u ) );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_RunSequence_ToolBarLabele, "/Resources/Images/Toolbar_Run_List.png",
        "/Resources/Images/Toolbar_Run_List_Large.png", this.ShowSubmitSequenceDialogCommand,
        this._accessPermissionCheck.IsControlVisible( 7074u ) );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_BatchReprocess_ToolBarLabel,
        "/Resources/Images/Toolbar_Batch_Process.png",
        "/Resources/Images/Toolbar_Batch_Process_Large.png",
        this.ShowBatchReprocessSetupDialogCommand,
        this._accessPermissionCheck.IsControlVisible( 7075u ) );

      // The EquilibrateLc controller's items are inserted here, between batch reprocess and start
      // analysis.
      BuildEquilibrateLcToolBar(sequenceSetupGroupToolbarItems);

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_StartAnalysis_ToolBarLabel,
        "/Resources/Images/Toolbar_Sample_Start_Analysis.png",
        "/Resources/Images/Toolbar_Sample_Start_Analysis_Large.png", this.StartAnalysisCommand,
        this._accessPermissionCheck.IsControlVisible( 32859u ) );

      this.AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_StopAnalysis_ToolBarLabel,
        "/Resources/Images/Toolbar_Sample_Stop_Analysis.png",
        "/Resources/Images/Toolbar_Sample_Stop_Analysis_Large.png", this.StopAnalysisCommand,
        this._accessPermissionCheck.IsControlVisible( 32860u ) );

      // The pause button is built by hand as a toggle item. It needs a checked state taken from
      // the controller, and it is disabled while equilibration is running. A null equilibrate
      // manager counts as not equilibrating.
      ToolBarToggleCommandItem pauseToggleItem = this.ToolbarService.CreateToolBarToggleCommandItem();
      pauseToggleItem.DisplayName = CommandStrings.SEQ_PauseAnalysis_ToolBarLabel;
      pauseToggleItem.RegularImageSource = "/Resources/Images/Toolbar_Sample_Pause_Analysis.png";
      pauseToggleItem.LargeImageSource = "/Resources/Images/Toolbar_Sample_Pause_Analysis_Large.png";
      pauseToggleItem.Command = this._acquisitionProxyController.TogglePauseCommand;
      pauseToggleItem.IsChecked = this._acquisitionController.IsPaused;
      pauseToggleItem.IsVisible = this._accessPermissionCheck.IsControlVisible( 32861u );
      pauseToggleItem.IsEnabled = _equilibrateManager == null || !_equilibrateManager.IsEquilibrating;
      // The handler runs on whatever thread raises PauseStateChanged. Invoke marshals the update
      // onto the dispatcher's thread, and with a null dispatcher the update is skipped altogether.
      this._acquisitionController.PauseStateChanged += ( sender, paused ) =>
      {
        this._dispatcher?.Invoke( () =>
        {
          // Edit mode is ended before the toggle state changes, so any pending cell edit is closed
          // when acquisition pauses or resumes.
          this.SequenceEditor?.EndEditMode();
          pauseToggleItem.IsChecked = paused;
          // Enablement is recalculated on every pause change, so the toggle can re-enable once
          // equilibration has ended.
          pauseToggleItem.IsEnabled = _equilibrateManager == null || !_equilibrateManager.IsEquilibrating;
        } );
      };
      sequenceSetupGroupToolbarItems.Items.Add( pauseToggleItem );

      AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems,
        CommandStrings.SEQ_Help_ToolBarLabele, "/Resources/Images/Toolbar_Help.png",
        "/Resources/Images/Toolbar_Help_Large.png", this.SequenceSetupHelpCommand );

      // The Gh toolbar items are copied into new command items created by this toolbar service,
      // with the same label, icons, command and visibility. EquilibrateLc items, by contrast, are
      // added as their original instances.
      var gatesHeadToolbarItems = this._methodManagementGhController.ToolBarItems;
      if ( gatesHeadToolbarItems != null )
      {
        foreach ( ToolBarCommandItem toolBarItem in gatesHeadToolbarItems )
        {
          AddNewToolbarCommandItemToGroup( sequenceSetupGroupToolbarItems, toolBarItem.DisplayName,
            toolBarItem.RegularImageSource,
            toolBarItem.LargeImageSource,
            toolBarItem.Command,
            toolBarItem.IsVisible );
        }
      }

      this.ToolBars.Add( sequenceSetupGroupToolbarItems );
    }


    /// <summary>
    /// The name says create, but the method returns whatever item the acquisition controller
    /// currently holds, so repeated calls return that same item.
    /// </summary>
    private ToolBarCommandItem CreateRestartAcquisitionServiceButton() => this._acquisitionController.RestartAcqSvcToolbarCommandItem;

    /// <summary>
    /// When disposing is true, removes the handlers attached in the constructor so the editor, LC
    /// panel and controllers no longer reference this instance through those delegates.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if ( disposing )
      {
        this.SequenceEditor.RequestUserProvidesFile -= this.SequenceEditorRequestUserProvidesFile;
        this.SequenceEditor.RequestUserProvidesFolder -= this.SequenceEditorRequestUserProvidesFolder;
        this.SequenceEditor.RequestShowOkayMessageBox -= this.SequenceEditorRequestShowOkayMessageBox;
        this.SequenceEditor.RowUndone -= this.SequenceEditorRowUndone;
        this.LcPanel.LcModeSelectionChanged -= this.OnLcModeSelectionChanged;
        this.LcPanel.SelectedMethodChanged -= this.SelectedMethodChangedEvent;
        this.LcPanel.FailOverChanged -= this.OnFailOverChanged;
        this._applicationController.ApplicationInitialized -= this.OnApplicationInitialized;

        this._applicationController.ModuleCommandInvoked -= this.ApplicationControllerModuleCommandInvoked;
        this._sequenceViewController.RequestShowErrorMessage -= this.SequenceViewControllerRequestShowErrorMessage;
        this._sequenceViewController.RequestSubmitProcessing -= this.SequenceViewControllerRequestSubmitProcessing;

        // Mirrors the pattern check in the constructor, so item-level handlers are removed only
        // from editors that could have received them.
        if ( this.SequenceEditor is IItemPropertyValueChanged sequenceEditorChanges )
        {
          sequenceEditorChanges.ItemPropertyValueChanged -= this.EditorItemPropertyValueChanged;
          sequenceEditorChanges.SequenceItemsCollectionChanged -= this.EditorItemsCollectionChanged;
        }
      }
    }

    /// <summary>
    /// isVisible defaults to true. Only items guarded by a permission pass an explicit value.
    /// </summary>
    private ToolBarCommandItem AddNewToolbarCommandItemToGroup( ToolBarGroupItem toolBarGroupItem, string displayName, string regularImageSource, string largeImageSource, ICommand command, bool isVisible = true )
    {
      // Each call creates a fresh item, fills in its label, icons, command and visibility, appends
      // it to the group and returns it so the caller can configure it further.
      ToolBarCommandItem toolBarCommandItem = this.ToolbarService.CreateToolBarCommandItem();
      toolBarCommandItem.DisplayName = displayName;
      toolBarCommandItem.RegularImageSource = regularImageSource;
      toolBarCommandItem.LargeImageSource = largeImageSource;
      toolBarCommandItem.Command = command;
      toolBarCommandItem.IsVisible = isVisible;

      toolBarGroupItem.Items.Add( toolBarCommandItem );

      return toolBarCommandItem;
    }

    /// <summary>
    /// The Action group has Order 20. Its items take orders 10 to 16, with separators at 12, 14 and
    /// 16 dividing the run commands, batch reprocess and open-file. The checkable save item follows
    /// at 160.
    /// </summary>
    private void BuildActionMenu()
    {
      var groupItem = this.MenuService.CreateMenuGroupItem();
      groupItem.DisplayName = CommandStrings.Action_TopMenu_MenuLabel;
      groupItem.Order = 20;
      // The run and batch reprocess items use the same control ids as their toolbar buttons, so
      // menu and toolbar visibility stay consistent.
      this.CreateMenuCommandItem( groupItem, CommandStrings.Action_RunSample_MenuLabel, this.ShowSubmitSampleDialogCommand, order : 10,
        visible: this._accessPermissionCheck.IsControlVisible( 7073u ) );
      this.CreateMenuCommandItem( groupItem, CommandStrings.Action_RunSequence_MenuLabel, this.ShowSubmitSequenceDialogCommand, order : 11,
        visible: this._accessPermissionCheck.IsControlVisible( 7074u ) );
      this.CreateSeparator( groupItem, 12 );
      this.CreateMenuCommandItem( groupItem, CommandStrings.Action_BatchReprocess_MenuLabel, this.ShowBatchReprocessSetupDialogCommand, order : 13,
        visible: this._accessPermissionCheck.IsControlVisible( 7075u ) );
      this.CreateSeparator( groupItem, 14 );
      this.CreateMenuCommandItem( groupItem, CommandStrings.Action_OpenFile_MenuLabel, this.OpenMethodFileCommand, order : 15);
      this.CreateSeparator( groupItem, 16 );
      // The label is derived from the current setting by
      // GetSequenceWithValidationErrorsOnDisplayName, so it can read differently depending on
      // whether the option is on or off.
      var saveSequenceCheckArgsMenuItem = this.MenuService.CreateMenuCommandItem();
      saveSequenceCheckArgsMenuItem.DisplayName =
        this.GetSequenceWithValidationErrorsOnDisplayName(
          this.IsSaveSequenceWithValidationErrorsOn );
      saveSequenceCheckArgsMenuItem.Order = MruMenuStartSeparatorOrder;
      saveSequenceCheckArgsMenuItem.IsCheckable = true;
      saveSequenceCheckArgsMenuItem.IsChecked =
        this.IsSaveSequenceWithValidationErrorsOn;
      saveSequenceCheckArgsMenuItem.Command =
        this.TurnSaveSequenceWithValidationErrorsOnCommand;
      // The item passes itself as the command parameter, which lets the handler reach the item it
      // was invoked from through that parameter.
      saveSequenceCheckArgsMenuItem.CommandParameter = saveSequenceCheckArgsMenuItem;
      groupItem.Items.Add( saveSequenceCheckArgsMenuItem );

      this.MenuItems.Add( groupItem );
    }

    /// <summary>
    /// Gh menu items are added as top-level entries of this view, not nested inside any group. A
    /// null list adds nothing.
    /// </summary>
    private void BuildGatesHeadMenu()
    {
      if ( this._methodManagementGhController.MenuItems != null )
      {
        foreach ( var menuItem in this._methodManagementGhController.MenuItems )
        {
          this.MenuItems.Add( menuItem );
        }
      }
    }

    /// <summary>
    /// A null controller and a null item list are both skipped, so the view still builds its menus
    /// when EquilibrateLc is absent.
    /// </summary>
    private void BuildEquilibrateLcMenu()
    {
      if (_equilibrateLcController != null && _equilibrateLcController.MenuItems != null)
      {
        foreach (var menuItem in _equilibrateLcController.MenuItems)
        {
          MenuItems.Add(menuItem);
        }
      }
    }

    /// <summary>
    /// Same null handling as the menu builder. The items are added directly into the shared toolbar
    /// group, in the order the controller returns them.
    /// </summary>
    private void BuildEquilibrateLcToolBar(ToolBarGroupItem toolBarGroupItem)
    {
      if (_equilibrateLcController != null)
      {
        var equilibrateToolbarItems = _equilibrateLcController.ToolBarItems;
        if (equilibrateToolbarItems != null)
        {
          foreach (ToolBarCommandItem toolBarItem in equilibrateToolbarItems)
          {
            toolBarGroupItem.Items.Add(toolBarItem);
          }
        }
      }
    }

    /// <summary>
    /// The Change group has Order 17. Its three items pass no order or visibility argument, so
    /// those values come from CreateMenuCommandItem's parameter defaults.
    /// </summary>
    private void BuildChangeMenu()
    {
      MenuGroupItem changeMenu = this.MenuService.CreateMenuGroupItem();
      changeMenu.DisplayName = CommandStrings.Change_TopMenu_MenuLabel;
      changeMenu.Order = 17;

      this.CreateMenuCommandItem( changeMenu, CommandStrings.Change_UserLabels_MenuLabel, this.ShowUserLabelsDialogCommand );
      this.CreateMenuCommandItem( changeMenu, CommandStrings.Change_TrayName_MenuLabel, this.TrayNameCommand );
      this.CreateMenuCommandItem( changeMenu, CommandStrings.Change_ColumnArrangement_MenuLabel, this.ShowColumnArrangementCommand );

      this.MenuItems.Add( changeMenu );
    }
  }
}
