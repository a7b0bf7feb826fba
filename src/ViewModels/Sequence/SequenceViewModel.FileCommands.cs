/*
 * Handles the file-level commands of the sequence editor: creating a sequence, opening one from a
 * dialog or the recent-file list, saving under a new name, and printing, plus the paste, clear,
 * go-to and browse cell commands. Both the new and open paths first call CheckSaveRequired, then
 * replace _currentSequence, hand it to SequenceEditor, set the tray name and _isTrayNameDirty, and
 * apply a column arrangement. Each successful open or save puts the path at the top of
 * _recentFileList and rebuilds the recent-file menus. The CanExecute methods also set menu item
 * visibility, and the browse and open-method items share one separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability;
using Brimerel.Xcalibur.Service.Contracts.Common;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AppLibManager;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.Contracts.InvokeSpecification;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.Services.SequenceData;
using BrimerelFisher.Xcalibur.HomePage.Views.Sequence;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
	internal partial class SequenceViewModel : ProvideCommandsViewModelBase, ISavable, IGhSavable, IUseTrayName
	{
		/// <summary>
		/// Builds a new sequence in one of two ways. With null selections it asks the user through
		/// the new-sequence dialog; otherwise it fills that dialog's view model from the method
		/// configuration selections and never shows it.
		/// </summary>
		private void SetupSequenceGrid(MethodConfigSelections selections = null)
		{
			// When CheckSaveRequired returns false the current sequence is kept. For a full
			// Gateshead configuration the grid is still reinitialised in standard mode.
			if (!CheckSaveRequired())
			{
				if (_gatesHeadViewController != null && _gatesHeadViewController.IsFullGatesheadConfiguration)
				{
					InitGhSequenceGrid(GhRunMode.Standard);
					if (_gatesHeadViewController.CanLcSupportTandemMode)
					{
						ResetAllReadOnlyColumnsToEditable();
					}
				}
				return;
			}
			// Reset runs only after the user has agreed to leave the current sequence, so a
			// refused save prompt leaves everything untouched.
			Reset();
			NewSequenceViewModel newSequenceVm = null;
			if (selections == null)
			{
				// The factory call runs on a worker thread and is waited on for at most
				// DefaultTimeOut. If it does not finish in time, an error is shown and no sequence
				// is created, while the task itself keeps running.
				if (!Task.Run(delegate
				{
					newSequenceVm = _viewModelFactory.GetOrCreateViewModel<NewSequenceViewModel>();
				}).Wait(DefaultTimeOut))
				{
					_messageBoxService.Show(ErrorStrings.NewSequenceDialogInitError);
					return;
				}
				bool? dialogResult = _dialogService.ShowModalDialog(newSequenceVm);
				RefreshMainWindow(null);
				// Only an explicit false counts as cancel here. The tray that was selected when
				// the dialog opened is written back to both the editor and the current sequence
				// info, and nothing new is created. A null result falls through to creation.
				if (dialogResult == false)
				{
					SequenceEditor.SelectedTrayName = newSequenceVm.FirstInitialTrayName;
					((ISequenceInfoEdit)_currentSequence.Info).TrayConfiguration = newSequenceVm.FirstInitialTrayName;
					_isTrayNameDirty = true;
					if (_gatesHeadViewController != null && _gatesHeadViewController.IsFullGatesheadConfiguration)
					{
						InitGhSequenceGrid(GhRunMode.Standard);
						if (_gatesHeadViewController.CanLcSupportTandemMode)
						{
							ResetAllReadOnlyColumnsToEditable();
						}
					}
					return;
				}
			}
			else
			{
				newSequenceVm = SetupNewSequenceViewModel(selections);
			}
			// A non-empty validation message is only a warning. OK goes on and creates the
			// sequence anyway, and Cancel stops before any state changes.
			string validationMessage = newSequenceVm.PreCreateValidate();
			if (!string.IsNullOrEmpty(validationMessage) && _messageBoxService.Show(validationMessage, AppStrings.ApplicationTitle, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel)
			{
				return;
			}
			SequenceEditor.SelectedTrayName = newSequenceVm.SelectedTrayName;
			_isTrayNameDirty = true;
			// With an autosampler, the next vial after an empty position on the chosen tray is
			// used as the start. Without one it is an empty string.
			string nextVialPosition = (_autosamplerProvider.HasAutosampler ? _autosamplerProvider.GetNextAutosamplerVial(string.Empty, newSequenceVm.SelectedTrayName) : string.Empty);
			// The rows start from the tray's first vial when the template names none.
			if (string.IsNullOrWhiteSpace(newSequenceVm.NewSequenceModel.InitialVialPosition))
			{
				newSequenceVm.NewSequenceModel.InitialVialPosition = nextVialPosition;
			}
			// The returned data becomes the current sequence even when an error code comes back.
			// PostCreateValidate only reports the vial or row limit that was hit.
			SequenceDataResult sequenceDataResult = _sequenceProvider.CreateSequenceData(newSequenceVm.NewSequenceModel, nextVialPosition);
			SequenceDataError sequenceDataError = sequenceDataResult.SequenceDataError;
			_currentSequence = sequenceDataResult.SequenceData;
			// Selection-based sequences get every sample ID blanked, which matches the
			// NotSetSampleId flag set in SetupNewSequenceViewModel.
			if (selections != null)
			{
				foreach (SampleInformation item in _currentSequence.Samples)
				{
					item.SampleId = string.Empty;
				}
			}
			PostCreateValidate(sequenceDataError);
			ResetAllReadOnlyColumnsToEditable();
			// No selections or LcMode.Standard gives Standard, and any other LcMode gives Tandem.
			// Fail-over can only come from selections.
			GhRunMode runMode = ((selections == null) ? GhRunMode.Standard : ((selections.LcMode == LcMode.Standard) ? GhRunMode.Standard : GhRunMode.Tandem));
			bool failOverEnabled = selections != null && selections.FailOverEnabled;
			InitGhSequenceGrid(runMode, failOverEnabled);
			InitializeUserLabels(_currentSequence, _applicationController.UserSettings.UserLabels);
			// The grid is initialised for the run mode before the sequence is bound. The Gateshead
			// rows are set up afterwards, once the rows exist.
			SequenceEditor.SetSequence(_currentSequence);
			if (IsGhSystemWithoutGhLc())
			{
				SetRunModeForGhSystemWithoutGhLc();
			}
			SetupGhRows(selections);
			_auditTrailManager.LogEventRecord(AuditTrailStrings.NewSequenceCreatedEventName, "", "");
			RetrieveAndApplyColumnArrangement();
			// Every row is marked dirty because none of them has been saved yet.
			SequenceEditor.MarkAllItemsDirty();
			// The title carries only the bracket type, such as "Title - [X]", because a new
			// sequence has no file name yet.
			_applicationController.CurrentApplicationTitle = $"{_applicationController.ApplicationTitle} - [{newSequenceVm.SelectedBracketType}]";
			SequenceEditor.Columns = _displayedColumnNames.ToArray();
		}

		/// <summary>
		/// Fills a new-sequence view model from the selections without showing the dialog. The
		/// method at StartingCardPosition must exist in CardMethodInfo. Every ".meth" is removed
		/// regardless of case, so "Gradient.METH" becomes "Gradient". DataPathName stays null when
		/// no legacy registry provider is set.
		/// </summary>
		private NewSequenceViewModel SetupNewSequenceViewModel(MethodConfigSelections selections)
		{
			NewSequenceViewModel newSequenceViewModel = _viewModelFactory.GetOrCreateViewModel<NewSequenceViewModel>();
			newSequenceViewModel.NumSamples = selections.NumberOfSamples;
			newSequenceViewModel.InjectionsPerSample = selections.NumberOfReplicates;
			newSequenceViewModel.InstrumentMethod = Regex.Replace(selections.CardMethodInfo[selections.StartingCardPosition], "\\.meth", string.Empty, RegexOptions.IgnoreCase);
			newSequenceViewModel.SelectedTrayName = _autosamplerProvider.GetAutosamplerDefaultTrayName();
			newSequenceViewModel.DataPathName = _legacyRegistryProvider?.GetDefaultDataFolder();
			newSequenceViewModel.BaseFileName = "data";
			newSequenceViewModel.NotSetSampleId = true;
			return newSequenceViewModel;
		}

		/// <summary>
		/// Shows a single-select dialog limited to .sld files. Only a load that succeeds updates
		/// the recent list and menus and writes the column arrangement to the registry.
		/// </summary>
		private void OpenFileCommandExecute()
		{
			if (!CheckSaveRequired())
			{
				return;
			}
			WpfCustomFileDialog.OpenFileDialog<HeaderControl> openFileDialog = new WpfCustomFileDialog.OpenFileDialog<HeaderControl>
			{
				FileDlgStartLocation = WpfCustomFileDialog.AddonWindowLocation.Bottom,
				Filter = "Sequence files (.sld)|*.sld",
				Multiselect = false
			};
			bool? dialogResult = ((Microsoft.Win32.CommonDialog)openFileDialog).ShowDialog();
			if (dialogResult == true)
			{
				string fileName = openFileDialog.FileName;
				if (LoadSldFile(fileName))
				{
					_recentFileList.InsertFile(fileName);
					UpdateMruFileMenus();
					SaveColumnArrangementToRegistry();
				}
			}
		}

		/// <summary>
		/// The menu Tag holds the file path. An entry whose file is missing or cannot be read is
		/// removed from the recent list. A missing file shows its own error here, while a read
		/// failure has already been reported by LoadSldFile.
		/// </summary>
		private void OpenMruFileCommandExecute(MenuCommandItem menu)
		{
			if (CheckSaveRequired() && menu != null)
			{
				string tag = menu.Tag;
				if (!string.IsNullOrEmpty(tag) && File.Exists(tag))
				{
					if (LoadSldFile(tag))
					{
						_recentFileList.InsertFile(tag);
						UpdateMruFileMenus();
						SaveColumnArrangementToRegistry();
						// Returning here skips the removal below, so the successfully opened entry
						// stays at the top of the list.
						return;
					}
				}
				else
				{
					_messageBoxService.Show(string.Format(ErrorStrings.OpenMruFileNotExistError, tag), AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				_recentFileList.RemoveFile(tag);
				UpdateMruFileMenus();
			}
		}

		/// <summary>
		/// Opens a sequence file and shows it in the editor with the tray, user labels and column
		/// arrangement it was saved with. A file another process passes in is put on the recent
		/// file list here; the open commands do that themselves.
		/// </summary>
		/// <returns>false when the file cannot be read; the user is told why.</returns>
		private bool LoadSldFile(string fileName, bool isPassedIn = false)
		{
			ISequenceData sequence;
			try
			{
				// The file is read before the editor is cleared, so a read failure leaves the
				// current sequence and grid as they were.
				sequence = _sequenceManager.ReadSequenceFile(fileName);
			}
			catch (Exception ex)
			{
				_logger?.LogError(ex);
				_messageBoxService.Show(ex.Message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			}
			SequenceEditor.Clear();
			_currentSequence = sequence;
			SequenceEditor.SetSequence(_currentSequence, true);
			SequenceEditor.SelectedTrayName = _currentSequence.Info.TrayConfiguration;
			// The tray name now comes straight from the file, so it does not count as an unsaved
			// change.
			_isTrayNameDirty = false;
			LoadUserLabels();
			LoadAndApplyColumnArrangement();
			_applicationController.CurrentApplicationTitle = $"{_applicationController.ApplicationTitle} - {fileName} [{_currentSequence.Info.Bracket}]";
			if (isPassedIn)
			{
				_recentFileList.InsertFile(fileName);
				UpdateMruFileMenus();
			}
			return true;
		}

		private void BrowseFileCommandExecute()
		{
			// Acts only while a cell is in edit mode with a ValueEditor. The proxy gives the
			// browse command a setter, a getter and a string getter for the cell value, so the
			// chosen path is written straight into the cell. The isAddRow flag is true when that
			// cell belongs to the grid's add-new row.
			ValueEditor valueEditor = SequenceEditor.GetActiveValueEditor() as ValueEditor;
			if (valueEditor != null)
			{
				bool isAddRow = (valueEditor.DataContext as DataRecord)?.IsAddRecord ?? false;
				ValueProxy<ValueEditor, object> target = new ValueProxy<ValueEditor, object>(valueEditor, delegate(ValueEditor e, object value)
				{
					e.Value = value;
				}, (ValueEditor e) => e.Value, (ValueEditor e) => e.Value.ToString());
				SequenceEditor.BrowseFileCommand.Execute(new Tuple<IValueProxy, bool>(target, isAddRow));
				// Editing is ended with the changes accepted, so the value the browse command
				// wrote through the proxy is committed to the row.
				valueEditor.EndEditMode(true, true);
			}
		}

		/// <summary>
		/// Besides answering CanExecute, this sets the visibility of the browse item and of the
		/// shared separator. The separator uses whatever visibility the open-method item last
		/// received from OpenMethodFileCommandCanExecute.
		/// </summary>
		private bool BrowseFileCommandCanExecute()
		{
			bool isInstrumentMethodColumn = SequenceEditor.SelectedFieldName?.Equals(InstrumentMethodColumnName) ?? false;
			_browseMenuItem.IsVisible = SequenceEditor.BrowseFileCommand.CanExecute(null);
			_browseSeparatorMenuItem.IsVisible = _browseMenuItem.IsVisible || _openMethodFileMenuItem.IsVisible;
			// On the instrument method column the browse item is hidden while the LC is in tandem
			// mode, even when the editor's command could run.
			if (isInstrumentMethodColumn && _gatesHeadViewController != null)
			{
				_browseMenuItem.IsVisible = _browseMenuItem.IsVisible && !_gatesHeadViewController.IsLcModeTandem;
			}
			return _browseMenuItem.IsVisible;
		}

		/// <summary>
		/// Recomputes the shared separator with the browse item's last visibility, so the separator
		/// shows when either item is visible.
		/// </summary>
		private bool OpenMethodFileCommandCanExecute()
		{
			_openMethodFileMenuItem.IsVisible = SequenceEditor.OpenMethodFileCommand.CanExecute(null);
			_browseSeparatorMenuItem.IsVisible = _browseMenuItem.IsVisible || _openMethodFileMenuItem.IsVisible;
			return _openMethodFileMenuItem.IsVisible;
		}

		/// <summary>
		/// Same proxy approach as BrowseFileCommandExecute, but with no add-row flag passed to the
		/// editor command.
		/// </summary>
		private void OpenMethodFileCommandExecute()
		{
			if (SequenceEditor.GetActiveValueEditor() is ValueEditor valueEditor)
			{
				ValueProxy<ValueEditor, object> target = new ValueProxy<ValueEditor, object>(valueEditor, delegate(ValueEditor e, object value)
				{
					e.Value = value;
				}, (ValueEditor e) => e.Value, (ValueEditor e) => e.Value.ToString());
				SequenceEditor.OpenMethodFileCommand.Execute(target);
				valueEditor.EndEditMode(true, true);
			}
		}

		/// <summary>
		/// Only the vial and row limit errors produce a message, and the row message includes
		/// SequenceConstants.MaximumRowsAllowed. Any other value is silent.
		/// </summary>
		private void PostCreateValidate(SequenceDataError sequenceDataError)
		{
			if (sequenceDataError.Equals(SequenceDataError.MaximumVialWarning))
			{
				_messageBoxService.Show(ErrorStrings.NewSequenceMaximumVialsError, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			else if (sequenceDataError.Equals(SequenceDataError.MaximumRowError))
			{
				_messageBoxService.Show(string.Format(ErrorStrings.NewSequenceMaximumRowsError, SequenceConstants.MaximumRowsAllowed), AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		/// <summary>
		/// The editor indices are zero-based, and the message and audit use one-based row numbers.
		/// </summary>
		private void PasteCommandExecute()
		{
			if (!PasteCommandCanExecute() || SequenceEditor.GetIsInEditMode())
			{
				return;
			}
			int sourceStartRow = SequenceEditor.CopiedItemsStartIndex + 1;
			int copiedItemsEndIndex = SequenceEditor.CopiedItemsEndIndex;
			int sourceEndRow = copiedItemsEndIndex + 1;
			int rowCount = sourceEndRow - sourceStartRow + 1;
			// Example: copied indices 2 to 4 with SelectedIndex 0 give source rows 3 to 5,
			// rowCount 3 and target rows 1 to 3. With no selection (-1) and 10 items, the target
			// starts at row 11, after the last row.
			int targetStartRow = ((SequenceEditor.SelectedIndex == -1) ? (SequenceEditor.Items.Count + 1) : (SequenceEditor.SelectedIndex + 1));
			int targetEndRow = targetStartRow + rowCount - 1;
			string message = ((rowCount == 1) ? string.Format(DialogStrings.PasteSingleMessage, sourceStartRow, targetStartRow) : string.Format(DialogStrings.PasteMessage, sourceStartRow, copiedItemsEndIndex + 1, targetStartRow, targetEndRow));
			if (_messageBoxService.Show(message, DialogStrings.GeneralMessageBoxTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
			{
				SequenceEditor.PasteCommand.Execute(null);
				// The audit entry is written only after a confirmed paste.
				PasteAudit(sourceStartRow, sourceEndRow, targetStartRow, targetEndRow);
			}
			// The tandem pattern is reapplied to all items whether or not the paste was confirmed.
			_gatesHeadViewController?.SetLrLrPatternForTandem(SequenceEditor.Items);
		}

		/// <summary>
		/// Source and target rows arrive one-based. Equal start and end rows choose the single-row
		/// event text.
		/// </summary>
		private void PasteAudit(int sourceStart, int sourceEnd, int targetStart, int targetEnd)
		{
			string eventName;
			if (sourceStart == sourceEnd)
			{
				eventName = string.Format(SequenceEditorStrings.PasteSingleRowEventName, sourceStart, targetStart);
			}
			else
			{
				eventName = string.Format(SequenceEditorStrings.PasteMultipleRowEventName, sourceStart, sourceEnd, targetStart, targetEnd);
			}
			_auditTrailManager.LogEventRecord(eventName, "", "");
		}

		private bool PasteCommandCanExecute()
		{
			// Visibility of the paste menu item follows the editor command's CanExecute.
			_pasteMenuItem.IsVisible = SequenceEditor.PasteCommand.CanExecute(null);
			return _pasteMenuItem.IsVisible;
		}

		private void ClearCommandExecute()
		{
			// A failing clear is logged and shown with its message but not rethrown, so the
			// command ends normally.
			try
			{
				SequenceEditor.ClearCommand.Execute(null);
			}
			catch (Exception ex)
			{
				_logger?.LogError(ex);
				string messageBoxText = string.Format(ErrorStrings.SequenceClearCellsError, ex.Message);
				_messageBoxService.Show(messageBoxText, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		private bool ClearCommandCanExecute()
		{
			bool canClear = SequenceEditor.ClearCommand.CanExecute(null);
			// The clear separator is shown exactly when the clear command can run.
			_clearSeparatorMenuItem.IsVisible = canClear;
			return canClear;
		}

		/// <summary>
		/// Printing needs the print control to be allowed, a sequence with samples, and a file
		/// name, so an unsaved new sequence cannot be printed.
		/// </summary>
		private bool PrintCommandCanExecute()
		{
			if (!_accessPermissionCheck.IsControlForbidden(57607u))
			{
				return HasSamples(_currentSequence) && _currentSequence.SequenceFileName != null;
			}
			return false;
		}

		private void PrintCommandExecute()
		{
			// The user identity check must pass, and the pending audit event is committed before
			// the print dialog opens.
			if (!_accessPermissionCheck.IdCheckForUser(57607u, AuthorizationEventStrings.Print, "", false))
			{
				return;
			}
			_auditTrailManager.CommitEvent();
			PrintSelectionDialogViewModel printDialog = _viewModelFactory.GetOrCreateViewModel<PrintSelectionDialogViewModel>();
			bool? dialogResult = _dialogService.ShowModalDialog(printDialog, new BrimerelFisher.UXLibrary.Common.Services.WindowOptions
			{
				IsUserSizable = false,
				IsUserClosable = true,
				IsConstrainedToContentMinMax = true
			});
			if (dialogResult == true)
			{
				_printSequenceService.Print(_currentSequence, printDialog.PrintOptions);
			}
		}

		private void PrintPageSetupCommandExecute()
		{
			_printSequenceService.ShowPageSetupDialog();
		}

		/// <summary>
		/// RowNumber is one-based and capped by MaxRowNumber, which is the item count.
		/// </summary>
		private void GotoCommandExecute()
		{
			GotoRowViewModel gotoDialog = _viewModelFactory.GetOrCreateViewModel<GotoRowViewModel>();
			gotoDialog.MaxRowNumber = SequenceEditor.Items.Count;
			bool? dialogResult = _dialogService.ShowModalDialog(gotoDialog, new BrimerelFisher.UXLibrary.Common.Services.WindowOptions
			{
				IsUserSizable = false,
				IsUserClosable = true,
				IsConstrainedToContentMinMax = true
			});
			if (dialogResult == true)
			{
				SequenceEditor.Selected = SequenceEditor.Items[gotoDialog.RowNumber - 1];
				// Example: row 20 of 100 selects item 19, scrolls to item 99 and then to item 14,
				// the row six above the target. Rows 1 to 5 are selected without scrolling.
				if (gotoDialog.RowNumber > 5)
				{
					SequenceEditor.ScrollToRow(SequenceEditor.Items.Count - 1);
					SequenceEditor.ScrollToRow(gotoDialog.RowNumber - 6);
				}
			}
		}

		/// <summary>
		/// Same conditions as printing, without the permission check.
		/// </summary>
		private bool PrintPreviewCommandCanExecute()
		{
			if (HasSamples(_currentSequence))
			{
				return _currentSequence.SequenceFileName != null;
			}
			return false;
		}

		private void PrintPreviewCommandExecute()
		{
			PrintSelectionDialogViewModel printDialog = _viewModelFactory.GetOrCreateViewModel<PrintSelectionDialogViewModel>();
			bool? dialogResult = _dialogService.ShowModalDialog(printDialog, new BrimerelFisher.UXLibrary.Common.Services.WindowOptions
			{
				IsUserSizable = false,
				IsUserClosable = true,
				IsConstrainedToContentMinMax = true
			});
			if (dialogResult == true)
			{
				_printSequenceService.PrintPreview(_currentSequence, printDialog.PrintOptions);
			}
		}

		/// <summary>
		/// The processing submit runs on a worker thread under a wait cursor. A failure is logged
		/// and then rethrown.
		/// </summary>
		private async void SubmitProcessing(DataProcessSettings dataProcessSettings)
		{
			try
			{
				await Task.Run(delegate
				{
					using (new OverrideCursor(Cursors.Wait))
					{
						_dataProcessingManager.SubmitSampleProcess(dataProcessSettings);
					}
				});
			}
			catch (Exception ex)
			{
				_logger?.LogError(ex);
				throw;
			}
		}

		/// <summary>
		/// Availability depends only on the save-as control not being forbidden.
		/// </summary>
		private bool SaveSequenceAsCommandCanExecute()
		{
			return !_accessPermissionCheck.IsControlForbidden(57603u);
		}

		private void SaveSequenceAsCommandExecute()
		{
			try
			{
				if (!_accessPermissionCheck.IdCheckForUser(57603u, AuthorizationEventStrings.SaveAs, "", false))
				{
					return;
				}
				// The pending audit event is committed before the save dialogs open.
				_auditTrailManager.CommitEvent();
				bool? overwritten;
				bool? value = SaveSequenceAs(out overwritten);
				// Only a completed save writes the audit record, marked Overwritten when an
				// existing file was replaced, and clears the user-label and tray dirty flags. A
				// false or null result still calls SaveCapabilities.
				if (value == true)
				{
					LogToAuditTrailAndCommitAll((overwritten == true) ? FileTrackingStatus.Overwritten : FileTrackingStatus.None, AuditTrailStrings.CreatedSequencefile);
					_userLabelsViewModel.UserLabelsDirty = false;
					_isTrayNameDirty = false;
				}
				else
				{
					SaveCapabilities();
				}
			}
			catch (Exception ex)
			{
				_logger?.LogError(ex);
				throw;
			}
		}

		/// <summary>
		/// Returns null when validation blocks the save or a dialog is cancelled, true after a
		/// save, and false after a failed save. The overwritten flag stays null unless a save was
		/// attempted.
		/// </summary>
		private bool? SaveSequenceAs(out bool? overwritten)
		{
			bool? result = default(bool?);
			overwritten = null;
			BrimerelFisher.UXLibrary.Common.Services.WindowOptions windowOptions = new BrimerelFisher.UXLibrary.Common.Services.WindowOptions
			{
				IsUserSizable = false,
				IsUserClosable = true,
				IsConstrainedToContentMinMax = true
			};
			if (_currentSequence != null)
			{
				// Validation is skipped for the starting-config virtual autosampler or when saving
				// with validation errors is permitted. Otherwise IsSequenceEditValid must pass.
				if (_autosamplerProvider.VirtualType != VirtualAutosamplerType.StartingConfig && !IsSaveWithValidationErrorsOnWithPermission() && !IsSequenceEditValid())
				{
					return null;
				}
				_fileSummaryDialogViewModel.Comment = _currentSequence.Description;
				_fileSummaryDialogViewModel.NumberOfSaves = _currentSequence.NumberofSaves.ToString();
				// A sequence saved before shows its stored created and modified times and who
				// saved it last. A never-saved one shows the current time, the current user and
				// "(Not changed)".
				if (_currentSequence.NumberofSaves > 0)
				{
					_fileSummaryDialogViewModel.Created = _currentSequence.CreatedDate.DayOfWeek.ToString() + ", " + _currentSequence.CreatedDate.ToString("MMMMMMMMMMMMM dd, hh:mm:ss tt");
					_fileSummaryDialogViewModel.Modified = _currentSequence.ModifiedDate.DayOfWeek.ToString() + ", " + _currentSequence.ModifiedDate.ToString("MMMMMMMMMMMMM dd, hh:mm:ss tt");
					_fileSummaryDialogViewModel.LastSavedby = _currentSequence.LastSavedby;
					_fileSummaryDialogViewModel.DisplayModified = true;
				}
				else
				{
					_fileSummaryDialogViewModel.Created = DateTime.Now.DayOfWeek.ToString() + ", " + DateTime.Now.ToString("MMMMMMMMMMMMM dd, hh:mm:ss tt");
					_fileSummaryDialogViewModel.LastSavedby = Environment.UserName;
					_fileSummaryDialogViewModel.DisplayModified = false;
					_fileSummaryDialogViewModel.NumberOfSaves = "(Not changed)";
				}
			}
			// The summary dialog is shown even when there is no current sequence. It then keeps
			// whatever values it already had.
			bool? summaryConfirmed = _dialogService.ShowModalDialog(_fileSummaryDialogViewModel, windowOptions);
			if (summaryConfirmed == true)
			{
				WpfCustomFileDialog.SaveFileDialog<HeaderControl> saveFileDialog = new WpfCustomFileDialog.SaveFileDialog<HeaderControl>
				{
					ValidateNames = true,
					FileDlgStartLocation = WpfCustomFileDialog.AddonWindowLocation.Bottom,
					Filter = "Sequence files (.sld)|*.sld",
					CheckPathExists = true
				};
				bool? dialogResult = ((Microsoft.Win32.CommonDialog)saveFileDialog).ShowDialog();
				if (dialogResult == true)
				{
					string fileName = saveFileDialog.FileName;
					if (!string.IsNullOrWhiteSpace(fileName))
					{
						string backupFile = null;
						try
						{
							string extension = Path.GetExtension(fileName);
							// Example: "run1" becomes "run1.sld" and "run1.txt" becomes
							// "run1.txt.sld", while "RUN1.SLD" is kept unchanged.
							if (string.IsNullOrWhiteSpace(extension) || string.Compare(extension, ".sld", StringComparison.OrdinalIgnoreCase) != 0)
							{
								_logger?.LogInformation("SaveSequenceAs - missing the sld file extension " + fileName);
								fileName += ".sld";
							}
							overwritten = false;
							// Any existing file at the target path is moved aside before the new
							// one is written, and removed once the save completes. The overwritten
							// flag records this so the audit entry can be marked as Overwritten.
							if (File.Exists(fileName))
							{
								// The backup gets a random name in the target's own folder, so the
								// move stays within that folder.
								string candidate = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), Path.GetRandomFileName());
								File.Move(fileName, candidate);
								backupFile = candidate;
								overwritten = true;
							}
							if (_currentSequence != null)
							{
								// The comment, file name, tray, tandem pattern, capabilities and
								// column arrangement all go into the sequence before SaveSequence
								// writes it. The arrangement therefore becomes part of the file.
								_currentSequence.Description = _fileSummaryDialogViewModel.Comment;
								_currentSequence.SetSequenceFileName(fileName);
								string selectedTrayName = SequenceEditor.SelectedTrayName;
								((ISequenceInfoEdit)_currentSequence.Info).TrayConfiguration = selectedTrayName;
								SetLrLrPatternForTandem();
								SaveCapabilities();
								SaveColumnArrangementToSequenceInfo();
								_sequenceManager.SaveSequence(fileName, _currentSequence, false);
								SaveColumnArrangementToRegistry();
								_applicationController.UserSettings.SaveUserLabels = true;
								_applicationController.UserSettings.Save();
								_applicationController.CurrentApplicationTitle = $"{_applicationController.ApplicationTitle} - {fileName} [{_currentSequence.Info.Bracket}]";
							}
							if (backupFile != null)
							{
								// backupFile is cleared before the delete, so a failing delete no
								// longer makes the catch block put the old file back over the one
								// just saved.
								string previousFile = backupFile;
								backupFile = null;
								File.Delete(previousFile);
							}
							// The editor is only marked clean after a save that completed.
							SequenceEditor.ResetDirty();
							_recentFileList.InsertFile(fileName);
							UpdateMruFileMenus();
							result = true;
							return result;
						}
						catch (Exception ex)
						{
							// Any failure while moving or saving puts the earlier file back, is shown
							// to the user, and the method returns false.
							if (backupFile != null && File.Exists(backupFile))
							{
								try
								{
									// The partly written new file is deleted first so the backup
									// can be moved back to its name. A failed restore is only
									// logged.
									if (File.Exists(fileName))
									{
										File.Delete(fileName);
									}
									File.Move(backupFile, fileName);
								}
								catch (Exception restoreEx)
								{
									_logger?.LogError(restoreEx);
								}
							}
							_messageBoxService.Show(Application.Current.MainWindow, ex.Message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
							result = false;
							return result;
						}
					}
					// Still null here when the dialog returned a blank file name.
					return result;
				}
				// Null when the save file dialog was cancelled.
				return result;
			}
			// Null when the summary dialog was not confirmed.
			return result;
		}
	}
}
