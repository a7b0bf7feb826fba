/*
 * Sets up and maintains the sequence grid. It creates a fresh sequence and attaches the Gh info
 * capability, with its run mode and fail-over state. It lays out the columns from a stored
 * arrangement, inserts rows after confirmation with an audit record, validates rows, and builds
 * recent-file menu entries. A new sequence passes through InitializeSequenceCommandExecute: it
 * creates the data, InitGhSequenceGrid writes a capability into the sequence info, the editor
 * receives the sequence, and the registry column layout is applied. Column layout lives in the
 * shared displayed and available name, label and width collections; ApplyColumnArrangement clears
 * and refills them before extra columns are appended and the result is pushed to the editor. The
 * LC mode and fail-over handlers read the capability back from the sequence info, change it
 * through the view controller and store it again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Text;

using System.Windows;
using System.Windows.Input;

using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability;
using Brimerel.Xcalibur.Common.Models.Extensions;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;

using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.Contracts.InvokeSpecification;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Utilities;
using ServiceUtilities = BrimerelFisher.Xcalibur.Service.Contract.Extensions.Utilities;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// View model for sequence view
    /// </summary>
    partial class SequenceViewModel : ProvideCommandsViewModelBase, ISavable, IGhSavable, IUseTrayName
    {
        /// <summary>
        /// Stores a newly created Gh info capability in the current sequence info, so
        /// _currentSequence must already be assigned. When the view controller is null, the
        /// capability is still stored, but without a run mode or fail-over state being set on it.
        /// </summary>
        private void InitGhSequenceGrid(GhRunMode runMode, bool failOverMode = false)
        {
            // Every later step dereferences GatesheadConfiguration, so without it the method
            // returns before the LC panel method or the capability is touched.
            if (_applicationController.SystemModel.GatesheadConfiguration == null)
            {
                return;
            }

            // The instrument method remembered from the LC panel is cleared even when the default
            // Gh columns are turned off.
            _lcPanelInstrumentMethod = string.Empty;

            if (_applicationController.SystemModel.ClientFeatures.ShowDefaultGhSequenceGridColumns)
            {
                var capability = _experimentManager.CreateSequenceExtensionInfo(CapabilityTypes.GhInfoCapability);

                _gatesHeadViewController?.SetRunMode(capability, SequenceEditor.SequenceCapabilities, runMode);
                _gatesHeadViewController?.SetFailOverMode(capability, failOverMode);

                // The card position column becomes read-only in two cases, both on systems that
                // are not MS-only: Priority mode when the LC cannot support tandem, or Tandem mode
                // when it can. For example, Priority mode on a tandem-capable LC leaves the column
                // editable.
                if ((runMode == GhRunMode.Priority &&
                    !_applicationController.SystemModel.GatesheadConfiguration.CanLcSupportTandemMode &&
                    !IsGhSystemWithoutGhLc()) ||
                    runMode == GhRunMode.Tandem &&
                    _applicationController.SystemModel.GatesheadConfiguration.CanLcSupportTandemMode &&
                    !IsGhSystemWithoutGhLc())
                {
                    _gatesHeadViewController?.SetGhCardPositionColumnReadOnlyProperty(capability, true);
                }

                // The capability is written into the sequence info only after all controller
                // changes, so the stored copy carries the run mode, fail-over flag and read-only
                // setting.
                _currentSequence.Info.SetExtensionInfo(capability);

                // The GhCardPosition extra column takes its drop-down choices from the value
                // provider. IsDualPump mirrors tandem support and IsGhMsOnly mirrors the MS-only
                // configuration type.
                SequenceEditor.SetExtraColumnAvailableOptions("GhCardPosition", _extraColumnValueProvider.GetAvailableOptions());
                SequenceEditor.IsDualPump = _applicationController.SystemModel.GatesheadConfiguration.CanLcSupportTandemMode;
                SequenceEditor.IsGhMsOnly = _applicationController.SystemModel.GatesheadConfiguration
                    .GatesheadConfigurationType == GhConfigurationType.GhMsOnly;
            }
        }

        /// <summary>
        /// Assigns card positions to the rows already in the editor and then rebuilds the column
        /// name arrays. A starting card position from the selections is passed in its string form;
        /// without selections, null is passed. _isGatesHeadRowsInitializing is true only while this
        /// work runs.
        /// </summary>
        private void SetupGhRows(MethodConfigSelections selections = null)
        {
            if (_applicationController.SystemModel.ClientFeatures.ShowDefaultGhSequenceGridColumns)
            {
                _isGatesHeadRowsInitializing = true;
                _gatesHeadViewController?.SetSequenceCapabilities(SequenceEditor.SequenceCapabilities);
                var startPosition = selections?.StartingCardPosition.ToString();
                _gatesHeadViewController?.SetGhCardPosition(SequenceEditor.Items, _applicationController
                    .SystemModel.GatesheadConfiguration.CanLcSupportTandemMode, startPosition);
                UpdateAllColumnLabels();
                _isGatesHeadRowsInitializing = false;
            }
        }

        private void InitializeSequenceCommandExecute(BracketType bracketType)
        {
            // The order matters. The sequence must exist before InitGhSequenceGrid stores the
            // capability in it, and the user labels and bracket are set before SetSequence hands
            // the sequence to the editor. MS-only systems start in WithoutLc mode and all others
            // in Priority, always with fail-over off.
            _currentSequence = SequenceFactory.Instance.CreateSequenceData();

            InitGhSequenceGrid(
                IsGhSystemWithoutGhLc() ? GhRunMode.WithoutLc : GhRunMode.Priority, false);

            InitializeUserLabels(_currentSequence, _applicationController.UserSettings.UserLabels);

            ((ISequenceInfoEdit)_currentSequence.Info).Bracket = bracketType;
            SequenceEditor.SetSequence(_currentSequence, true);

            // On MS-only systems a second capability is created and stored after the editor has
            // the sequence. It replaces the one InitGhSequenceGrid stored.
            if (IsGhSystemWithoutGhLc())
            {
                SetRunModeForGhSystemWithoutGhLc();
            }

            // The window title becomes the application title followed by the bracket type in
            // square brackets.
            _applicationController.CurrentApplicationTitle = $@"{_applicationController.ApplicationTitle} - [{_currentSequence.Info.Bracket}]";
            SequenceEditor.SelectedTrayName = string.Empty;
            _isTrayNameDirty = false;
            // The registry column layout is applied last, after the tray name has been cleared.
            RetrieveAndApplyColumnArrangement();
        }

        private void SetRunModeForGhSystemWithoutGhLc()
        {
            // A new capability is created here rather than the stored one being read back, and it
            // then replaces the stored one.
            var capability = _experimentManager.CreateSequenceExtensionInfo(CapabilityTypes.GhInfoCapability);
            _gatesHeadViewController?.SetRunMode(capability, SequenceEditor.SequenceCapabilities, GhRunMode.WithoutLc);

            _currentSequence.Info.SetExtensionInfo(capability);
        }

        /// <summary>
        /// An absent controller, system model or configuration makes the lifted comparison false,
        /// so such systems are treated as having a Gh LC.
        /// </summary>
        private bool IsGhSystemWithoutGhLc() =>
            _applicationController?.SystemModel?.GatesheadConfiguration?.GatesheadConfigurationType ==
            GhConfigurationType.GhMsOnly;

        internal void RetrieveAndApplyColumnArrangement()
        {
            // When the registry holds no arrangement, the current columns stay unchanged and
            // nothing is copied into the sequence info.
            var arrangementData = _legacyRegistryProvider.RetrieveSequenceEditorColumnsAndWidthsFromRegistry();

            if (arrangementData != null)
            {
                ApplyColumnArrangement(arrangementData.Arrangement, arrangementData.Grid);

                // Copying the applied layout into the sequence info lets it be saved with the
                // sequence.
                SaveColumnArrangementToSequenceInfo();
            }
        }

        private void InitializeUserLabels(ISequenceData sequence, string[] userLabels)
        {
            // Labels are copied by index, so the sequence's UserLabel array must be at least as
            // long as the settings array or indexing throws.
            for (var i = 0; i < userLabels.Length; i++)
            {
                sequence.Info.UserLabel[i] = userLabels[i];
            }
        }

        /// <summary>
        /// Executes the insert row command.
        /// </summary>
        private void InsertCommandExecute()
        {
            // A selected item takes precedence over SelectedIndex, and with neither the row is
            // appended. Prompts and audit records use 1-based row numbers: index 2 is shown as row
            // 3.
            if (SequenceEditor.SelectedItems?.Count > 0 && SequenceEditor.SelectedItems[0] != null)
            {
                // If the selected item is not found in Items, IndexOf gives -1. The prompt then
                // shows row 0, and -1 is passed to the insert command, the same value
                // InsertToTheEnd uses.
                var selectedIndex = SequenceEditor.Items.IndexOf((SequenceItemViewModel)SequenceEditor.SelectedItems[0]);
                var message = string.Format(DialogStrings.SequenceInsertRowMiddle, selectedIndex + 1);

                if (_messageBoxService.Show(message, DialogStrings.GeneralMessageBoxTitle, MessageBoxButton.YesNo) ==
                    MessageBoxResult.Yes)
                {
                    SequenceEditor.InsertCommand.Execute(selectedIndex);

                    // When user adds new sequence row into sequence, the insertion position should start from 1, rather than 0.
                    var recordEvent = string.Format(AuditTrailStrings.InsertRowEventName, selectedIndex + 1);
                    _auditTrailManager.LogEventRecord(recordEvent, "", "");
                }
            }
            else if (SequenceEditor.SelectedIndex > -1)
            {
                var message = string.Format(DialogStrings.SequenceInsertRowMiddle, (SequenceEditor.SelectedIndex + 1));

                if (_messageBoxService.Show(message, DialogStrings.GeneralMessageBoxTitle, MessageBoxButton.YesNo) ==
                    MessageBoxResult.Yes)
                {
                    SequenceEditor.InsertCommand.Execute(SequenceEditor.SelectedIndex);

                    // Should start from 1, rather than 0.
                    var recordEvent = string.Format(AuditTrailStrings.InsertRowEventName,
                        SequenceEditor.SelectedIndex + 1);
                    _auditTrailManager.LogEventRecord(recordEvent, "", "");
                }
            }
            else if (SequenceEditor.SelectedIndex == -1)
            {
                InsertToTheEnd();
            }
            else // No row selected, add it to the end
            {
                InsertToTheEnd();
            }
            // Runs on every path, including declined prompts, so the tandem LrLr pattern is
            // reapplied across all rows after any change to the row count.
            _gatesHeadViewController?.SetLrLrPatternForTandem(SequenceEditor.Items);
        }

        private void InsertToTheEnd()
        {
            // -1 asks the insert command to append. The audit row number is the row count after
            // insertion, so appending to 4 rows records row 5.
            if (_messageBoxService.Show(DialogStrings.SequenceInsertRowEnd, DialogStrings.GeneralMessageBoxTitle, MessageBoxButton.YesNo) ==
                MessageBoxResult.Yes)
            {
                SequenceEditor.InsertCommand.Execute(-1);

                var recordEvent = string.Format(AuditTrailStrings.InsertRowEventName, SequenceEditor.Items.Count);
                _auditTrailManager.LogEventRecord(recordEvent, "", "");
            }
        }

        private void InsertMruMenus(MenuGroupItem fileMenu, int order = 0)
        {
            // Menu order starts at the caller's value and rises by one for each file added.
            var orderLocal = order;
            // With no recent files, a single placeholder item carrying the recent-file label and
            // no command is added.
            if (_recentFileList.RecentFiles.Count == 0) // No valid MRU items
            {
                CreateMenuCommandItem(fileMenu, CommandStrings.File_RecentFile_MenuLabel, null, orderLocal);
                return;
            }


            // Computed once. When no sequence file name is known, every entry shows its full path.
            var noCurrentSeq = string.IsNullOrEmpty(_currentSequence?.SequenceFileName);

            foreach (var mru in _recentFileList.RecentFiles)
            {
                // Entries without a path are skipped without using up an order slot.
                if (string.IsNullOrEmpty(mru?.Filepath))
                {
                    continue;
                }

                // Once the order passes 164, the remaining files are skipped; starting at 160, at
                // most five entries (orders 160 to 164) are added.
                if (orderLocal > 164)
                {
                    continue;
                }

                var fileName = mru.Filepath;

                // A file in the same directory as the current sequence file is shown by its name
                // alone; others keep their full path.
                if (!noCurrentSeq)
                {
                    var directory = Path.GetDirectoryName(mru.Filepath);
                    if (directory == Path.GetDirectoryName(_currentSequence.SequenceFileName))
                    {
                        fileName = Path.GetFileName(mru.Filepath);
                    }
                }

                // Add preceding number 1, 2, 3 ... + "_"
                var label = $@"_{mru.Number} {fileName}";

                // The label may be shortened, but the full path is always passed as the command
                // parameter, so opening does not depend on the label.
                CreateMruMenuCommandItem(fileMenu, label, OpenMruFileCommand, orderLocal, mru.Filepath);

                orderLocal++;
            }
        }

        //Invoke Audit Trail Viewer from Xcalibur
        private void InvokeAuditTrailViewerCommandExecute()
        {
            // The viewer path is the foundation install directory joined with the viewer's
            // application name.
            var auditViewerAppNameWithPath = Path.Combine(_legacyRegistryProvider.GetFoundationInstalledPath(), Constants.HomePageConstants.AuditViewerAppName);

            // The launch is wrapped in TryCatchMessageBox, and the application name is passed in
            // quotes after /App.
            ServiceUtilities.TryCatchMessageBox(() =>
                                              {
                                                  InvokeApp.Launch(auditViewerAppNameWithPath,
                                                                   "/App \"" + AppStrings.ApplicationName + "\"",
                                                                   false, false, false);
                                              });
        }

        /// <summary>
        /// Returns true when there is no editor or item list. Otherwise it refreshes the position
        /// column, checks every row for errors, and searches a 1-based inclusive row range for the
        /// first row with an error. If it finds one, it shows the error, focuses that row and
        /// returns false. Example with 5 rows and an error only on row 4: the range 1–3 returns
        /// true, and the range 2–6 logs an invalid range and returns false.
        /// </summary>
        private bool IsSequenceEditValid(bool requestValidateAllRows = true, int startRowNumber = 1, int endRowNumber = 1)
        {
            if ( SequenceEditor?.Items == null)
            {
                return true;
            }

            string message;
            // The wait cursor covers only the position column validation and refresh; their
            // messages are logged, not shown.
            using (new OverrideCursor(Cursors.Wait))
            {
                // read-only column, need to be manually refresh after the new sequence file loaded.
                message = SequenceEditor.ValidateVialPositionsOnGrid(SampleColumns.Position);
                if (!string.IsNullOrEmpty(message))
                {
                    _logger.LogInformation(message);
                }
                message = SequenceEditor.RefreshColumnOnGrid(SampleColumns.Position);
                if (!string.IsNullOrEmpty(message))
                {
                    _logger.LogInformation(message);
                }
            }

            // If no row anywhere has an error, the range is not examined at all.
            var noneErrors = SequenceEditor.Items.All(x => string.IsNullOrEmpty(x.Error));
            if (noneErrors)
            {
                return true;
            }

            var totalRows = SequenceEditor.Items.Count;
            // When all rows are requested, the passed range is ignored and replaced by 1 to the
            // row count.
            if (requestValidateAllRows)
            {
                startRowNumber = 1;
                endRowNumber = totalRows;
            }
            else if (startRowNumber > totalRows || endRowNumber > totalRows || startRowNumber > endRowNumber)
            {
                _logger.LogError("IsSequenceEditValid - invalid row numbers found.");
                return false;
            }

            SequenceItemViewModel item = null;
            // After the loop, rowNumber holds the row of the found item because the loop breaks on
            // it; that number is used in both the message and the focus call.
            var rowNumber = 0;
            foreach (var sequenceItemViewModel in SequenceEditor.Items)
            {
                rowNumber++;
                if (rowNumber < startRowNumber)
                {
                    continue;
                }

                if (rowNumber > endRowNumber)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(sequenceItemViewModel.Error))
                {
                    item = sequenceItemViewModel;
                    break;
                }
            }

            // Errors that lie only outside the requested range still count as valid.
            if (item == null)
            {
                return true;
            }

            var messageBuilder = new StringBuilder();

            // The message is a title containing the row number, a blank line, and the row's error
            // text.
            messageBuilder.AppendLine(string.Format(ErrorStrings.SequenceDataErrorTitle, rowNumber));
            messageBuilder.AppendLine();
            messageBuilder.AppendLine(item.Error);

            _messageBoxService.Show(messageBuilder.ToString(), AppStrings.ApplicationTitle, MessageBoxButton.OK,
                MessageBoxImage.Exclamation);

            // Move focus to the error row and column

            SequenceEditor.SetFirstErrorItemFocus(rowNumber);

            return false;
        }

        /// <summary>
        /// Returns true only when the user chose Yes and the action has run. The action receives
        /// the sequence and dual-pump flag passed in here, not the current fields.
        /// </summary>
        private bool ShowMessageAndHandleYesSelection(string message, Action<ISequenceData, bool> actionForYesChoice,
            bool isDualPumps,
            ISequenceData currentSequence)
        {
            if (_messageBoxService.Show(message, AppStrings.ApplicationTitle, MessageBoxButton.YesNo,
                MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return false;
            }

            actionForYesChoice(currentSequence, isDualPumps);
            return true;
        }

        /// <summary>
        /// arrangement[i] is column i's display order and widths[i] its width, both indexed like
        /// ColumnLabels and ColumnNames; widths must be at least as long as arrangement. A positive
        /// width marks a displayed column, zero or negative an available one. If either array is
        /// null, the collections are left as they are, but extra columns are still appended and the
        /// editor is updated.
        /// </summary>
        internal void ApplyColumnArrangement(short[] arrangement, short[] widths)
        {
            var orderedColumnsList = new List<ColumnOrderItem>();
            var availableColumnsList = new List<ColumnOrderItem>();

            if (arrangement != null && widths != null)
            {
                _availableColumnLabels.Clear();
                _displayedColumnLabels.Clear();

                orderedColumnsList.Clear();

                _displayedColumnWidths.Clear();

                _displayedColumnNames.Clear();
                _availableColumnNames.Clear();

                // In a bracketed sequence the calibration file column is hidden by negating its
                // width, for example 120 becomes -120. This writes into the array that was passed
                // in.
                if (_currentSequence.Info.Bracket != BracketType.None &&
                    widths[(int)SampleColumnName.CalibrationFile] > 0)
                {
                        widths[(int)SampleColumnName.CalibrationFile] = (short)(-widths[(int)SampleColumnName.CalibrationFile]);
                }

                for (var i = 0; i < arrangement.Length; i++)
                {
                    if (widths[i] > 0)
                    {
                        orderedColumnsList.Add(new ColumnOrderItem
                        {
                            ColumnLabel = ColumnLabels[i],
                            ColumnName = ColumnNames[i],
                            Order = arrangement[i],
                            Width = widths[i]
                        });
                    }
                    else if (_currentSequence.Info.Bracket == BracketType.None ||
                             ColumnLabels[i] != SampleColumns.CalibrationFile)
                    {
                        availableColumnsList.Add(new ColumnOrderItem
                        {
                            ColumnLabel = ColumnLabels[i],
                            ColumnName = ColumnNames[i],
                            Order = arrangement[i],
                            Width = widths[i]
                        });
                    }
                }

                // Sort to display the columns in order
                orderedColumnsList.Sort((x, y) => x.Order >
                                                  y.Order ? 1 : -1);
                availableColumnsList.Sort((x, y) => x.Order >
                                                    y.Order ? 1 : -1);

                // Names, labels and widths are appended together, so index k in each collection
                // refers to the same column. The editor's names and widths depend on this
                // alignment.
                foreach (var item in orderedColumnsList)
                {
                    AddColumnLabelToCollection(item, _displayedColumnLabels);
                    _displayedColumnNames.Add(item.ColumnName);
                    _displayedColumnWidths.Add(item.Width);
                }

                foreach (var item in availableColumnsList)
                {
                    AddColumnLabelToCollection(item, _availableColumnLabels);
                    _availableColumnNames.Add(item.ColumnName);
                }
            }

            AddCapabilityExtraColumns();
            UpdateSequenceEditorColumnDisplay();
        }

        private void AddCapabilityExtraColumns()
        {
            // Only an explicit false feature flag stops this method; a null anywhere in the
            // feature chain compares unequal to false and continues.
            if (_applicationController?.SystemModel?.ClientFeatures?.ShowDefaultGhSequenceGridColumns == false ||
                SequenceEditor?.ExtraColumnDefinitions == null)
            {
                return;
            }

            // Add the extra columns at the end of the column widths array and add the column
            // names and column labels to their respective collections
            foreach (var definition in SequenceEditor.ExtraColumnDefinitions.Values)
            {
                if (definition == null || !IsExtraColumnVisible(definition) ||
                    _displayedColumnNames.Contains(definition.Name))
                {
                    continue;
                }

                var item = new ColumnOrderItem
                {
                    ColumnName = definition.Name,
                    ColumnLabel = definition.DisplayName,
                    Order = definition.TypeToColumnPosition,
                    Width = definition.Width
                };

                if (_displayedColumnNames.All(name => string.CompareOrdinal(name, definition.Name) != 0))
                {
                    _displayedColumnNames.Add(definition.Name);
                    _displayedColumnWidths.Add(definition.Width);
                    AddColumnLabelToCollection(item, _displayedColumnLabels);
                }
            }
        }

        private bool IsExtraColumnVisible(ExtraColumnInfo extraColumnInfo)
        {
            // A null definition or an unset Visible counts as hidden.
            return extraColumnInfo?.Visible ?? false;
        }

        private void UpdateSequenceEditorColumnDisplay()
        {
            // The editor receives array copies, so later changes to the collections only reach it
            // through another call here.
            SequenceEditor.ColumnWidths = _displayedColumnWidths.ToArray();
            SequenceEditor.Columns = _displayedColumnNames.ToArray();
        }

        private void AddColumnLabelToCollection(ColumnOrderItem item, ObservableCollection<string> collection)
        {
            // A display name for a user label column replaces the stored label whenever one is
            // found.
            var userColumnName = GetUserLabelColumnNameForDisplay(item.ColumnLabel);

            if (userColumnName != null)
            {
                collection.Add(userColumnName);
            }
            else
            {
                collection.Add(item.ColumnLabel);
            }
        }

        #region Events

        private void OnApplicationInitialized(object sender, EventArgs e)
        {
            // The LC panel is initialised only when there is a view controller.
            if (_gatesHeadViewController != null)
            {
                LcPanel.Initialize(_gatesHeadViewController.CanLcSupportTandemMode,
                    _applicationController.SystemModel.ClientFeatures.ShowLcPanel);
            }

            // When an sld file was loaded from the command line, the reset is skipped so that the
            // loaded sequence is not replaced.
            if (!_isLoadSldFileFromCmdLineArgs)
            {
                Reset();
            }
        }

        private void OnLcModeSelectionChanged(object sender, LcModeChangedEventArgs args)
        {
            if (_gatesHeadViewController == null)
            {
                return;
            }

            // Captured before SetRunMode, so it compares the old mode with the requested one.
            var same = _gatesHeadViewController.RunMode == args.RunMode;
            // Uses the current sequence's capability, so _currentSequence must not be null when
            // this event arrives.
            var capability = _currentSequence.Info.GetExtensionInfo();
            _gatesHeadViewController.SetRunMode(capability, SequenceEditor.SequenceCapabilities, args.RunMode);
            _currentSequence.Info.SetExtensionInfo(capability);

            if (SequenceEditor?.Items != null && SequenceEditor.Items.Any())
            {
                // Only a real mode change with rows present reapplies the LrLr pattern, clears
                // instrument methods on every row and drops the card method info.
                if (!same)
                {
                    _gatesHeadViewController?.SetLrLrPatternForTandem(SequenceEditor.Items);
                    _gatesHeadViewController?.SetInstrumentMethodEmpty(SequenceEditor.Items);
                    _gatesHeadViewController?.SetCardMethodInfo(null);
                }
            }

            var colNames = new List<string>
                {InstrumentMethodColumnName};

            // Runs on every event, even when the mode is unchanged, and passes the negated tandem
            // flag for the instrument method column.
            SequenceEditor.UpdateGridReadonly(!_gatesHeadViewController.IsLcModeTandem, colNames);
        }

        /// <summary>
        /// Handles the SelectedMethodChanged event of the GhInvocationViewModel.
        /// <param name="sender">The GhInvocationViewModel.</param>
        /// <param name="method">The selected method.</param>
        /// </summary>
        private void SelectedMethodChangedEvent(object sender, string method)
        {
            // Outside tandem mode the chosen method is ignored. In tandem it is remembered and
            // written to every row.
            if (_gatesHeadViewController != null && _gatesHeadViewController.IsLcModeTandem)
            {
                _lcPanelInstrumentMethod = method;
                _gatesHeadViewController.SetTandemModeInstrumentMethod(SequenceEditor?.Items, method);
            }
        }

        /// <summary>
        /// Handles the FailOverMode event.
        /// </summary>
        /// <param name="sender">The GhInvocationViewModel.</param>
        /// <param name="failOverMode">Tandem mode is enabled or not.</param>
        private void OnFailOverChanged(object sender, bool failOverMode)
        {
            // Reads the stored capability, changes its fail-over flag and stores it back.
            var capability = _currentSequence.Info.GetExtensionInfo();
            _gatesHeadViewController?.SetFailOverMode(capability, failOverMode);
            _currentSequence.Info.SetExtensionInfo(capability);
        }

        /// <summary>
        /// Loads and applies the column arrangement. 
        /// </summary>
        /// Column arrangement need initialize seperately, which not a part of auto-initialization.
        private void LoadAndApplyColumnArrangement()
        {
            // Uses the layout saved in the sequence info rather than the registry. Through
            // ApplyColumnArrangement this can negate the calibration width in the array the info
            // returns.
            var info = _currentSequence.Info;
            var widths = info.ColumnWidth;
            var columnOrder = info.TypeToColumnPosition;

            // Apply them...
            ApplyColumnArrangement(columnOrder, widths);
        }

        /// <summary>
        /// Loads the user labels.
        /// </summary>
        private void LoadUserLabels()
        {
            // Settings must hold at least five user labels; a shorter array throws.
            SequenceEditor.UserLabel1 = _applicationController.UserSettings.UserLabels[0];
            SequenceEditor.UserLabel2 = _applicationController.UserSettings.UserLabels[1];
            SequenceEditor.UserLabel3 = _applicationController.UserSettings.UserLabels[2];
            SequenceEditor.UserLabel4 = _applicationController.UserSettings.UserLabels[3];
            SequenceEditor.UserLabel5 = _applicationController.UserSettings.UserLabels[4];
        }

        /// <summary>
        /// Checks whether save of sequence is required.
        /// </summary>
        /// <returns></returns>
        private bool CheckSaveRequired()
        {
            // Returns false only on Cancel; any other outcome lets the caller proceed.
            if (SequenceEditor.CheckIfDirty())
            {
                // Save? 

                var fileName = _currentSequence?.SequenceFileName ?? @"Untitled";
                var caption = AppStrings.ApplicationTitle;
                var message = string.Format(DialogStrings.SequenceSaveChangesMessage, fileName);

                // Yes saves the sequence, No discards all uncommitted audit records, and any other
                // result falls through to true.
                switch (_messageBoxService.Show(message, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Yes:
                        {
                            SaveSequenceCommandExecute();
                            break;
                        }
                    case MessageBoxResult.No:
                        {
                            _auditTrailManager.DiscardAllUncommittedRecords();
                            break;
                        }
                    case MessageBoxResult.Cancel:
                        {
                            return false;
                        }
                }
            }

            return true;
        }

        /// <summary>
        /// Resets sequence view model to initial state.
        /// </summary>
        private void Reset()
        {
            // The editor is cleared and the sequence dropped before InitSequenceCommand runs with
            // an open bracket.
            SequenceEditor.Clear();

            _currentSequence = null;

            LcPanel.SelectedInstrumentMethodFile = string.Empty;

            InitSequenceCommand.Execute(BracketType.Open);
        }
        #endregion

        /// <summary>
        /// Handles new sequence command execution.
        /// 
        /// Note, this version doesn't show a dialog for the user to choose which Gatehead mode. So it will always default.
        /// </summary>
        private void NewSequenceCommandExecute()
        {
            // Runs the grid setup without selections, then rebuilds the LC panel drop-down when a
            // view controller exists.
            SetupSequenceGrid(null);

            // Reinitialize DropDownList
            if (_gatesHeadViewController != null)
            {
                LcPanel.Initialize(_gatesHeadViewController.CanLcSupportTandemMode,
                    _applicationController.SystemModel.ClientFeatures.ShowLcPanel);
            }
        }

        private void ResetAllReadOnlyColumnsToEditable()
        {
            // Affects only the instrument method column, passing true.
            var colNames = new List<string> { InstrumentMethodColumnName };
            SequenceEditor?.UpdateGridReadonly(true, colNames);
        }

        /// <summary>
        /// Handles new sequence for Gateshead command execution.
        /// </summary>
        private void NewSequenceForGhCommandExecute(MethodConfigSelections selections)
        {
            // Requires a view controller. The selections must not be null, because their card
            // method info is read below.
            if (_gatesHeadViewController == null)
            {
                return;
            }

            SetupSequenceGrid(selections);

            var methodInfo = new Dictionary<string, string>();
            // Card method keys are stored under their string form.
            foreach (var pair in selections.CardMethodInfo)
            {
                methodInfo.Add(pair.Key.ToString(), pair.Value);
            }
            _gatesHeadViewController.SetCardMethodInfo(methodInfo);
            // In tandem mode the LC panel preselects the method of the first card entry; otherwise
            // it gets an empty method.
            var selectedMethod = _gatesHeadViewController.IsLcModeTandem
                ? selections.CardMethodInfo.FirstOrDefault().Value
                : string.Empty;

            LcPanel.SetLcPanelOptions(_gatesHeadViewController.RunMode,
                _gatesHeadViewController.IsFailOverModeEnabled, selectedMethod);


            // Only a full Gateshead configuration in tandem mode updates the column. Because
            // tandem is confirmed here, the flag passed is always false.
            if (_applicationController?.SystemModel?.GatesheadConfiguration?.IsFullGatesheadConfiguration == true &&
                _gatesHeadViewController.IsLcModeTandem)
            {
                var colNames = new List<string> {InstrumentMethodColumnName};

                SequenceEditor.UpdateGridReadonly(!_gatesHeadViewController.IsLcModeTandem, colNames);
            }
        }

        // 1. The display labels need to reflect the current LC settings.
        // 2. The CSV file to store the column labels need to follow the current LC settings.(one run, two runs and etc.)
        private void UpdateAllColumnLabels()
        {
            // Extra column names are appended to both ColumnNames and CsvColumnLabels, so each
            // extra column uses its name as its CSV label. Each call appends to the current
            // arrays.
            var allColumnNames = ColumnNames.ToList();
            var allCsvColumnLabels = CsvColumnLabels.ToList();

            // We retrieve all of those with extra columns as the capability context make use of just those visible. 
            var extraColumns =
                _gatesHeadViewController?.GetExtraColumns(
                    SequenceEditor.ExtraColumnDefinitions.Values.ToArray());

            if (extraColumns != null && extraColumns.Any())
            {
                allColumnNames.AddRange(extraColumns);
                allCsvColumnLabels.AddRange(extraColumns);
            }

            ColumnNames = allColumnNames.ToArray();
            CsvColumnLabels = allCsvColumnLabels.ToArray();
        }
    }
}
