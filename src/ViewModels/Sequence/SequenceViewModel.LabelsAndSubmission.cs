/*
 * Manages the five user-defined column headings, the column arrangement dialog, and the submission
 * of sequence rows for acquisition, plus smaller editor event handlers for tray names, undo
 * tooltips, file and folder requests, module commands, the MRU menu, fill-down vial tracking and
 * the LC panel method. The column code shares five collections: displayed and available labels,
 * displayed and available names, and displayed widths. These must stay aligned by index, because
 * labels are matched to names and widths by position. Submission runs SubmitSequence, then
 * ShowExperimentSettingsAndSubmit, then ValidateInstrumentAndSubmit, which checks rows, priority
 * and experiment validity before SubmitAcquisition hands a cloned sequence to the experiment
 * manager. EquilibrateLcConfirmation enters the same chain at ValidateInstrumentAndSubmit once
 * equilibration is stopped or acquisition is paused.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.Extensions;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Constants;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.ViewModels.EquilibrateLC;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.HomePage.Views.Sequence;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel.Auditing;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using Brimerel.Xcalibur.Common.Models.Devices;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    internal partial class SequenceViewModel : ProvideCommandsViewModelBase, ISavable, IGhSavable, IUseTrayName
    {
        /// <summary>
        /// Opens the heading dialog and, only on confirmation, pushes the five new headings into
        /// the column lists, the audit trail, the user settings and the open sequence, in that
        /// order.
        /// </summary>
        private void ShowUserLabelsDialogCommandExecute()
        {
            var userLabelsWindowOptions = new WindowOptions()
            {
                IsUserSizable = false,
                IsUserClosable = true,
                IsConstrainedToContentMinMax = true
            };

            // The dialog starts from the saved headings, so untouched fields keep their current
            // values.
            _userLabelsViewModel.SetSettingUserLabels(_applicationController.UserSettings.UserLabels);

            // Only an explicit true result applies the edit; false or no result leaves settings,
            // columns and audit untouched.
            if (_dialogService.ShowModalDialog(_userLabelsViewModel, userLabelsWindowOptions) == true)
            {
                // When the user labels are changed the UserLabel columns will need to be reformatted.
                SequenceEditor.MarkAllItemsDirty();

                // The column labels are refreshed here, and the audit below compares the
                // still-unchanged settings against the dialog, so both steps must run before the
                // settings are overwritten; moved after, the audit would see no differences.
                UpdateColumnArrangementDialogUserLabels(_userLabelsViewModel);

                //Add audit entry
                UserLabelsChangeAudit();

                // if the headings are different the new value are saved to UC_global
                _applicationController.UserSettings.UserLabels[0] = _userLabelsViewModel.UserLabel1;
                // UserLabels is read at indexes 0 to 4 for headings 1 to 5, so it must hold at
                // least five entries.
                _applicationController.UserSettings.UserLabels[1] = _userLabelsViewModel.UserLabel2;
                _applicationController.UserSettings.UserLabels[2] = _userLabelsViewModel.UserLabel3;
                _applicationController.UserSettings.UserLabels[3] = _userLabelsViewModel.UserLabel4;
                _applicationController.UserSettings.UserLabels[4] = _userLabelsViewModel.UserLabel5;

                //Reset the current sequence userlabels
                SequenceEditor.UserLabel1 = _userLabelsViewModel.UserLabel1;
                // The open sequence takes the same five headings, so the editor and the saved
                // settings match after the dialog closes.
                SequenceEditor.UserLabel2 = _userLabelsViewModel.UserLabel2;
                SequenceEditor.UserLabel3 = _userLabelsViewModel.UserLabel3;
                SequenceEditor.UserLabel4 = _userLabelsViewModel.UserLabel4;
                SequenceEditor.UserLabel5 = _userLabelsViewModel.UserLabel5;
            }
        }

        /// <summary>
        /// Each heading is compared on its own, so changing only heading 2 from "Batch" to "Lot"
        /// writes one audit record, named "Heading 2".
        /// </summary>
        private void UserLabelsChangeAudit()
        {
            AuditOneUserLabelChange(_applicationController.UserSettings.UserLabels[0], _userLabelsViewModel.UserLabel1, "Heading 1");
            AuditOneUserLabelChange(_applicationController.UserSettings.UserLabels[1], _userLabelsViewModel.UserLabel2, "Heading 2");
            AuditOneUserLabelChange(_applicationController.UserSettings.UserLabels[2], _userLabelsViewModel.UserLabel3, "Heading 3");
            AuditOneUserLabelChange(_applicationController.UserSettings.UserLabels[3], _userLabelsViewModel.UserLabel4, "Heading 4");
            AuditOneUserLabelChange(_applicationController.UserSettings.UserLabels[4], _userLabelsViewModel.UserLabel5, "Heading 5");
        }

        /// <summary>
        /// Writes a record only when the text differs by ordinal, case-sensitive comparison; a
        /// change from null to an empty string also counts as a change.
        /// </summary>
        private void AuditOneUserLabelChange(string oldLabel, string newLabel, string headingName)
        {
            if (oldLabel != newLabel)
            {
                // The single record is wrapped in a list and passed as an array because
                // LogHistoryRecords takes a batch.
                var records = new List<HistoryRecord>();
                var record = new HistoryRecord()
                {
                    ChangeType = SequenceEditorStrings.AutoEditHistoryChangeType,
                    ItemChanged = headingName,
                    OldValue = oldLabel,
                    NewValue = newLabel,
                    OldRow = "NA",
                    NewRow = "NA",
                };
                // A heading is not tied to any sequence row, so both row fields are written as
                // "NA".
                records.Add(record);
                _auditTrailManager.LogHistoryRecords(records.ToArray());
            }
        }

        /// <summary>
        /// A user label column can sit in either the displayed or the available list, so both pairs
        /// are rewritten.
        /// </summary>
        private void UpdateColumnArrangementDialogUserLabels(UserLabelsViewModel viewModel)
        {
            SetUserLabelColumnsInCollection(_displayedColumnLabels, _displayedColumnNames, viewModel);
            SetUserLabelColumnsInCollection(_availableColumnLabels, _availableColumnNames, viewModel);
        }

        /// <summary>
        /// Walks the labels by index and reads the name at the same index, so names must be at
        /// least as long as labels. A blank or whitespace heading falls back to that column's
        /// empty-label text. For example, if names[3] is UserLabel2 and the dialog's UserLabel2 is
        /// "  ", labels[3] becomes EmptyUserLabel2_ColumnName.
        /// </summary>
        private void SetUserLabelColumnsInCollection(ObservableCollection<string> labels, ObservableCollection<string> names, UserLabelsViewModel viewModel)
        {
            // Columns whose name matches none of the five user label names keep their label
            // unchanged.
            for (var idx = 0; idx < labels.Count; idx++)
                if (names[idx] == UserLabel1)
                {
                    labels[idx] = string.IsNullOrWhiteSpace(viewModel.UserLabel1) ? SampleColumns.EmptyUserLabel1_ColumnName : viewModel.UserLabel1;
                }
                else if (names[idx] == UserLabel2)
                {
                    labels[idx] = string.IsNullOrWhiteSpace(viewModel.UserLabel2) ? SampleColumns.EmptyUserLabel2_ColumnName : viewModel.UserLabel2;
                }
                else if (names[idx] == UserLabel3)
                {
                    labels[idx] = string.IsNullOrWhiteSpace(viewModel.UserLabel3) ? SampleColumns.EmptyUserLabel3_ColumnName : viewModel.UserLabel3;
                }
                else if (names[idx] == UserLabel4)
                {
                    labels[idx] = string.IsNullOrWhiteSpace(viewModel.UserLabel4) ? SampleColumns.EmptyUserLabel4_ColumnName : viewModel.UserLabel4;
                }
                else if (names[idx] == UserLabel5)
                {
                    labels[idx] = string.IsNullOrWhiteSpace(viewModel.UserLabel5) ? SampleColumns.EmptyUserLabel5_ColumnName : viewModel.UserLabel5;
                }
        }

        /// <summary>
        /// Maps a column name to the heading stored in user settings, with the same blank fallback
        /// as the dialog path. It returns null for any other column, and the caller uses that null
        /// to keep the original label.
        /// </summary>
        private string GetUserLabelColumnNameForDisplay(string originalName)
        {
            string nameForDisplay = null;

            if (originalName == UserLabel1)
            {
                nameForDisplay = string.IsNullOrWhiteSpace(_applicationController.UserSettings.UserLabels[0]) ? 
                    SampleColumns.EmptyUserLabel1_ColumnName : _applicationController.UserSettings.UserLabels[0];
            }
            else if (originalName == UserLabel2)
            {
                nameForDisplay = string.IsNullOrWhiteSpace(_applicationController.UserSettings.UserLabels[1]) ? 
                    SampleColumns.EmptyUserLabel2_ColumnName : _applicationController.UserSettings.UserLabels[1];
            }
            else if (originalName == UserLabel3)
            {
                nameForDisplay = string.IsNullOrWhiteSpace(_applicationController.UserSettings.UserLabels[2]) ?
                    SampleColumns.EmptyUserLabel3_ColumnName : _applicationController.UserSettings.UserLabels[2];
            }
            else if (originalName == UserLabel4)
            {
                nameForDisplay = string.IsNullOrWhiteSpace(_applicationController.UserSettings.UserLabels[3]) ?
                    SampleColumns.EmptyUserLabel4_ColumnName : _applicationController.UserSettings.UserLabels[3];
            }
            else if (originalName == UserLabel5)
            {
                nameForDisplay = string.IsNullOrWhiteSpace(_applicationController.UserSettings.UserLabels[4]) ?
                    SampleColumns.EmptyUserLabel5_ColumnName : _applicationController.UserSettings.UserLabels[4];
            }

            return nameForDisplay;
        }
        /// <summary>
        /// Shows the arrangement dialog filled with the current lists and widths, and copies the
        /// user's arrangement back only on confirmation.
        /// </summary>
        private void ShowColumnArrangementCommandExecute()
        {
            var arrangementWindowOptions = new WindowOptions()
            {
                IsUserSizable = false,
                IsUserClosable = true,
                IsConstrainedToContentMinMax = true
            };

            // The dialog view model is refilled from the current collections each time before it
            // is shown.
            var arrangementViewModel = _viewModelFactory.GetOrCreateViewModel<ColumnArrangementDialogViewModel>();
            arrangementViewModel.SetColumnsInfo(_availableColumnLabels,
                                                _displayedColumnLabels,
                                                _displayedColumnNames,
                                                _availableColumnNames,
                                                SequenceEditor.ColumnWidths);

            // Cancelling or closing the dialog without a true result leaves every column list and
            // the editor layout unchanged.
            if (_dialogService.ShowModalDialog(arrangementViewModel, arrangementWindowOptions) == true)
            {
                UpdateColumnsInfo(arrangementViewModel);

                //When the column rearrangement occurs its' impact row width needs to be updated
                SequenceEditor.MarkAllItemsDirty();
            }
        }

        /// <summary>
        /// Clears and refills the existing collections instead of replacing them, so any code
        /// holding these instances sees the new contents.
        /// </summary>
        private void UpdateColumnsInfo(ColumnArrangementDialogViewModel viewModel)
        {
            _availableColumnLabels.Clear();
            _availableColumnLabels.AddRange(viewModel.GetAvailableColumnLabels());

            _displayedColumnLabels.Clear();
            _displayedColumnLabels.AddRange(viewModel.GetDisplayColumnLabels());

            _displayedColumnWidths.Clear();
            _displayedColumnWidths.AddRange(viewModel.GetDisplayColumnWidths());

            _displayedColumnNames.Clear();
            _displayedColumnNames.AddRange(viewModel.GetDisplayColumnNames());

            _availableColumnNames.Clear();
            _availableColumnNames.AddRange(viewModel.GetAvailableColumnNames());

            // The editor receives array copies of the widths and names; both come from the
            // dialog's displayed lists, so their order matches.
            SequenceEditor.ColumnWidths = _displayedColumnWidths.ToArray();
            SequenceEditor.Columns = _displayedColumnNames.ToArray();
        }

        /// <summary>
        /// Null settings, or settings with no processing option checked, start nothing.
        /// </summary>
        private void SequenceViewControllerRequestSubmitProcessing(object sender, DataProcessSettings settings)
        {
            if (settings != null && settings.AnyProcessingChecked)
            {
                SubmitProcessing(settings);
            }
        }

        /// <summary>
        /// Empty or null messages are dropped without a message box.
        /// </summary>
        private void SequenceViewControllerRequestShowErrorMessage(object sender, string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                _messageBoxService.Show(message, AppStrings.AcquisitionServer, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Writes the layout arrays currently held in the sequence info. To store the editor's live
        /// layout, SaveColumnArrangementToSequenceInfo has to run first.
        /// </summary>
        private void SaveColumnArrangementToRegistry()
        {
            var model = new HomePageLayoutModel
            {
                Arrangement = _currentSequence.Info.TypeToColumnPosition,
                Grid = _currentSequence.Info.ColumnWidth,
            };
            _legacyRegistryProvider.WriteSequenceEditorColumnsAndWidthsToRegistry(model);
        }

        /// <summary>
        /// Rebuilds the sequence info's column position and width arrays from the displayed and
        /// available lists, so the saved sequence reflects the editor layout.
        /// </summary>
        internal void SaveColumnArrangementToSequenceInfo()
        {
            // colPosArr shows a map relation between the sample information column and the columns in sequence editor.
            // Example:
            //          colPosArr[0]=0 means the first column(File Name) in sample information is the first column in sequence editor
            //          colPosArr[12]=16 means the 13th column(Standard Amount) in sample information is the 17th column in sequence editor
            var colPosArr = new short[_currentSequence.Info.TypeToColumnPosition.Length];
            // Both arrays start at zero, so any slot the loop does not reach is saved as position
            // 0 and width 0.
            var colWidthArr = new short[_currentSequence.Info.ColumnWidth.Length];
            // The calibration file column is added or removed first, so the position lookups below
            // see the lists that match the current bracket type.
            ShowHideCalFile();

            // Stops one short of ColumnLabels.Length, so the last label is never mapped and keeps
            // the zero defaults.
            for (int i = 0; i < ColumnLabels.Length - 1; i++)
            {
                var originalName = ColumnLabels[i];

                //Test if this name is a user label, in case it is replace it with the actual name of the user label
                var nameForDisplay = GetUserLabelColumnNameForDisplay(originalName);
                if (nameForDisplay != null)
                {
                    originalName = nameForDisplay;
                }

                // Lookups go by display label, which is why user label columns are translated to
                // their heading text just above.
                var displayNameIndex = _displayedColumnLabels.IndexOf(originalName);
                var displayItemCount = _displayedColumnLabels.Count;

                // Width -1 marks a column that is not displayed; only displayed columns carry a
                // real width.
                colWidthArr[i] = -1;
                // A displayed column's position is its index in the displayed list.
                if (displayNameIndex >= 0)
                {
                    var colPos = (short)displayNameIndex;
                    colPosArr[i] = colPos;
                    // The width is read at the same index in the editor's widths, which relies on
                    // those widths lining up with _displayedColumnLabels.
                    colWidthArr[i] = (short)SequenceEditor.ColumnWidths[displayNameIndex];
                }
                else
                {
                    // Hidden columns are numbered after all displayed ones. For example, with 10
                    // displayed columns, a label at available index 2 gets position 12.
                    var nameIndex = _availableColumnLabels.IndexOf(originalName);
                    if (nameIndex >= 0)
                    {
                        colPosArr[i] = (short)(nameIndex + displayItemCount);
                    }
                    else
                    {
                        // A label found in neither list is given the fixed position 20.
                        colPosArr[i] = 20;
                    }
                }
            }

            // SequenceEditor LayoutPropertiy does not support notification, so no need to call Clone() here
            Array.Copy(colPosArr, _currentSequence.Info.TypeToColumnPosition, colPosArr.Length);
            // Both arrays are copied into the existing sequence info arrays, which keeps their
            // identity and length.
            Array.Copy(colWidthArr, _currentSequence.Info.ColumnWidth, colWidthArr.Length);
        }

        /// <summary>
        /// Keeps the calibration file column only for sequences without a bracket type, adding it
        /// back or removing it as the bracket setting requires.
        /// </summary>
        private void ShowHideCalFile()
        {
            // Calibration file column is only available when no bracket type is used.
            if (_currentSequence.Info.Bracket == BracketType.None)
            {
                // The label is added only when it is in neither list, so repeated calls never
                // duplicate it.
                if (!_displayedColumnLabels.Contains(this.ColumnLabels[CalibrationFilePosition]) &&
                    !_availableColumnLabels.Contains(this.ColumnLabels[CalibrationFilePosition]))
                {
                    // Inserted at the front of the available list, so it appears first when the
                    // user opens the arrangement dialog.
                    _availableColumnLabels.Insert(0, this.ColumnLabels[CalibrationFilePosition]); //Calibration file should always appear first
                }

                if (!_displayedColumnNames.Contains(this.ColumnNames[CalibrationFilePosition]) &&
                    !_availableColumnNames.Contains(this.ColumnNames[CalibrationFilePosition]))
                {
                    // Names are checked and inserted separately from labels, using the same front
                    // position so both lists stay aligned.
                    _availableColumnNames.Insert(0, this.ColumnNames[CalibrationFilePosition]); //Calibration file should always appear first
                }
            }
            else
            {
                // When bracketed, the column is removed from whichever list holds it; a displayed
                // column also loses its width.
                if (_displayedColumnLabels.Contains(this.ColumnLabels[CalibrationFilePosition]))
                {
                    // The index is taken before the label is removed, because it is needed
                    // afterwards to drop the matching width.
                    var idx = _displayedColumnLabels.IndexOf(this.ColumnLabels[CalibrationFilePosition]);
                    _displayedColumnLabels.Remove(this.ColumnLabels[CalibrationFilePosition]);
                    _displayedColumnNames.Remove(this.ColumnNames[CalibrationFilePosition]);
                    // Widths are not keyed by label, so the width is removed by the saved
                    // position.
                    _displayedColumnWidths.RemoveAt(idx);
                }
                else
                {
                    // Remove on the available lists does nothing when the column is absent, so
                    // calling this twice is harmless.
                    _availableColumnLabels.Remove(this.ColumnLabels[CalibrationFilePosition]);
                    _availableColumnNames.Remove(this.ColumnNames[CalibrationFilePosition]);
                }
            }
        }

        /// <summary>
        /// Decides whether LC equilibration may block submission before the run options dialog is
        /// shown.
        /// </summary>
        private async Task SubmitSequence(IViewModelFactory viewModelFactory, IModalDialogService dialogService, int startRowNumber, int endRowNumber, int maxRowNumber)
        {
            // The Gateshead readiness check is awaited on every submit, even when the
            // equilibration feature is off.
            var gateheadHoldRows = await _gatesHeadCardController.HasUnreadyGateshead();
            // The equilibration guard applies only when the feature is enabled and the device is
            // LC or isolated LC-MS, or some Gateshead rows are not ready.
            if (_applicationController.SystemModel.ClientFeatures.GatesheadEquilibrateLC && (_applicationController.SystemModel.DeviceConfiguration.Equals(InstConfigCapabilitiesEnum.LC) || gateheadHoldRows || _applicationController.SystemModel.DeviceConfiguration.Equals(InstConfigCapabilitiesEnum.IsolatedLC_MS)))
            {
                // Submission goes ahead only when equilibration is neither running nor stopped;
                // otherwise the equilibrate submit confirmation dialog is shown and nothing is
                // submitted here.
                if (!_equilibrateManager.IsEquilibrateInProgress && !_equilibrateManager.EquilibrationStopped)
                {
                    // Priority counts as acceptable when the queue check returns null or empty
                    // text, and that result is taken now, before the dialog opens.
                    await ShowExperimentSettingsAndSubmit(viewModelFactory, dialogService, startRowNumber, endRowNumber, maxRowNumber, string.IsNullOrEmpty(_acquisitionQueueController.ValidatePriorityAcceptable()));
                }
                else
                {
                    dialogService.ShowModalDialog(new EquilibrateConfirmationSubmitViewModel(), new WindowOptions()
                    {
                        IsUserClosable = true,
                        IsUserSizable = true
                    });
                }
            }
            else
            {
                // Without the equilibration guard, the same dialog and submit path runs directly.
                await ShowExperimentSettingsAndSubmit(viewModelFactory, dialogService, startRowNumber, endRowNumber, maxRowNumber, string.IsNullOrEmpty(_acquisitionQueueController.ValidatePriorityAcceptable()));
            }
        }

        /// <summary>
        /// Shows the run options dialog for the rows from <paramref name="startRowNumber"/> to
        /// <paramref name="endRowNumber"/> and submits the sequence with the options the user confirms.
        /// </summary>
        private async Task ShowExperimentSettingsAndSubmit(IViewModelFactory viewModelFactory, IModalDialogService dialogService, int startRowNumber, int endRowNumber, int maxRowNumber, bool isPriorityAcceptable)
        {
            // Defaults are loaded before the row range and bracket flag are set on the view model.
            var viewModel = viewModelFactory.GetOrCreateViewModel<ExperimentSettingsViewModel>();
            await viewModel.InitializeDefaults();
            viewModel.StartRowNumber = startRowNumber;
            viewModel.EndRowNumber = endRowNumber;
            viewModel.MaxRowNumber = maxRowNumber;
            viewModel.IsNoneBracketType = _currentSequence.Info.Bracket == BracketType.None;
            // If ForceChangeInstruments returns false the dialog is never shown; otherwise only a
            // true dialog result continues to submission.
            if (!viewModel.ForceChangeInstruments() ||
                dialogService.ShowModalDialog(viewModel, new WindowOptions { IsUserClosable = true, IsConstrainedToContentMinMax = true }) != true)
            {
                return;
            }

            var experimentSettingsModel = viewModel.ExperimentSettingsModel;
            // The priority result gathered before the dialog is stamped onto the settings that the
            // queue rules later receive.
            experimentSettingsModel.IsPriorityAcceptable = isPriorityAcceptable;
            await ValidateInstrumentAndSubmit(experimentSettingsModel);
        }

        /// <summary>
        /// Asks the user how to handle running equilibration, and resubmits the stored settings
        /// only if equilibration is cancelled or acquisition is paused.
        /// </summary>
        private async Task EquilibrateLcConfirmation(IModalDialogService dialogService, ExperimentSettingsModel experimentSettingsModel)
        {
            _equilibrateConfirmationViewModel = _viewModelFactory.GetOrCreateViewModel<EquilibrateConfirmationViewModel>();
            // Convert.ToBoolean turns a missing dialog result into false, so closing the dialog
            // does nothing.
            if (Convert.ToBoolean(dialogService.ShowModalDialog(_equilibrateConfirmationViewModel, new WindowOptions()
            {
                IsUserClosable = true,
                IsUserSizable = true
            })))
            {
                // With a stop request, submission continues only if the cancel succeeds; a refused
                // cancel silently leaves the sequence unsubmitted.
                if (_equilibrateConfirmationViewModel.StopRequested)
                {
                    bool canStop = await _equilibrateManager.Cancel();
                    if (canStop)
                    {
                        // The pending acquisition step is cleared before resubmitting.
                        _equilibrateManager.AcquisitionAction = AcquisitionStepEnum.None;
                        await ValidateInstrumentAndSubmit(experimentSettingsModel);
                    }
                }
                else
                {
                    // Without a stop request, submission is allowed only while acquisition is
                    // paused; a running acquisition shows an error and is logged.
                    if (await _equilibrateManager.IsAcquisitionPaused())
                    {
                        _equilibrateManager.AcquisitionAction = AcquisitionStepEnum.None;
                        await ValidateInstrumentAndSubmit(experimentSettingsModel);
                    }
                    else
                    {
                        _messageBoxService.Show(EquilibrateLC.AcquisitionRunningError, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        _logger?.LogError(EquilibrateLC.AcquisitionRunningError);
                    }
                }
            }
        }

        /// <summary>
        /// Writes an event record with the message and empty extra fields, and commits it at once.
        /// </summary>
        private void AuditEntryForCartMissing(string message)
        {
            _auditTrailManager.LogEventRecordAndCommit(message, string.Empty, string.Empty);
        }

        /// <summary>
        /// Runs the checks that gate a submit, then submits, switching to the real-time display
        /// when a file name comes back. Any exception is logged and rethrown.
        /// </summary>
        private async Task ValidateInstrumentAndSubmit(ExperimentSettingsModel experimentSettingsModel)
        {
            try
            {
                // set the file name of sequence in case customer use file exist rule in validation, and in case user may have clear sequence file name
                if (string.IsNullOrWhiteSpace(_currentSequence.SequenceFileName) && _currentSequence.Samples.Count > 0 && !string.IsNullOrWhiteSpace(_currentSequence.Samples[0].Path))
                {
                    // A blank sequence name is replaced by TempSequence.sld in the first sample's
                    // folder, so validation rules that check for file existence have a name to
                    // test. This needs at least one sample with a non-blank path.
                    _currentSequence.SetSequenceFileName(Path.Combine(_currentSequence.Samples[0].Path, "TempSequence.sld"));
                }

                // Validation and submission work on a deep copy, so edits made in the editor while
                // the awaits run do not change what is submitted.
                var clonedSequenceData = ((IDeepCloneable<ISequenceData>)_currentSequence).DeepClone();

                string trayNameToSubmit = SequenceEditor.SelectedTrayName;

                //The rows are checked and submitted with the tray name selected in the editor, unless that name is blank.
                if (string.IsNullOrWhiteSpace(SequenceEditor.SelectedTrayName))
                {
                    // A blank editor tray name falls back to the autosampler's default tray, or to
                    // empty text when there is no autosampler.
                    trayNameToSubmit = _autosamplerProvider.HasAutosampler ? _autosamplerProvider.GetAutosamplerDefaultTrayName() : string.Empty;
                }

                // Any invalid row stops here; the failing row's message has already been shown by
                // AreRowsValid.
                if (!await AreRowsValid(clonedSequenceData, experimentSettingsModel.StartRowNumber, experimentSettingsModel.EndRowNumber,
                        experimentSettingsModel.UseQuantitativeProcess, experimentSettingsModel.UseQualitativeProcess,
                        experimentSettingsModel.UseQuantitativeSummaryProcess, experimentSettingsModel.IsAutosamplerInUse, trayNameToSubmit, false))
                {
                    return;
                }

                //Check priority condition
                var priorityNotAccepted = experimentSettingsModel.Priority ? _acquisitionQueueController.ValidatePriorityAcceptable() : string.Empty;
                // Priority is checked only when the priority option is set, and acknowledging the
                // warning with OK ends the submit.
                if (!string.IsNullOrWhiteSpace(priorityNotAccepted))
                {
                    var messageBoxResult = _messageBoxService.Show(priorityNotAccepted, AppStrings.ApplicationTitle, MessageBoxButton.OK,
                                                     MessageBoxImage.Warning);
                    if (messageBoxResult == MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                string validateErrorMessage = string.Empty;
                // For Gateshead sequences with a controller, a Gateshead validation message takes
                // the place of the experiment check.
                if (SequenceEditor.IsGatesHeadSequence && _gatesHeadCardController != null)
                {
                    var ghValidationMessage = await _gatesHeadCardController.Validate();
                    // A Gateshead validation message skips the experiment check and becomes the
                    // error text shown below.
                    if (string.IsNullOrWhiteSpace(ghValidationMessage))
                    {
                        validateErrorMessage = _experimentManager.Validate();
                    }
                    else
                    {
                        validateErrorMessage = ghValidationMessage;
                    }
                }
                else
                {
                    validateErrorMessage = _experimentManager.Validate();
                }

                string fileToDwell = string.Empty;
                // With no validation message the sequence is submitted at once; otherwise an
                // OK/Cancel warning lets the user submit anyway with OK.
                if (string.IsNullOrWhiteSpace(validateErrorMessage))
                {
                    fileToDwell = await SubmitAcquisition(experimentSettingsModel, clonedSequenceData, trayNameToSubmit);
                }
                else
                {
                    var messageBoxResult = _messageBoxService.Show(validateErrorMessage, AppStrings.ApplicationTitle, MessageBoxButton.OKCancel,
                       MessageBoxImage.Warning);
                    if (messageBoxResult == MessageBoxResult.OK)
                    {
                        fileToDwell = await SubmitAcquisition(experimentSettingsModel, clonedSequenceData, trayNameToSubmit);
                    }
                }

                // A non-blank file name from SubmitAcquisition means acquisition started, so the
                // real-time view is opened.
                if (!string.IsNullOrWhiteSpace(fileToDwell))
                {
                    _applicationController.ShowView(Constants.ViewNames.RealTimeDisplayView);
                }
            }
            catch (Exception e)
            {
                // Rethrowing after logging means callers still see the failure.
                _logger?.LogError(e);
                throw;
            }
        }

        /// <summary>
        /// Checks the rows from <paramref name="startRowNumber"/> to <paramref name="endRowNumber"/>
        /// before they are run or reprocessed and shows the problems of the first failing row.
        /// </summary>
        /// <returns>true when the rows may go on.</returns>
        private async Task<bool> AreRowsValid(ISequenceData sequence, int startRowNumber, int endRowNumber, bool useQuantitativeProcess,
            bool useQualitativeProcess, bool checkQuantitationSummary, bool? autosamplerInUse, string trayName, bool checkReprocess)
        {
            // GetLevels is passed as a callback. Two flags are derived here: one is true when
            // quantitative or qualitative processing is on, the other only for quantitative
            // processing with no bracket.
            var error = await _sequenceDataValidator.Validate(sequence, startRowNumber, endRowNumber, useQuantitativeProcess, GetLevels,
                autosamplerInUse, trayName, useQuantitativeProcess || useQualitativeProcess,
                useQuantitativeProcess && sequence.Info.Bracket == BracketType.None, checkQuantitationSummary, checkReprocess);
            // A blank ErrorMessage means every checked row passed; otherwise the message is shown
            // and false is returned.
            if (string.IsNullOrWhiteSpace(error.ErrorMessage))
            {
                return true;
            }

            _messageBoxService.Show(error.ErrorMessage, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        /// <summary>
        /// The levels of a processing method that a sample of the given type may take: the
        /// calibration levels for standards, the QC levels for QCs and none for other samples.
        /// </summary>
        private IList<string> GetLevels(string processingMethodFile, SampleType sampleType)
        {
            // GetLevels is expected to return a list whose entries are level lists picked by
            // sample type.
            var levels = _processingMethodProvider.GetLevels(processingMethodFile);
            // QC maps to index 1, Unknown and Blank to -1, and every other type to 0. For example,
            // a QC sample uses levels[1], while a Blank gets an empty list.
            var index = sampleType == SampleType.QC ? 1 : sampleType == SampleType.Unknown || sampleType == SampleType.Blank ? -1 : 0;
            // An out-of-range index or a null entry yields an empty list. For a QC sample with
            // only one entry in levels, index 1 is out of range, so an empty list is returned.
            return index >= 0 && index < levels.Count && levels[index] != null ? levels[index] : new List<string>();
        }

        /// <summary>
        /// Runs PreSubmit and Submit under a wait cursor and shows any warnings. It returns the
        /// file name that Submit reports as the tuple's first item, or empty text.
        /// </summary>
        private async Task<string> SubmitAcquisition(ExperimentSettingsModel experimentSettingsModel, ISequenceData clonedSequenceData, string trayNameToSubmit)
        {
            try
            {
                string preSubmitMsg;
                //Apply the priority submit warning to the experiment manager to use in conjunction with queue rules
                using (new OverrideCursor(Cursors.Wait))
                {
                    // The wait cursor stays until the awaited call finishes and the using block
                    // disposes it.
                    preSubmitMsg = await _experimentManager.PreSubmit(clonedSequenceData);
                }
                // A pre-submit message is only a warning; submission continues after it is
                // dismissed.
                if (!string.IsNullOrWhiteSpace(preSubmitMsg))
                {
                    _messageBoxService.Show(preSubmitMsg, AppStrings.ApplicationTitle, MessageBoxButton.OK,
                       MessageBoxImage.Warning);
                }

                Tuple<string, string> fileToDwell;
                //Acquire
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Submit returns a pair: the first item is the file name used by the caller,
                    // and the second is a warning text.
                    fileToDwell = await _experimentManager.Submit(experimentSettingsModel, clonedSequenceData, trayNameToSubmit);
                }
                // The submit warning is shown even when a file name was returned.
                if (!string.IsNullOrWhiteSpace(fileToDwell.Item2))
                {
                    _messageBoxService.Show(fileToDwell.Item2, AppStrings.ApplicationTitle, MessageBoxButton.OK,
                   MessageBoxImage.Warning);
                }

                // Recent methods are recorded only after a successful submit, and only for
                // Gateshead sequences with that feature on and a view controller present.
                if (!string.IsNullOrEmpty(fileToDwell.Item1))
                {
                    // when saving and validating (acquisition) succeeded save the used instrument methods
                    // so that we can use them later in the Method tab
                    if (SequenceEditor.IsGatesHeadSequence && _applicationController.SystemModel.ClientFeatures.ShowGhRecentMethods && _gatesHeadViewController != null)
                    {
                        // Distinct keeps the first occurrence of each method, and Reverse flips
                        // that order. For example, samples using A, B, A, C give C, B, A.
                        var usedMethods = clonedSequenceData.Samples.Select(sample => sample.InstrumentMethodFile).Distinct().Reverse().ToList();
                        _gatesHeadViewController.UpdateInstrumentMethodsUsedToJson(usedMethods);
                    }
                }
                // Returning the first item lets ValidateInstrumentAndSubmit decide whether to open
                // the real-time view.
                return fileToDwell.Item1;
            }
            catch (Exception e)
            {
                _logger?.LogError(e);
                throw;
            }
        }

        /// <summary>
        /// The tray dialog opens with the editor's current tray name.
        /// </summary>
        private void TrayNameCommandExecute()
        {
            _applicationController.ShowTrayNameDialog(SequenceEditor.SelectedTrayName);
        }

        /// <summary>
        /// Applies a tray name chosen elsewhere to the editor and, when a sequence is loaded, to
        /// its info. The dirty flag is stored as given.
        /// </summary>
        public void UpdateTrayInfo(string selectedTrayName, bool isDirty)
        {
            this.SequenceEditor.SelectedTrayName = selectedTrayName;
            if (_currentSequence != null)
            {
                ((ISequenceInfoEdit)_currentSequence.Info).TrayConfiguration = selectedTrayName;
            }
            _isTrayNameDirty = isDirty;
        }

        /// <summary>
        /// Forces the editor out of edit mode; the parameter is not used.
        /// </summary>
        private void EndSequenceEditorEditMode(object para)
        {
            SequenceEditor.EndEditMode();
        }

        /// <summary>
        /// Asks the application to refresh its view; the parameter is not used.
        /// </summary>
        private void RefreshMainWindow(object para)
        {
            _applicationController.RefreshView();
        }

        /// <summary>
        /// Rebuilds the MRU entries of the File menu by unmerging it, removing the old entries,
        /// inserting fresh ones and merging it back.
        /// </summary>
        private void UpdateMruFileMenus()
        {
            // Locate and remove the current Workspace MRU list.
            var fileTopMenu = base.MenuItems
                .OfType<MenuGroupItem>()
                .FirstOrDefault(i => i.DisplayName.Equals(CommandStrings.File_TopMenu_MenuLabel));

            // When no top menu has the File label, the MRU entries are left as they are.
            if (fileTopMenu != null)
            {
                var fileTopMenuItems = new[] { fileTopMenu };
                // The File menu is removed from the menu service before it is edited, and merged
                // back afterwards.
                base.MenuService.RemoveMenu(fileTopMenuItems);

                //remove 
                foreach (var item in fileTopMenu.Items.Where(x => x.Order > MruMenuStartSeparatorOrder && x.Order < MruMenuEndSeparatorOrder).ToList())
                {
                    // Only items strictly between the two MRU separator orders are removed; the
                    // items are collected into a list first so the collection can be changed while
                    // removing.
                    fileTopMenu.Items.Remove(item);
                }
                // Insert the MRU list back into the File menu *after* the first separator
                InsertMruMenus(fileTopMenu, 161);
                // Merging again publishes the rebuilt File menu.
                base.MenuService.MergeMenu(fileTopMenuItems);
            }
        }
        /// <summary>
        /// While the undo tooltip is open, the toolbar item shows the name of the action that undo
        /// would reverse.
        /// </summary>
        private void UndoTooltipOpeningCommandExecute()
        {
            // Display the recommended action in tooltip
            _undoToolBarItem.DisplayName = SequenceEditor.PeekUndoActionName();
        }

        /// <summary>
        /// The stored original caption is restored when the tooltip closes.
        /// </summary>
        private void UndoTooltipClosingCommandExecute()
        {
            // back to normal display no further hint is required
            _undoToolBarItem.DisplayName = _undoToolBarItemDisplayName;
        }

        /// <summary>
        /// Each undone row change is written to the audit trail with its comment.
        /// </summary>
        private void SequenceEditorRowUndone(object sender, UndoMessage e) 
        {
            _auditTrailManager.LogEventRecord(e.Message, comment: e.Comment);
        }

        /// <summary>
        /// The chosen folder is written back without any check, unlike the file request, which sets
        /// a name only for exactly one non-blank file.
        /// </summary>
        private void SequenceEditorRequestUserProvidesFolder(object sender, RequestUserProvidesFolderArgs e)
        {
            var folderPath = _fileDialogService.ShowSelectDirectoryDialog(null, e.Options);
            e.FolderName = folderPath;
        }

        /// <summary>
        /// Only commands addressed to the sequence setup view are handled; others are ignored.
        /// </summary>
        private void ApplicationControllerModuleCommandInvoked(object sender, ModuleCommandInvokedArgs e)
        {
            if (e.ModuleName == Constants.ViewNames.SequenceSetupView)
            {
                switch (e.CommandName)
                {
                    case Constants.HomePageConstants.OpenSequenceCommand:
                        if (e.CommandParameters is string fileNameToOpen)
                        {
                            // The extension is lower-cased before comparison, so ".SLD" is
                            // accepted; any other extension, or none, is ignored.
                            var invokingFileExtension = Path.GetExtension(fileNameToOpen)?.ToLowerInvariant();
                            if (invokingFileExtension == ".sld")
                            {
                                // The flag is set before loading so that the load is marked as
                                // coming from the command line.
                                _isLoadSldFileFromCmdLineArgs = true;
                                // Runs synchronously through the current thread's dispatcher; the
                                // file loads only if CheckSaveRequired returns true.
                                Dispatcher.CurrentDispatcher.Invoke(() =>
                                {
                                    if(CheckSaveRequired())
                                    {
                                        LoadSldFile(fileNameToOpen, true);
                                    }
                                });

                            }
                        }
                        break;

                    // The Gateshead new-sequence command runs only when the parameters are method
                    // configuration selections.
                    case nameof(NewSequenceForGhCommand):
                        if (e.CommandParameters is Gateshead.Contracts.InvokeSpecification.MethodConfigSelections selections)
                        {
                            Dispatcher.CurrentDispatcher.Invoke(() =>
                            {
                                NewSequenceForGhCommand.Execute(selections);
                            });
                        }
                        break;
                }
            }
        }

        private void SequenceEditorRequestUserProvidesFile(object sender, RequestUserProvidesFileArgs e)
        {
            // The file name is set only when the dialog returns exactly one non-blank name; zero
            // or several names leave e.FileName unchanged.
            var fileNames = _fileDialogService.ShowFileOpenDialog(null, e.Options);
            if (fileNames.Length == 1)
            {
                if (!string.IsNullOrWhiteSpace(fileNames[0]))
                {
                    e.FileName = fileNames[0];
                }
            }
        }

        /// <summary>
        /// After a fill-down with OVA virtual autosamplers only, releases the filled rows' vials
        /// from the used-vial map.
        /// </summary>
        private void FillDownRemoveSelectedVialFromUsedValidVials(bool isPositionSelected, int sourceRow, int endRow)
        {
            if(_autosamplerProvider.VirtualType != Service.Contract.Constants.VirtualAutosamplerType.OVA)
            {
                return;
            }
            // Nothing is done unless a position was filled and the used-vial map holds entries.
            if (isPositionSelected && _usedValidVials != null && _usedValidVials.Count>0)
            {
                var items = SequenceEditor.Items;
                // If the editor has fewer items than endRow, end becomes 0 and the loop below does
                // not run.
                int end = SequenceEditor?.Items?.Count >= endRow ? endRow : 0;

                // Starts after the source row and stops before endRow. For example, sourceRow 2
                // and endRow 6 visit rows 3, 4 and 5.
                for (int row = sourceRow+1; row < end; row++)
                {
                    var filledItem = items[row];
                    // Vial keys are compared in upper case, so "a1" and "A1" refer to the same
                    // vial.
                    var usedVial = filledItem.Position.ToUpper();
                    // A vial is released only when the map assigns it to this row's ID and the row
                    // has no Position error.
                    if(_usedValidVials.TryGetValue(usedVial, out var usedVal) && usedVal == filledItem.ID && !filledItem.HasError(Xcalibur.Localization.SampleColumns.Position, out _))
                    {
                        _usedValidVials.TryRemove(usedVial, out _);
                    }
                }
            }
        }
        /// <summary>
        /// When the first row is added to an empty editor, fills its blank instrument method from
        /// the LC panel method.
        /// </summary>
        private void UpdateLcPanelSelectedMethod(NotifyCollectionChangedEventArgs args)
        {
            // Only an Add event with new items, leaving exactly one row in the editor, gets past
            // this check.
            if (args?.Action != NotifyCollectionChangedAction.Add || args.NewItems == null || args.NewItems.Count == 0 || SequenceEditor.Items.Count != 1)
            {
                return;
            }
            var firstItem = SequenceEditor.Items.FirstOrDefault();
            // This applies only to a full Gateshead configuration in tandem LC mode, with a
            // non-blank panel method and a first row that has no method yet.
            if (firstItem != null && string.IsNullOrEmpty(firstItem.InstMeth)
                && !string.IsNullOrWhiteSpace(_lcPanelInstrumentMethod) && _applicationController.SystemModel?.GatesheadConfiguration?.IsFullGatesheadConfiguration == true
                && _gatesHeadViewController != null && _gatesHeadViewController.IsLcModeTandem)
            {
                // Every ".meth" in the name is removed, case-sensitively; for example,
                // "Gradient.meth" becomes "Gradient".
                firstItem.InstMeth = _lcPanelInstrumentMethod.Replace(".meth", string.Empty);
            }
        }
    }
}
