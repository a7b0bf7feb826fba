/*
 * Connects the card controller and the application shell: it shows or hides a menu separator,
 * prompts the user when a card is inserted or finishes optimizing, opens the card window, and runs
 * the follow-up the user picks there. Card-inserted and optimize-completed events are queued onto
 * the UI dispatcher. The prompt runs there, and a Yes answer queues OpenGhCardWindow. A confirmed
 * window leads to OpenGhCardTargetApplicationCommandExecute, which either switches to sequence
 * setup or launches the instrument setup program. The separator item is shared state created in
 * BuildMenu, and the window-name check keeps a second card window from stacking on the first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using BrimerelFisher.Xcalibur.AppLibManager;
using BrimerelFisher.Xcalibur.AppLibrary;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.GhCard;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Utilities;
using Exception = System.Exception;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using Brimerel.Xcalibur.Common.Models;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Common.Models.GhCard;
using Brimerel.Xcalibur.Common.Models.GhCard.Events;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Main
{
    /// <summary>
    /// Exported through MEF as IMainWindowGhController. The card controller import allows a
    /// default, so the card features here must cope with it being absent.
    /// </summary>
    [Export(typeof(IMainWindowGhController))]
    internal class MainWindowGhController : IMainWindowGhController
    {
        /// <summary>
        /// Null when no card controller export is available. The refresh handler and the command's
        /// CanExecute test for this before using it.
        /// </summary>
        private readonly IGhCardController _gatesHeadCardController;

        private readonly IAcquisitionManager _acquisitionManager;

        private readonly IViewDefaultServices _viewServices;

        private readonly IAppLibManager _appLibManager;

        /// <summary>
        /// Captured once at construction. Without a WPF Application it falls back to the dispatcher
        /// of the constructing thread. All deferred prompts and window openings are queued through
        /// it.
        /// </summary>
        private readonly Dispatcher _dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Created only in BuildMenu. The refresh and card-inserted handlers set IsVisible without
        /// a null check, so BuildMenu must run before those events are raised.
        /// </summary>
        private MenuSeparatorItem _gatesHeadCardSeparatorMenuItem;
        
        public ICommand OpenGhCardTargetApplicationCommand { get; }

        
        /// <summary>
        /// Its parameter is a GhCardInitializationCommandArgs. It can execute only when a card is
        /// inserted and the configuration is not GradientOnly.
        /// </summary>
        public ICommand GhCardInitializationCommand { get; }

        [ImportingConstructor]
        public MainWindowGhController(
            [Import(AllowDefault = true)] IGhCardController gatesHeadCardController, 
            IAcquisitionManager acquisitionManager, 
            IAppLibManager appLibManager, 
            IViewDefaultServices viewServices)
        {
            _viewServices = viewServices;
            _appLibManager = appLibManager;
            _acquisitionManager = acquisitionManager;

            // Card events are subscribed only when a controller was imported, so the handlers
            // below can use the controller without testing for null.
            if (gatesHeadCardController != null)
            {
                _gatesHeadCardController = gatesHeadCardController;
                _gatesHeadCardController.CurrentEasyCardInserted += OnGhCardInserted;
                _gatesHeadCardController.CurrentEasyCardOptimizeCompleted += OnGhCardOptimizeCompleted;
                _gatesHeadCardController.CurrentDeviceSourceChanged += OnGhDeviceSourceChanged;
                _gatesHeadCardController.CurrentDeviceSourceDetected += OnGhDeviceSourceDetected;
            }

            // These application events are subscribed even without a card controller, which is why
            // OnGhRefreshView handles the null controller itself.
            _viewServices.ApplicationController.RequestRefreshView += OnGhRefreshView;
            _viewServices.ApplicationController.ModuleCommandInvoked += ApplicationControllerModuleCommandInvoked;

            GhCardInitializationCommand = new RelayCommand<GhCardInitializationCommandArgs>(
                GhCardInitializationCommandExecute,
                GhCardInitializationCommandCanExecute);

            OpenGhCardTargetApplicationCommand = new RelayCommand<InvokeSpecification>(
                OpenGhCardTargetApplicationCommandExecute);
        }

        /// <summary>
        /// Adds a separator that starts hidden and is shown later by the refresh and insert
        /// handlers. It also adds a menu-visibility item bound to the initialization command at
        /// order 1000. Both items take the owner of the given action menu.
        /// </summary>
        public void BuildMenu(MenuGroupItem actionMenu)
        {
            _gatesHeadCardSeparatorMenuItem = _viewServices.MenuService.CreateMenuSeparatorItem();
            _gatesHeadCardSeparatorMenuItem.MenuOwner = actionMenu.MenuOwner;
            _gatesHeadCardSeparatorMenuItem.IsVisible = false;
            actionMenu.Items.Add(_gatesHeadCardSeparatorMenuItem);

            var gatesHeadCardMenuVisibilityCommand = _viewServices.MenuService.CreateMenuVisibilityCommandItem();
            gatesHeadCardMenuVisibilityCommand.DisplayName = string.Format(CommandStrings.Action_EasyCard_MenuLabel, DialogStrings.GhCardDisplayName);
            gatesHeadCardMenuVisibilityCommand.Command = GhCardInitializationCommand;
            gatesHeadCardMenuVisibilityCommand.Order = 1000;
            gatesHeadCardMenuVisibilityCommand.MenuOwner = actionMenu.MenuOwner;
            actionMenu.Items.Add(gatesHeadCardMenuVisibilityCommand);
        }
        

        /// <summary>
        /// Asks each savable in order to save and returns true at the first one that reports
        /// success. Any later items are not visited. Items implementing IGhSavable are saved
        /// through SaveByGhSourceChange with the switch direction, and the rest use Save. A
        /// non-empty list where nothing saves returns false with no dialog.
        /// </summary>
        public bool BackendRequestedPromptBeforeApplicationClosing(List<ISavable> toSaveList, bool switchToGh)
        {
            foreach (ISavable savable in toSaveList)
            {
                var ghSavable = savable as IGhSavable;
                if (ghSavable != null)
                {
                    if (ghSavable.SaveByGhSourceChange(switchToGh))
                    {
                        return true;
                    }

                    continue;
                }

                if (savable.Save())
                {
                    return true;
                }
            }

            // Got nothing to save.... user must acknowledge for idle GUI.
            if (toSaveList.Count <= 0)
            {
                // The dialog only allows closing the application; both save buttons are disabled.
                // The message text depends on whether the switch is to or away from the Gatehead
                // source.
                var dataContext = _viewServices.ViewModelFactory.GetOrCreateViewModel<DeviceSourceChangedViewModel>();

                var message = switchToGh
                    ? AppStrings.ApplicationClosingMessageGhSourceChange
                    : AppStrings.ApplicationClosingMessageSourceChange;

                dataContext.Message = string.Format(message, DialogStrings.GatesheadDisplayName);
                dataContext.EnableSaveAndCloseButton = false;
                dataContext.EnableSaveAsAndCloseButton = false;
                dataContext.EnableCloseAppButton = true;

                _viewServices.DialogService.ShowModalDialog(dataContext);
            }

            return false;
        }


        #region private methods
        /// <summary>
        /// Returns true when there is no WPF Application. In that case every prompt and window path
        /// that checks it stops early.
        /// </summary>
        private static bool IsGhCardWindowCurrentlyShown()
        {
            if (Application.Current != null)
            {
                // Detection relies on the window name WindowNames.GhCard set in OpenGhCardWindow;
                // naming the window differently breaks the check and allows stacked dialogs.
                if (!Application.Current.Windows.OfType<Window>().Any(n => n.Name == WindowNames.GhCard))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the separator only while a card is inserted and the configuration is not
        /// GradientOnly. Without a controller it is always hidden.
        /// </summary>
        private void OnGhRefreshView(object sender, EventArgs e)
        {
            if (_gatesHeadCardController == null)
            {
                _gatesHeadCardSeparatorMenuItem.IsVisible = false;
                return;
            }

            _gatesHeadCardSeparatorMenuItem.IsVisible = _gatesHeadCardController.CardInserted
                                                        && _viewServices.ApplicationController.SystemModel.GatesheadConfiguration
                                                                .GatesheadConfigurationType != GhConfigurationType.GradientOnly;
        }

        /// <summary>
        /// The separator here follows CardInserted alone, without the configuration test used on
        /// refresh.
        /// </summary>
        private void OnGhCardInserted(object sender, GhCardInsertedEventArgs e)
        {
            _gatesHeadCardSeparatorMenuItem.IsVisible = _gatesHeadCardController.CardInserted;

            var configurationType = _viewServices.ApplicationController.SystemModel.GatesheadConfiguration.GatesheadConfigurationType;
            var configurationCanSupportTandemMode = _viewServices.ApplicationController.SystemModel.GatesheadConfiguration.CanLcSupportTandemMode;

            // No prompt for GradientOnly, or for card "1" in TandemWorking when the LC cannot
            // support tandem mode. For example, TandemWorking without tandem support and card "2"
            // still prompts.
            if (configurationType == GhConfigurationType.GradientOnly
                || (configurationType == GhConfigurationType.TandemWorking && !configurationCanSupportTandemMode && e.CardId == "1"))
            {
                return;
            }

            // The prompt is queued on the dispatcher rather than shown inside the event handler.
            _dispatcher?.BeginInvoke(new Action(() =>
            {
                GhCardInitializationCommandPromptOrNotExecute(e.CardId);
                
            }));
        }

        /// <summary>
        /// A device source change away from the card source asks the application to close with the
        /// SwitchToNonGh reason.
        /// </summary>
        private void OnGhDeviceSourceChanged(object sender, GhDeviceSourceChangedEventArgs e)
        {
            _viewServices.ApplicationController.RequestCloseApplication(CloseRequestEnum.SwitchToNonGh);
        }

        /// <summary>
        /// Detecting the card device source asks for closing with the SwitchToGh reason.
        /// </summary>
        private void OnGhDeviceSourceDetected(object sender, GhDeviceSourceDetectedEventArgs e)
        {
            _viewServices.ApplicationController.RequestCloseApplication(CloseRequestEnum.SwitchToGh);
        }

        private bool IsInAcquisitionState()
        {
            // Blocks on the task's Result, so the caller waits synchronously for the run state.
            // Null info counts as not acquiring, while Acquiring and Paused both count as
            // acquiring.
            var runStateModelInfo = _acquisitionManager.GetRunStateInfo(true, "").Result;

            return runStateModelInfo != null && (runStateModelInfo.AcqRunState == AcqusitionRunState.Acquiring
                                                 || runStateModelInfo.AcqRunState == AcqusitionRunState.Paused);
        }

        /// <summary>
        /// Runs after optimization finishes. It does nothing when the card window is open. An
        /// optimized card gets an information popup, and a card with no recognised failure gets
        /// nothing.
        /// </summary>
        private void GhCardInitializationWithErrorCommandPromptOrNotExecute(string cardId, GhCardStatus status)
        {
            if (IsGhCardWindowCurrentlyShown())
            {
                return;
            }

            if (status.IsOptimized)
            {
                ShowCompleteMessagePopUp(cardId);
                return;
            }

            string errorNameString = string.Empty;
            // An LC failure or timeout takes precedence over any MS state when naming the failed
            // step.
            if (status.LcOptimizeState == LcOptimizeState.Failure 
                || status.LcOptimizeState == LcOptimizeState.Timeout)
            {
                errorNameString = DialogStrings.GhCardLCStabilization;
            }
            else if (status.MsOptimizeState == MsOptimizeState.Failure
                     || status.MsOptimizeState == MsOptimizeState.Timeout)
            {
                // MS failures are named stabilization only when the previous MS state was
                // StabilizationStart; otherwise they are named optimization.
                errorNameString = status.PreviousMsOptimizeState == MsOptimizeState.StabilizationStart
                                      ? DialogStrings.GhCardMSStabilization
                                      : DialogStrings.GhCardOptimization;
            }
            
            if (string.IsNullOrEmpty(errorNameString))
            {
                return;
            }

            // The timeout wording is used if either state timed out, even when the named step came
            // from the other. For example, an LC Failure with an MS Timeout names LC stabilization
            // but says timed out.
            string messagePrompt = (status.MsOptimizeState == MsOptimizeState.Timeout 
                                    || status.LcOptimizeState == LcOptimizeState.Timeout)
                                       ? DialogStrings.GhCardTimedOut
                                       : DialogStrings.GhCardError;

            DoGhCardInitializationWithErrorCommandPrompt(cardId, messagePrompt, errorNameString);
        }

        /// <summary>
        /// Brings the main window to the foreground before the OK-only message box so the notice is
        /// not hidden behind other windows.
        /// </summary>
        private void ShowCompleteMessagePopUp(string cardId)
        {
            var cardPosition = ConvertCardIdToCardPos(cardId) + " " + DialogStrings.GhCardDisplayName;
            var messagePrompt = string.Format(DialogStrings.GhCardOptimizationComplete, cardPosition);

            WindowsApi.SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle.ToInt32());

            _viewServices.MessageBoxService.Show(
                messagePrompt,
                AppStrings.ApplicationTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Asterisk);
        }

        private void DoGhCardInitializationWithErrorCommandPrompt(string cardId, string messagePrompt, string errorNameString)
        {
            var cardPosition = ConvertCardIdToCardPos(cardId) + " " + DialogStrings.GhCardDisplayName;

            // messagePrompt is a format string: the failed-step name fills the first slot and the
            // card position text fills the second.
            messagePrompt = string.Format(messagePrompt, errorNameString, cardPosition);

            // Uses the Yes/No prompt with an exclamation icon, so answering Yes opens the card
            // window for retry or inspection.
            ShowGhCardPromptMessage(cardId, messagePrompt, MessageBoxImage.Exclamation);
        }

        private void GhCardInitializationCommandPromptOrNotExecute(string cardId)
        {
            if (IsGhCardWindowCurrentlyShown())
            {
                return;
            }

            DoGhCardInitializationCommandPrompt(cardId);
        }

        private void DoGhCardInitializationCommandPrompt(string cardId)
        {
            var cardPosition = ConvertCardIdToCardPos(cardId);

            var detectPrompt = string.Format(DialogStrings.GhCardInsertedChildPrompt, cardPosition, DialogStrings.GhCardDisplayName);

            // During an acquisition the prompt adds the ignore text instead of the optimize offer.
            // A Yes answer still opens the card window in both cases.
            if (IsInAcquisitionState())
            {
                var messagePrompt = detectPrompt + " " + DialogStrings.GhCardInsertedIgnorePrompt;

                ShowGhCardPromptMessage(cardId, messagePrompt);
            }
            else
            {
                var optimizePrompt = string.Format(
                    DialogStrings.GhCardInsertedOptimizePrompt,
                    DialogStrings.GhCardDisplayName);

                var messagePrompt = detectPrompt + " " + optimizePrompt;

                ShowGhCardPromptMessage(cardId, messagePrompt, MessageBoxImage.Question);
            }
        }

        /// <summary>
        /// Only a Yes answer acts. The window opening is queued on the dispatcher instead of being
        /// called directly, and nothing happens if the dispatcher is null.
        /// </summary>
        private void ShowGhCardPromptMessage(string cardId, string message, MessageBoxImage messageBoxImage = MessageBoxImage.Question)
        {
            WindowsApi.SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle.ToInt32());

            if (_viewServices.MessageBoxService.Show(
                    message,
                    AppStrings.ApplicationTitle,
                    MessageBoxButton.YesNo,
                    messageBoxImage) == MessageBoxResult.Yes)
            {
                _dispatcher?.BeginInvoke(new Action(() =>
                {
                    OpenGhCardWindow(cardId);
                }));
            }
        }

        private void OnGhCardOptimizeCompleted(object sender, GhCardOptimizeCompletedEventArgs e)
        {
            // Queued onto the UI dispatcher so the status checks and message boxes run there.
            _dispatcher?.BeginInvoke(new Action(() =>
            {
                GhCardInitializationWithErrorCommandPromptOrNotExecute(e.CardId, e.Status);
            }));
        }

        private bool GhCardInitializationCommandCanExecute(GhCardInitializationCommandArgs args)
        {
            if (_gatesHeadCardController == null)
            {
                return false;
            }

            return _gatesHeadCardController.CardInserted
                   && _viewServices.ApplicationController.SystemModel.GatesheadConfiguration.GatesheadConfigurationType 
                        != GhConfigurationType.GradientOnly;
        }

        private void GhCardInitializationCommandExecute(GhCardInitializationCommandArgs args)
        {
            // A null argument becomes an empty card id with no prompt and no acquisition check,
            // which opens the window directly with that empty id.
            if (args == null)
            {
                args = new GhCardInitializationCommandArgs(string.Empty, false, false);
            }

            if (args.PromptUser)
            {
                DoGhCardInitializationCommandPrompt(args.CardId);
            }
            else
            {
                DoGhCardInitializationCommand(args.CheckAcquisition, args.CardId);
            }
        }

        /// <summary>
        /// Opens the card window unless one is already shown. When checkAcquisition is set and a
        /// run is active, it prompts instead.
        /// </summary>
        private void DoGhCardInitializationCommand(bool checkAcquisition = false, string cardId = "")
        {
            if (IsGhCardWindowCurrentlyShown())
            {
                return;
            }

            // With checkAcquisition the user is warned during a run, and the window is queued
            // only when the user answers Yes.
            if (checkAcquisition && IsInAcquisitionState())
            {
                var cardPosition = ConvertCardIdToCardPos(cardId);

                var detectPrompt = string.Format(DialogStrings.GhCardInsertedChildPrompt, cardPosition, DialogStrings.GhCardDisplayName);
                var messagePrompt = detectPrompt + " " + DialogStrings.GhCardInsertedIgnorePrompt;

                // Here the prompt itself decides; a Yes answer still queues the window through
                // ShowGhCardPromptMessage.
                ShowGhCardPromptMessage(cardId, messagePrompt);
                return;
            }

            _dispatcher?.BeginInvoke(new Action(() =>
            {
                OpenGhCardWindow(cardId);
            }));
        }

        private void OpenGhCardWindow(string cardId)
        {
            // The view model gets the card id before the shown-window check, so a repeated call
            // updates CardId even when it then returns.
            var dataContext = _viewServices.ViewModelFactory.GetOrCreateViewModel<GhCardViewModel>();
            dataContext.CardId = cardId;

            if (IsGhCardWindowCurrentlyShown())
            {
                return;
            }

            // The window name set here is what IsGhCardWindowCurrentlyShown searches for to detect
            // an open card window.
            var windowOptions = new WindowOptions
            {
                WindowStyle = WindowStyle.None,
                Name = WindowNames.GhCard
            };

            var dialogResult =_viewServices.DialogService.ShowModalDialog(dataContext, windowOptions);

            // Only a dialog result of true continues. Null or false means the user left the card
            // window without choosing a follow-up.
            if (dialogResult != null && (bool)dialogResult)
            {
                var invokeSpecification = dataContext.GetInvokeSpecification();
                if (invokeSpecification != null)
                {
                    OpenGhCardTargetApplicationCommandExecute(invokeSpecification);
                }
            }
        }

        /// <summary>
        /// Handles two targets and ignores any other target, as well as a null specification.
        /// SetupAcquisition switches to the sequence setup view and, through the view-change
        /// callback, sends it the new-sequence command with the selections. AdvancedSetup launches
        /// the instrument setup program.
        /// </summary>
        private void OpenGhCardTargetApplicationCommandExecute(InvokeSpecification invokeSpecification)
        {
            if (invokeSpecification != null)
            {
                if (invokeSpecification.Target == InvokeSpecification.InvokeTarget.SetupAcquisition)
                {
                    var changeViewCommandArgs = new ChangeViewCommandArgs(
                        ViewNames.SequenceSetupView,
                        (a) =>
                        {
                            _viewServices.ApplicationController.InvokeModuleCommand(
                                ViewNames.SequenceSetupView,
                                HomePageConstants.NewSequenceForGhCommand,
                                invokeSpecification.Selections);
                        });

                    _viewServices.ApplicationController.ShowView(changeViewCommandArgs);
                }
                else if (invokeSpecification.Target == InvokeSpecification.InvokeTarget.AdvancedSetup)
                {
                    const string instCalAppId = HomePageConstants.InstrumentSetupId;

                    // Looked up outside the try block, so a failure in this lookup is not caught
                    // by the handler below.
                    AppInfo targetInfo = _appLibManager.GetAppInfoByAppId(instCalAppId, new LastRunData());

                    try
                    {
                        // A null or empty method list launches with no arguments. Otherwise the
                        // entry at StartingCardPosition is passed quoted after /default, and an
                        // out-of-range position throws inside the try and is reported.
                        if ((invokeSpecification.Selections.CardMethodInfo?.Count ?? 0) > 0)
                        {
                            InvokeApp.Launch(
                                targetInfo.ProgramPath,
                                $"/default \"{invokeSpecification.Selections.CardMethodInfo[invokeSpecification.Selections.StartingCardPosition]}\"",
                                false,
                                false,
                                false);
                        }
                        else
                        {
                            InvokeApp.Launch(targetInfo.ProgramPath, string.Empty, false, false, false);
                        }
                    }
                    catch (Exception)
                    {
                        var errorMessage = string.Format(ErrorStrings.RoadmapAppLaunchError, "Instrument Setup");
                        _viewServices.Logger.LogError(errorMessage);
                        _viewServices.MessageBoxService.Show(
                            errorMessage,
                            AppStrings.ApplicationTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// Maps "1" and "2" to their position strings. Any other id, including empty or null, logs
        /// an error and returns the literal "unknown".
        /// </summary>
        private string ConvertCardIdToCardPos(string cardId)
        {
            var cardPos = "unknown";
            if (cardId == "1")
            {
                cardPos = DialogStrings.GhCardPosition1;
            }
            else if (cardId == "2")
            {
                cardPos = DialogStrings.GhCardPosition2;
            }
            else
            {
                _viewServices.Logger?.LogError("Unknown " + DialogStrings.GhCardDisplayName + " inserted.");
            }

            return cardPos;
        }

        /// <summary>
        /// Routes the target-application command raised by the card view module to the public
        /// command, passing the module's command parameters through unchanged.
        /// </summary>
        private void ApplicationControllerModuleCommandInvoked(object sender, ModuleCommandInvokedArgs e)
        {
            if (e.ModuleName == ViewNames.GhCardView
                && e.CommandName == HomePageConstants.OpenGhCardTargetApplication)
            {
                OpenGhCardTargetApplicationCommand.Execute(e.CommandParameters);
            }
        }
        #endregion
    }
}
