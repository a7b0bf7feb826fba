/*
 * Lets the user choose the study (dataset) name for the session, both at startup and on demand
 * from the File menu, and formats that menu item's label. The choose command routes startup calls
 * through StartupHandler and menu calls through a per-user permission check, and both can reach
 * ShowStudyDialog, which builds a capped list of names from the registry provider and the audit
 * database, shows a modal dialog and writes the choice back. A chosen name goes to the registry
 * provider, the audit trail manager, the permission check's audit session and, when not blank, the
 * application title. At startup the command reports through CloseApplication whether the dialog
 * was cancelled.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.Extensions;
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Study;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Main
{
    [Export(typeof(IMainWindowStudyController))]
    internal class MainWindowStudyController : IMainWindowStudyController
    {
        private readonly ILegacyRegistryProvider _legacyRegistryProvider;
        private readonly IAuditTrailManager _auditTrailManager;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IModalDialogService _dialogService;
        private readonly IAccessPermissionCheck _accessPermissionCheck;
        private readonly IApplicationController _applicationController;

        /// <summary>
        /// Gets the change study name command.
        /// </summary>
        public ICommand ChangeStudyNameCommand { get; }

        /// <summary>
        /// Gets the change menu item text command.
        /// </summary>
        public ICommand ChangeMenuItemTextCommand { get; }

        [ImportingConstructor]
        public MainWindowStudyController(IViewDefaultServices viewServices,
            ILegacyRegistryProvider legacyRegistryProvider,
            IAuditTrailManager auditTrailManager)
        {
            _legacyRegistryProvider = legacyRegistryProvider;
            _auditTrailManager = auditTrailManager;
            _viewModelFactory = viewServices.ViewModelFactory;
            _dialogService = viewServices.DialogService;
            _accessPermissionCheck = viewServices.AccessPermissionCheck;
            _applicationController = viewServices.ApplicationController;

            ChangeMenuItemTextCommand = new RelayCommand<MenuCommandItem>(ChangeMenuItemTextCommandExecute);
            ChangeStudyNameCommand = new RelayCommand<ChangeStudyNameCommandArgs>(ChangeStudyNameCommandExecute,
                ChangeStudyNameCommandCanExecute);
        }

        /// <summary>
        /// The command is enabled unless the permission check forbids control 32906, the same
        /// control the menu path checks against the user.
        /// </summary>
        private bool ChangeStudyNameCommandCanExecute(ChangeStudyNameCommandArgs commandArgs)
        {
            return !_accessPermissionCheck.IsControlForbidden(32906u);
        }

        private void ChangeStudyNameCommandExecute(ChangeStudyNameCommandArgs commandArgs)
        {
            // At startup the result goes back to the caller through commandArgs.CloseApplication;
            // the menu path never sets it and discards the dialog's out values.
            if (commandArgs.IsStartUp)
            {
                // Initial display of the change study name dialog during startup.
                commandArgs.CloseApplication = StartupHandler();
            }
            else
            {
                // On demand display of the change study name dialog instigated by user through the File menu option.
                if (!_accessPermissionCheck.IdCheckForUser(32906u,
                    AuthorizationEventStrings.DatasetSelAllowedInMenu, "", false))
                {
                    return;
                }

                // Reached only after the user check passes, and before the dialog opens.
                _auditTrailManager.CommitEvent();
                ShowStudyDialog(false, out _, out _);
            }
        }

        /// <summary>
        /// Returns true only when the dialog is shown at startup and not accepted; the out
        /// parameters stay empty unless a non-blank name was accepted.
        /// </summary>
        private bool ShowStudyDialog(bool isStartUp, out string displayTitle, out string selectedName)
        {
            var closeApplication = false;
            displayTitle = selectedName = string.Empty;

            var studyWindowOptions = new WindowOptions
            {
                IsUserSizable = false,
                IsUserClosable = true,
                IsConstrainedToContentMinMax = true
            };
            var viewModel = _viewModelFactory.GetOrCreateViewModel<ShowStudyNameViewModel>();
            DataSetValsModel studyWindowDisplayModel = _legacyRegistryProvider.RetrieveStudyDisplayName();
            viewModel.Title = string.Format(DialogStrings.ShowStudyNameDialogTitle, studyWindowDisplayModel.DisplayName);
            viewModel.ConfiguredDisplayNameTitle = string.Format(DialogStrings.ShowStudyNameDialogLabel, studyWindowDisplayModel.DisplayName);
            viewModel.IsStartUp = isStartUp;

            var studyWindowModel = _legacyRegistryProvider.RetrieveDataSetList();

            //Construct the lists of dataset names to display

            List<string> dataSetListToDisplay = new List<string>();
            // The list is filled in priority order up to MaximumNumberOfJobsToDisplay: current
            // selection, the blank entry, registry names, then database names. Example with a cap
            // of 3, selection "A", blank allowed and registry list ["A","B","C"]: the result is
            // ["A", blank, "B"], since the second "A" is a duplicate and "C" exceeds the cap. A
            // cap of zero or less leaves the list empty.
            if (dataSetListToDisplay.Count < studyWindowDisplayModel.MaximumNumberOfJobsToDisplay
                    && !string.IsNullOrWhiteSpace(studyWindowModel.SelectedName))
            {
                    dataSetListToDisplay.Add(studyWindowModel.SelectedName.Trim());
            }

            if (dataSetListToDisplay.Count < studyWindowDisplayModel.MaximumNumberOfJobsToDisplay
                                        && studyWindowDisplayModel.IsBlankJobValidSelection)
                                        dataSetListToDisplay.Add(DialogStrings.ShowStudyNameBlankStudyItem);

            foreach (var name in studyWindowModel.ItemList)
            {
                if (dataSetListToDisplay.Count >= studyWindowDisplayModel.MaximumNumberOfJobsToDisplay) break;
                AddItemToDataSetDisplayList(name, dataSetListToDisplay);
            }
            
            // When selection is restricted, only the current selection, the blank entry and the
            // registry list are offered.
            if (!studyWindowDisplayModel.RestrictSelectionToEnteredNames)
            {
                var dbNames = _auditTrailManager.GetDbDatasetNames();
                foreach (var name in dbNames)
                { 
                    if (dataSetListToDisplay.Count >= studyWindowDisplayModel.MaximumNumberOfJobsToDisplay) break;
                    AddItemToDataSetDisplayList(name, dataSetListToDisplay);
                }
            }

            //Add the dataset list strings to the dialog item list
            viewModel.StudyList.AddRange(dataSetListToDisplay);

            // Index 0 is the current selection when one exists, otherwise the blank entry or the
            // first listed name.
            if (viewModel.StudyList.Count > 0)
            {
                //The most recent dataset is selected in the dropdown list
                viewModel.SelectedItem = viewModel.StudyList[0];
            }

            var studyDialogResult = _dialogService.ShowModalDialog(viewModel, studyWindowOptions);
            // ShowModalDialog returns a nullable bool, so both false and null count as not
            // accepted.
            if (studyDialogResult == true)
            {
                string newSelectedName = viewModel.SelectedItem;

                // The blank placeholder is only a display string; it is stored as an empty name.
                if (newSelectedName == DialogStrings.ShowStudyNameBlankStudyItem)
                    newSelectedName = string.Empty;

                _legacyRegistryProvider.UpdateSelectedDataSetName(newSelectedName);
                _auditTrailManager.AddNewDataSetsToDb(viewModel.NewStudysList);

                //Update the FSM AuditTrailManager with the DatasetName used in the Session
                if (!string.IsNullOrWhiteSpace(newSelectedName))
                {
                    displayTitle = studyWindowDisplayModel.DisplayName;
                    selectedName = newSelectedName;
                    _applicationController.CurrentApplicationTitle =
                        $"{_applicationController.ApplicationTitle} - {displayTitle}: {selectedName}";
                }
                // The audit dataset name is set even when the name is empty, while the title
                // changes only for a non-blank name, so choosing blank leaves the previous title
                // in place.
                _auditTrailManager.DatasetName = newSelectedName;
                _accessPermissionCheck.SetAuditDataSetName(newSelectedName, _auditTrailManager.ApplicationAuditSessionObject);
            }
            else if (isStartUp)
            {
                closeApplication = true;
            }

            return closeApplication;
        }

        /// <summary>
        /// Shows the dialog only when authorization is on and control 10973 is not forbidden;
        /// otherwise it reuses the stored display name and selection without asking. Either way it
        /// then applies the resulting name to the title and audit state, so after a cancelled
        /// dialog the audit name becomes empty and true is returned.
        /// </summary>
        private bool StartupHandler()
        {
            var closeApplication = false;
            string displayName;
            string selectedName;
            if (_accessPermissionCheck.IsAuthorizationTurnedOn() &&
                !_accessPermissionCheck.IsControlForbidden(10973u))
            {
                // display the change study name dialog
                closeApplication = ShowStudyDialog(true, out displayName, out selectedName);
            }
            else
            {
                // retrieve the change study name object
                displayName = _legacyRegistryProvider.RetrieveStudyDisplayName().DisplayName;

                //Retrieve the list of datasets for the user profile
                var studyWindowModel = _legacyRegistryProvider.RetrieveDataSetList();
                //Get the name of the selected dataset for the current profile
                selectedName = studyWindowModel.SelectedName;
            }

            // Update the FSM AuditTrailManager with the DatasetName used in the Session
            if (!string.IsNullOrWhiteSpace(selectedName))
            {
                _applicationController.CurrentApplicationTitle =
                    $"{_applicationController.ApplicationTitle} - {displayName}: {selectedName}";
            }
            _auditTrailManager.DatasetName = selectedName;
            _accessPermissionCheck.SetAuditDataSetName(selectedName, _auditTrailManager.ApplicationAuditSessionObject);

            return closeApplication;
        }

        /// <summary>
        /// Only the label text is replaced, and the display name is read from the registry provider
        /// on each execution, so the label follows its current value.
        /// </summary>
        private void ChangeMenuItemTextCommandExecute(MenuCommandItem item)
        {
            var studyItem = _legacyRegistryProvider.RetrieveStudyDisplayName();
            // Just change the display name - leave everything else the same
            item.DisplayName = string.Format(CommandStrings.File_ChangeStudyName_MenuLabel, studyItem.DisplayName);
        }

        /// <summary>
        /// Blank and whitespace-only names are dropped; the duplicate test uses the trimmed name,
        /// e.g. " B" is skipped when "B" is already listed, yet a new name is added as given,
        /// untrimmed.
        /// </summary>
        private void AddItemToDataSetDisplayList(string item, List<string> dataSetListToDisplay)
        {
            if (!string.IsNullOrWhiteSpace(item) &&
                            !dataSetListToDisplay.Contains(item.Trim()))
                dataSetListToDisplay.Add(item);
        }
    }
}
