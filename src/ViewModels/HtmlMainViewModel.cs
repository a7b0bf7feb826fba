/*
 * Serves as the view model behind an HTML home page: it exposes a start URL through Source and
 * turns requested application ids or web links into actions. LaunchApplicationByAppId routes each
 * id. The sequence-setup id and six fixed ids open views inside the main window through view
 * models taken from the factory. Ids whose app display name contains the card name open a modal
 * card dialog on the UI dispatcher. All other ids are resolved through the app library manager
 * into an external program launch. Most failures are logged and shown to the user in an
 * exclamation message box rather than thrown.
 */
using CefSharp;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.AppLibrary;
using BrimerelFisher.Xcalibur.AppLibManager;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquireX;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.GhCard;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Main;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.Utilities;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels
{
    [Export]
    class HtmlMainViewModel : ViewModelBase
    {
        private readonly IAcquisitionManager _acquisitionManager;
        private readonly IAppLibManager _appLibManager;
        private readonly ILogger _logger;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IViewDefaultServices _viewServices;
        private readonly IModalDialogService _dialogService;
        private readonly ISystemModel _systemModel;

        private MainWindowViewModel _mainWindowViewModel;
        /// <summary>
        /// Captured once when the instance is built and null when no WPF Application exists; in
        /// that case the null-conditional BeginInvoke in OpenEasyCardTarget queues nothing.
        /// </summary>
        private readonly Dispatcher _dispatcher = Application.Current?.Dispatcher;

        [ImportingConstructor]
        public HtmlMainViewModel(ILogger logger, IAcquisitionManager acquisitionManager, IAppLibManager appLibManager, IViewDefaultServices viewServices)
        {
            _logger = logger;
            _viewServices = viewServices;
            // The message box, factory, dialog service and system model are read from the view
            // services bundle once here, and later calls use these stored references.
            _messageBoxService = viewServices.MessageBoxService;
            _acquisitionManager = acquisitionManager;
            _appLibManager = appLibManager;
            _viewModelFactory = viewServices.ViewModelFactory;
            _dialogService = viewServices.DialogService;
            _systemModel = viewServices.ApplicationController.SystemModel;

            // Source is assigned only here and its private setter raises no change notification,
            // so the URL stays fixed for the life of this instance.
            Source = DataDirectoryLocator.GetUserHomePageUrl();
        }

        public IAppLibManager AppLibManager => _appLibManager;

        // Gets the study name passed to the AcquireX view for the given application id
        private static string GetCurrentStudyName(string applicationId)
        {
            // The default is the AcquireX template, and only ids 32843, 32844 and 32845 switch to
            // GatesHead. For example, "32844" returns ViewTemplates.GatesHead, while "32841" keeps
            // ViewTemplates.AcquireX.
            string studyName = ViewTemplates.AcquireX;

            if (applicationId == "32843" ||
                applicationId == "32844" ||
                 applicationId == "32845")
            {
                studyName = ViewTemplates.GatesHead;
            }
            return studyName;
        }

        private string _source;

        public string Source
        {
            get { return _source; }
            private set { _source = value; }
        }

        private static bool IsEasyCardWindowCurrentlyShown()
        {
            if (Application.Current != null)
            {
                // Matches windows by Name, which is the same WindowNames.GhCard value set in the
                // dialog options in OpenEasyCardTarget, so a card dialog opened there is found
                // here.
                return Application.Current.Windows.OfType<Window>().Any(n => n.Name == WindowNames.GhCard);
            }
            // UI is in a bad state, return false to prevent actions which might make it worse
            return true;
        }

        public void LaunchApplicationByAppId(string applicationId)
        {
            // Checked first, so the sequence setup id never reaches the app library lookup.
            if (applicationId == HomePageConstants.SequenceSetupId)
            {
                _mainWindowViewModel = _viewModelFactory.GetOrCreateViewModel<MainWindowViewModel>();
                _mainWindowViewModel.OpenSequenceSetupView();
                return;
            }

            // These six ids are handled entirely in-process by LaunchAutoSequenceView and are
            // never looked up in the app library.
            if (applicationId == "32840" ||
                applicationId == "32841" ||
                applicationId == "32842" ||
                applicationId == "32843" ||
                applicationId == "32844" ||
                applicationId == "32845")
            {
                string currentStudyName = GetCurrentStudyName(applicationId);
                LaunchAutoSequenceView(applicationId, currentStudyName);
                return;
            }

            // Snapshot of the acquisition manager's recent file values, passed with the id to
            // GetAppInfoByAppId, whose result supplies the path and parameter used below.
            LastRunData lastRunData = new LastRunData
            {
                LastUsedInstrumentMethodFile = _acquisitionManager.LastUsedInstrumentMethodFile,
                LastCompletedSeqFile = _acquisitionManager.LastCompletedSeqFile,
                LastCompletedRawFile = _acquisitionManager.LastCompletedRawFile,
                InProcessSeqFile = _acquisitionManager.InProcessSeqFile,
                LastReprocessedSeq = _acquisitionManager.LastReprocessedSeqFile
            };
            AppInfo appInfo = _appLibManager.GetAppInfoByAppId(applicationId, lastRunData);
            string programPath = appInfo?.ProgramPath;
            string programParameter = appInfo?.ProgramParameter;
            // ParentName wins when it is non-empty, otherwise DisplayName is used; all three
            // values stay null when appInfo is null.
            string applicationName = (!string.IsNullOrEmpty(appInfo?.ParentName) ? appInfo.ParentName : appInfo?.DisplayName);

            // Installed apps must also exist on disk, while entries that are not installed apps
            // skip File.Exists and need only a non-empty path.
            if (string.IsNullOrEmpty(programPath) || (appInfo.IsInstalledApp && !File.Exists(programPath)))
            {
                _logger.LogError($"Launch application failed. Unable to locate the {applicationName} application");
                _messageBoxService.Show(string.Format(ErrorStrings.RoadmapCannotFindApplication, applicationName), AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation, null);
                return;
            }

            // Three branches follow: an empty parameter with a non-card app launches without
            // arguments, a card app goes to the id switch, and anything else launches with its
            // parameter.
            if (string.IsNullOrEmpty(programParameter) && !appInfo.DisplayName.Contains(DialogStrings.GhCardDisplayName))
            {
                // When a parameter is required but empty, nothing is launched and no message is
                // shown.
                if (!appInfo.IsParameterRequired)
                {
                    _logger.LogInformation($"Launch {programPath}");
                    try
                    {
                        InvokeApp.Launch(programPath, string.Empty, false);
                    }
                    catch (Exception)
                    {
                        // The error text is chosen by whether the entry is an installed app, and
                        // the application name fills its placeholder.
                        string errorMsg = string.Format(appInfo.IsInstalledApp ? ErrorStrings.RoadmapAppLaunchError : ErrorStrings.RoadmapWebLaunchError, applicationName);
                        _logger.LogError(errorMsg);
                        _messageBoxService.Show(errorMsg, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation, null);
                        return;
                    }
                }
            }
            else if (appInfo.DisplayName.Contains(DialogStrings.GhCardDisplayName))
            {
                // Only 32886 and 32846 open the card dialog, for instrument setup and sequence
                // setup respectively; any other card id only shows a message.
                switch (applicationId)
                {
                    case "32886":
                        OpenEasyCardTarget(isSequenceSetup: false);
                        break;
                    case "32846":
                        OpenEasyCardTarget(isSequenceSetup: true);
                        break;
                    default:
                        string message = appInfo.DisplayName + " feature is not implemented.";
                        // When no card is inserted, the not-implemented text is replaced by a
                        // prompt saying a card is needed.
                        if (!IsAnyEasyCardInserted())
                        {
                            message = string.Format(DialogStrings.GhCardNeedForMethod, DialogStrings.GhCardDisplayName);
                        }
                        _messageBoxService.Show(message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation, null);
                        break;
                }
            }
            else
            {
                _logger.LogInformation($"Launch {programPath} with {programParameter}");
                // Launches with the parameter exactly as returned by the app library.
                InvokeApp.Launch(programPath, programParameter, false);
            }
        }

        private void OpenEasyCardTarget(bool isSequenceSetup)
        {
            // Queued asynchronously on the UI dispatcher, so the caller returns before the dialog
            // appears.
            _dispatcher?.BeginInvoke(
                new Action(
                    () =>
                    {
                        GhCardViewModel ghCardViewModel = _viewServices.ViewModelFactory.GetOrCreateViewModel<GhCardViewModel>();
                        // The two flags are always set as opposites. They are written to the
                        // shared instance before the open-window check, so they change even when
                        // the method then returns early.
                        ghCardViewModel.IsSequenceSetupLaunch = isSequenceSetup;
                        ghCardViewModel.IsInstrumentSetupLaunch = !isSequenceSetup;

                        // Stops a second modal card dialog from opening, and also stops one when
                        // Application.Current is null.
                        if (IsEasyCardWindowCurrentlyShown())
                        {
                            return;
                        }

                        WindowOptions windowOptions = new WindowOptions
                        {
                            WindowStyle = WindowStyle.None, 
                            Name = WindowNames.GhCard,
                        };

                        bool? dialogResult = _dialogService.ShowModalDialog(ghCardViewModel, windowOptions);

                        // Cancelling or closing without a result (null or false) ends here and no
                        // command is sent.
                        if (dialogResult == null || dialogResult.Value == false)
                        {
                            return;
                        }

                        // The dialog's view model supplies the launch target; a null specification
                        // means nothing is invoked.
                        InvokeSpecification target = ghCardViewModel.GetInvokeSpecification();
                        if (target == null)
                        {
                            return;
                        }

                        // Passes the target to the card view module through the application
                        // controller's module command.
                        _viewServices.ApplicationController.InvokeModuleCommand(ViewNames.GhCardView, HomePageConstants.OpenGhCardTargetApplication, target);
                    }));
        }

        private bool IsAnyEasyCardInserted()
        {
            return _systemModel.IsGatesheadCardInserted;
        }

        private void LaunchAutoSequenceView(string applicationId, string currentStudyName)
        {
            // All three branches open the AcquireX view and set the study name. They differ only
            // in the expander flag: none for 32840 and 32843, the MRU expander for 32841 and
            // 32844, and browse for 32842 and 32845. Any other id does nothing.
            if (applicationId == "32840" || applicationId == "32843")
            {
                _mainWindowViewModel = _viewModelFactory.GetOrCreateViewModel<MainWindowViewModel>();
                _mainWindowViewModel.OpenAcquireXView();

                // Retrieved through GetOrCreateViewModel after the view is opened, then given the
                // study name.
                AcquireXViewModel viewModel = _viewModelFactory.GetOrCreateViewModel<AcquireXViewModel>();
                viewModel.CurrentStudyName = currentStudyName;
            }
            else if (applicationId == "32841" || applicationId == "32844")
            {
                _mainWindowViewModel = _viewModelFactory.GetOrCreateViewModel<MainWindowViewModel>();
                _mainWindowViewModel.OpenAcquireXView();

                AcquireXViewModel viewModel = _viewModelFactory.GetOrCreateViewModel<AcquireXViewModel>();
                viewModel.CurrentStudyName = currentStudyName;
                viewModel.OpenMruFileExpanderClicked = true;
            }
            else if (applicationId == "32842" || applicationId == "32845")
            {
                _mainWindowViewModel = _viewModelFactory.GetOrCreateViewModel<MainWindowViewModel>();
                _mainWindowViewModel.OpenAcquireXView();

                AcquireXViewModel viewModel = _viewModelFactory.GetOrCreateViewModel<AcquireXViewModel>();
                viewModel.CurrentStudyName = currentStudyName;
                viewModel.BrowseExpanderClicked = true;
            }
        }

        public void LaunchWebLink(string productName, string displayLinkName, string webLink)
        {
            // Process.Start returns null when no new process is started, so the null check below
            // covers both that case and a thrown exception.
            Process process = null;
            try
            {
                process = Process.Start(webLink);
            }
            catch (Exception )
            {
                string errorMsg = ErrorStrings.WebLinkLaunchError;
                // Trailing CR and LF are stripped from the link name before formatting; the
                // placeholders get the product name, the link name and an empty string.
                displayLinkName = displayLinkName.TrimEnd('\r', '\n');
                errorMsg = string.Format(errorMsg, productName, displayLinkName, string.Empty);
                _logger.LogError(errorMsg);
                _messageBoxService.Show(errorMsg, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation, null);
            }

            if (process != null)
            {
                // Uses the main window handle as read right after the start, converted to a 32-bit
                // int for the interop call.
                WindowsApi.SetForegroundWindow(process.MainWindowHandle.ToInt32());
            }
        }
    }
}
