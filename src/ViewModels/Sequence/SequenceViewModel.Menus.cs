/*
 * Builds the sequence editor's Edit, File and Help menu groups and its row context menu, and
 * carries out row deletion and fill-down. Each menu builder creates items through MenuService
 * using CreateMenuCommandItem and CreateSeparator, then appends the finished group to MenuItems;
 * the File menu also reserves an ordered band for recently used files. Deletion runs from
 * DeleteCommandExecute, which works out the selected row range, to CallDeleteCommand, which asks
 * for confirmation before deleting and writing the audit event. Fill-down collects its settings in
 * a modal dialog, applies them while _skipAuditing is raised, and records one summary event plus
 * history records through FillDownAudit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.VisualBasic.FileIO;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.AcquireX.Contracts;
using BrimerelFisher.Xcalibur.Common.Utilities;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel.Auditing;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
	#region SequenceViewModel

	internal partial class SequenceViewModel : ProvideCommandsViewModelBase, ISavable, IGhSavable, IUseTrayName
	{
		#region Private Methods
		/// <summary>
		/// The group's Order reuses UserLabel1Position. Apart from the first separator at 50, every
		/// Edit item and separator keeps the default order of 0.
		/// </summary>
		private void BuildEditMenu()
		{
			MenuGroupItem editMenu = MenuService.CreateMenuGroupItem();
			editMenu.DisplayName = CommandStrings.Edit_TopMenu_MenuLabel;
			editMenu.Order = UserLabel1Position;

			CreateMenuCommandItem(editMenu, CommandStrings.Edit_Undo_MenuLabel, UndoCommand, keyBinding: new KeyBinding() { Key = Key.Z, Modifiers = ModifierKeys.Control }, inputGestureText: "Ctrl+Z");
			CreateSeparator(editMenu, 50);
			// Ctrl+X is bound to the Clear command here.
			CreateMenuCommandItem(editMenu, CommandStrings.Edit_Clear_MenuLabel, ClearCommand, keyBinding: new KeyBinding() { Key = Key.X, Modifiers = ModifierKeys.Control }, inputGestureText: "Ctrl+X");
			CreateMenuCommandItem(editMenu, CommandStrings.Edit_Copy_MenuLabel, CopyCommand, keyBinding: new KeyBinding() { Key = Key.C, Modifiers = ModifierKeys.Control }, inputGestureText: "Ctrl+C");
			CreateMenuCommandItem(editMenu, CommandStrings.Edit_Paste_MenuLabel, PasteCommand, keyBinding: new KeyBinding() { Key = Key.V, Modifiers = ModifierKeys.Control }, inputGestureText: "Ctrl+V");
			CreateSeparator(editMenu);
			CreateMenuCommandItem(editMenu, CommandStrings.Edit_Insert_MenuLabel, InsertCommand, keyBinding: new KeyBinding() { Key = Key.Insert }, inputGestureText: "Ins");
			CreateMenuCommandItem(editMenu, CommandStrings.Edit_Delete_MenuLabel, DeleteCommand, keyBinding: new KeyBinding() { Key = Key.Delete }, inputGestureText: "Del");
			CreateMenuCommandItem(editMenu, CommandStrings.Edit_Goto_MenuLabel, GotoCommand);
			CreateSeparator(editMenu);
			CreateMenuCommandItem(editMenu, CommandStrings.Edit_FillDown_MenuLabel, FillDownCommand);
			CreateMenuCommandItem(editMenu, CommandStrings.Edit_Browse_MenuLabel, BrowseFileCommand);

			MenuItems.Add(editMenu);
		}

		/// <summary>
		/// File items use explicit orders from 10 to 110, and the recent-file band is placed by its
		/// own start and end orders.
		/// </summary>
		private void BuildFileMenu()
		{
			MenuGroupItem fileMenu = MenuService.CreateMenuGroupItem();
			fileMenu.DisplayName = CommandStrings.File_TopMenu_MenuLabel;

			CreateMenuCommandItem(fileMenu, CommandStrings.File_New_MenuLabel, NewSequenceCommand, 10, new KeyBinding() { Key = Key.N, Modifiers = ModifierKeys.Control }, "Ctrl+N");
			CreateMenuCommandItem(fileMenu, CommandStrings.File_Open_MenuLabel, OpenFileCommand, 20, new KeyBinding() { Key = Key.O, Modifiers = ModifierKeys.Control }, "Ctrl+O");
			// Save, Import and Export are always enabled, but their visibility comes from the
			// access permission check for the matching control id. A user without that permission
			// does not see the item.
			CreateMenuCommandItem(fileMenu, CommandStrings.File_Save_MenuLabel, SaveSequenceCommand, 30, new KeyBinding() { Key = Key.S, Modifiers = ModifierKeys.Control }, "Ctrl+S",
					null, true, _accessPermissionCheck.IsControlVisible((uint)Constants.AccessControlIds.Save));
			CreateMenuCommandItem(fileMenu, CommandStrings.File_SaveAs_MenuLabel, SaveSequenceAsCommand, 40);
			CreateSeparator(fileMenu, 50);
			CreateMenuCommandItem(fileMenu, CommandStrings.File_ImportSequence_MenuLabel, ImportSequenceCommand, 70, new KeyBinding() { Key = Key.I, Modifiers = ModifierKeys.Control }, "Ctrl+I", null, true,
					_accessPermissionCheck.IsControlVisible((uint)Constants.AccessControlIds.Import));
			CreateMenuCommandItem(fileMenu, CommandStrings.File_ExportSequence_MenuLabel, ExportSequenceCommand, 80, new KeyBinding() { Key = Key.E, Modifiers = ModifierKeys.Control }, "Ctrl+E", null, true,
					_accessPermissionCheck.IsControlVisible((uint)Constants.AccessControlIds.Export));
			CreateSeparator(fileMenu, 85);
			CreateMenuCommandItem(fileMenu, CommandStrings.File_PageSetup_MenuLabel, PrintPageSetupCommand, 90);
			CreateMenuCommandItem(fileMenu, CommandStrings.File_PrintPreview_MenuLabel, PrintPreviewCommand, 92);
			CreateMenuCommandItem(fileMenu, CommandStrings.File_Print_MenuLabel, PrintCommand, 94, new KeyBinding() { Key = Key.P, Modifiers = ModifierKeys.Control }, "Ctrl+P");
			CreateSeparator(fileMenu, 100);
			CreateMenuCommandItem(fileMenu, CommandStrings.File_ViewAuditTrail_MenuLabel, InvokeAuditTrailViewerCommand, 110);

			// Adds the recent-file band, bounded by separators at MruMenuStartSeparatorOrder and
			// MruMenuEndSeparatorOrder.
			CreateMruMenus(fileMenu, MruMenuStartSeparatorOrder, MruMenuEndSeparatorOrder);

			MenuItems.Add(fileMenu);
		}

		/// <summary>
		/// The group label is the literal "_Help", and the underscore marks the WPF access key. The
		/// F1 binding names its command directly and passes no gesture text, so none is shown.
		/// </summary>
		private void BuildHelpMenu()
		{
			var helpMenu = MenuService.CreateMenuGroupItem();
			helpMenu.DisplayName = "_Help";
			CreateMenuCommandItem(helpMenu, CommandStrings.Help_SequenceSetup_MenuLabel, SequenceSetupHelpCommand, 12, new KeyBinding { Command = SequenceSetupHelpCommand, Key = Key.F1 });

			MenuItems.Add(helpMenu);
		}

		/// <summary>
		/// The paste, browse and open-method items and both separators are stored in fields so
		/// other code can reach them after creation. Delete, copy and clear are visibility-aware
		/// items.
		/// </summary>
		private void BuildContextMenu()
		{
			MenuCommandItem insert = MenuService.CreateMenuCommandItem();
			insert.Command = InsertCommand;
			insert.DisplayName = CommandStrings.SequenceContextMenu_InsertRow;

			MenuVisibilityCommandItem delete = MenuService.CreateMenuVisibilityCommandItem();
			delete.Command = DeleteCommand;
			delete.DisplayName = CommandStrings.SequenceContextMenu_DeleteRows;

			_clearSeparatorMenuItem = MenuService.CreateMenuSeparatorItem();

			MenuVisibilityCommandItem copy = MenuService.CreateMenuVisibilityCommandItem();
			copy.Command = CopyCommand;
			copy.DisplayName = CommandStrings.SequenceContextMenu_CopyRows;

			_pasteMenuItem = MenuService.CreateMenuCommandItem();
			_pasteMenuItem.Command = PasteCommand;
			_pasteMenuItem.DisplayName = CommandStrings.SequenceContextMenu_PasteRows;

			MenuVisibilityCommandItem clear = MenuService.CreateMenuVisibilityCommandItem();
			clear.Command = ClearCommand;
			clear.DisplayName = CommandStrings.SequenceContextMenu_ClearRows;

			_browseMenuItem = MenuService.CreateMenuCommandItem();
			_browseMenuItem.Command = BrowseFileCommand;
			_browseMenuItem.DisplayName = CommandStrings.SequenceContextMenu_BrowseFile;

			_openMethodFileMenuItem = MenuService.CreateMenuCommandItem();
			_openMethodFileMenuItem.Command = OpenMethodFileCommand;
			_openMethodFileMenuItem.DisplayName = CommandStrings.SequenceContextMenu_OpenFile;

			_browseSeparatorMenuItem = MenuService.CreateMenuSeparatorItem();

			// The order of these Add calls sets the on-screen order: browse, open, separator,
			// clear, copy, paste, separator, insert, delete.
			SequenceEditor.ContextMenus.Add(_browseMenuItem);
			SequenceEditor.ContextMenus.Add(_openMethodFileMenuItem);
			SequenceEditor.ContextMenus.Add(_browseSeparatorMenuItem);
			SequenceEditor.ContextMenus.Add(clear);
			SequenceEditor.ContextMenus.Add(copy);
			SequenceEditor.ContextMenus.Add(_pasteMenuItem);
			SequenceEditor.ContextMenus.Add(_clearSeparatorMenuItem);
			SequenceEditor.ContextMenus.Add(insert);
			SequenceEditor.ContextMenus.Add(delete);
		}

		/// <summary>
		/// startRow and endRow are zero-based and are shown one-based. For example, rows 2 to 4
		/// produce a message naming rows 3 to 5.
		/// </summary>
		private void CallDeleteCommand(IList selectedItems, int startRow, int endRow)
		{
			var msg = startRow == endRow
				? string.Format(DialogStrings.SequenceDeleteSingleRowMessage, startRow + 1)
				: string.Format(DialogStrings.SequenceDeleteRowMessage, startRow + 1, endRow + 1);
			// Nothing is deleted or audited unless the user answers Yes.
			if ( _messageBoxService.Show(msg, DialogStrings.GeneralMessageBoxTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes )
			{
				// The editor's delete command receives the range and the selected items packed in
				// one tuple.
				SequenceEditor.DeleteCommand.Execute(new Tuple<int, int, IList>(startRow, endRow, selectedItems));
				if ( startRow == endRow )
				{
					var auditEventName = string.Format(AuditTrailStrings.DeleteRowEventName, startRow + 1);
					_auditTrailManager.LogEventRecord(auditEventName, "", "");
				}
				else
				{
					var auditEventName = string.Format(AuditTrailStrings.DeleteRowsEventName, startRow + 1, endRow + 1);
					_auditTrailManager.LogEventRecord(auditEventName, "", "");
				}
			}
		}

		/// <summary>
		/// MenuOwner is copied from the group. inputGestureText is applied only when a keyBinding
		/// is supplied, so gesture text passed without a binding is dropped.
		/// </summary>
		private void CreateMenuCommandItem(MenuGroupItem menuGroupItem, string displayName, ICommand command, int order = 0, KeyBinding keyBinding = null, string inputGestureText = null, string tag = null,
				bool enable = true, bool visible = true)
		{
			MenuCommandItem menuItem = MenuService.CreateMenuCommandItem();
			menuItem.DisplayName = displayName;
			menuItem.Command = command;
			menuItem.Order = order;
			menuItem.MenuOwner = menuGroupItem.MenuOwner;
			if ( keyBinding != null )
			{
				menuItem.KeyBinding = keyBinding;
				if ( inputGestureText != null )
					menuItem.InputGestureText = inputGestureText;
			}
			menuItem.Tag = tag;
			menuItem.IsEnabled = enable;
			menuItem.IsVisible = visible;
			menuGroupItem.Items.Add(menuItem);
		}

		// IMPORTANT NOTE!
		// The CommandParameter to the command is the same instance as the menu item itself!
		// This assumes the command itself knows how to extract parameter information from the menu item instance.
		private void CreateMruMenuCommandItem(MenuGroupItem menuGroupItem, string displayName, ICommand command, int order = 0, string tag = null)
		{
			// A null group makes this a silent no-op.
			if ( menuGroupItem == null )
				return;

			MenuCommandItem menuItem = MenuService.CreateMenuCommandItem();
			menuItem.DisplayName = displayName;
			menuItem.Command = command;
			menuItem.Order = order;
			menuItem.MenuOwner = menuGroupItem.MenuOwner;
			menuItem.Tag = tag;
			menuItem.CommandParameter = menuItem;
			menuGroupItem.Items.Add(menuItem);
		}

		/// <summary>
		/// Places a separator at startOrder, the recent-file items from startOrder + 1 onward, and
		/// a closing separator at endOrder. With the defaults, that gives a separator at 0, items
		/// from 1, and a separator at 100.
		/// </summary>
		private void CreateMruMenus(MenuGroupItem fileMenu, int startOrder = 0, int endOrder = 100)
		{
			// Define the start of the MRU menus array.
			int order = startOrder;
			MenuSeparatorItem separator = MenuService.CreateMenuSeparatorItem();
			separator.Order = order;
			fileMenu.Items.Add(separator);
			++order;

			// InsertMruMenus receives the first free order after the opening separator.
			InsertMruMenus(fileMenu, order);

			// Define the end of the MRU menus array.
			separator = MenuService.CreateMenuSeparatorItem();
			separator.Order = endOrder;
			fileMenu.Items.Add(separator);
		}

		/// <summary>
		/// Separators created without an order get 0.
		/// </summary>
		private void CreateSeparator(MenuGroupItem menuGroupItem, int order = 0)
		{
			MenuSeparatorItem separator = MenuService.CreateMenuSeparatorItem();
			separator.Order = order;
			menuGroupItem.Items.Add(separator);
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||. The command can run when the first selected item is
		/// non-null, or when a single Selected item exists. A null SelectedItems makes the
		/// comparison false rather than throwing.
		/// </summary>
		private bool DeleteCommandCanExecute()
		{
			return SequenceEditor.SelectedItems?.Count > 0 && SequenceEditor.SelectedItems[0] != null ||
					SequenceEditor.Selected != null;
		}

		private void DeleteCommandExecute()
		{
			IList items;
			int index, lastIndex;

			// For a multi-row selection, the first and last entries of SelectedItems bound the
			// range. If either entry is not found in Items, the method returns before any prompt
			// appears.
			if ( SequenceEditor.SelectedItems?.Count > 0 )
			{
				items = SequenceEditor.SelectedItems;
				index = SequenceEditor.Items.IndexOf((SequenceItemViewModel)SequenceEditor.SelectedItems[0]);
				lastIndex = SequenceEditor.Items.IndexOf((SequenceItemViewModel)SequenceEditor.SelectedItems[SequenceEditor.SelectedItems.Count - 1]);

				if ( lastIndex == -1 || index == -1 )
					return;
			}
			else
			{
				// Otherwise the single selected row is both the start and the end of the range.
				index = SequenceEditor.SelectedIndex;
				lastIndex = index;

				items = new[] { SequenceEditor.Selected };
			}

			CallDeleteCommand(items, index, lastIndex);

			// This step and the pattern update below run after CallDeleteCommand returns, whether
			// or not the user confirmed. For the tandem autosampler, vials are revalidated on a
			// background task.
			if ( _autosamplerProvider.VirtualType == Service.Contract.Constants.VirtualAutosamplerType.TandemAuto )
			{
				Task.Run(() => RevalidateVials());
			}

			_gatesHeadViewController?.SetLrLrPatternForTandem(SequenceEditor.Items);
		}

		private bool FillDownCommandCanExecute()
		{
			return SequenceEditor.FillDownCanExecute();
		}

		/// <summary>
		/// Reads the first and last selected entries as the fill range. The method relies on
		/// SelectedItems being non-empty.
		/// </summary>
		private void FillDownCommandExecute()
		{
			var options = new WindowOptions
			{
				IsUserSizable = false,
				IsUserClosable = true,
				IsConstrainedToContentMinMax = true
			};

			var fillDownDialog = _viewModelFactory.GetOrCreateViewModel<FillDownDialogViewModel>();
			fillDownDialog.SetSettingUserLabels(_applicationController.UserSettings.UserLabels);
			var startIndex = SequenceEditor.Items.IndexOf((SequenceItemViewModel)SequenceEditor.SelectedItems[0]);  //This is the top row.
			var endIndex = SequenceEditor.Items.IndexOf((SequenceItemViewModel)SequenceEditor.SelectedItems[SequenceEditor.SelectedItems.Count - 1]); //This is the very last row
			// The two indexes are swapped if needed so that startIndex is never greater than
			// endIndex.
			if ( endIndex < startIndex )
			{
				var swap = endIndex;
				endIndex = startIndex;
				startIndex = swap;
			}

			// The dialog works in one-based rows. For example, startIndex 3 and endIndex 7 give
			// SourceRow 4, StartRow 5 and EndRow 8.
			var sourceRow = startIndex;
			fillDownDialog.SourceRow = sourceRow + 1;
			fillDownDialog.StartRow = sourceRow + 2;  //This is actually the row I want to go to -1
			fillDownDialog.EndRow = endIndex + 1;   //This is actually the last row -1

			fillDownDialog.IsGatesHeadConfig = IsGatesHeadAndBasicMode();
			fillDownDialog.SetSelectedFillDownFields(SequenceEditor.SelectedFieldNames);

			fillDownDialog.IsGatesHeadConfig = IsGatesHeadAndBasicMode();
			// Level is disabled when the target rows mix with the source's type. From an Unknown
			// row, any non-Unknown target disables it; from any other type, any Unknown target
			// does. The loop covers startIndex + 1 through endIndex, because StartRow - 1 equals
			// startIndex + 1.
			if ( SequenceEditor.Items[startIndex].SampleType == SampleTypes.Unknown )
			{
				//When fill down from unknown row, we need to check if lower rows are all unknown or not
				for ( var i = fillDownDialog.StartRow - 1; i <= endIndex; i++ )
				{
					if ( SequenceEditor.Items[i].SampleType != SampleTypes.Unknown )
					{
						fillDownDialog.IsLevelEnabled = false;
						break;
					}
				}
			}
			else
			{
				//When fill down from non unknown row, we need to check if lower rows contain unknown or not
				for ( var i = fillDownDialog.StartRow - 1; i <= endIndex; i++ )
				{
					if ( SequenceEditor.Items[i].SampleType == SampleTypes.Unknown )
					{
						fillDownDialog.IsLevelEnabled = false;
						break;
					}
				}
			}

			// The dialog result is a nullable bool, so a cancelled or closed dialog (false or
			// null) skips the fill entirely.
			var result = _dialogService.ShowModalDialog(fillDownDialog, options);

			if ( result == true )
			{
				var fields = fillDownDialog.GetFillDownList().ToList();
				// Whether Position is among the chosen fields decides how vials are released from
				// the used set before the fill.
				var positionFieldSelected = fields.Contains(SampleColumns.Position);
				var endRow = fillDownDialog.EndRow;

				// The FillDown command logs the entire set of changes made as one change. Therefore, we don't
				// need the audit trail code to log them. Or, rather it would be logging the change incorrectly.
				// So, we will tell the SaveEditableProperty we want to skip the Audit Trail.
				// And after the fillDown has been executed, then we will Log the Audit Trail
				_skipAuditing = true;

				// but before we do the Fill Down, remove the vial if specified by the selected row from _usedValidVials collection.
				FillDownRemoveSelectedVialFromUsedValidVials(positionFieldSelected, startIndex, endRow);

				// EndRow is one-based, so EndRow - 1 converts it back to the last zero-based
				// index. For example, EndRow 8 fills through index 7.
				SequenceEditor.FillDown(fields, startIndex, fillDownDialog.EndRow - 1);
				// Called before _skipAuditing is cleared, so the per-property edits FillDown makes
				// are not logged a second time. FillDownAudit itself writes one event plus one
				// history record per field.
				FillDownAudit(startIndex, fillDownDialog.EndRow, fields);
				// Vial positions are refreshed on a background task, and _skipAuditing is cleared
				// as soon as that task is queued.
				Task.Run(() => RefreshAllVialPosition());
				_skipAuditing = false;
			}
		}

		/// <summary>
		/// True only when the sequence capabilities include GatesHeadConfig, a GatesHead controller
		/// exists, and it is not in tandem LC mode.
		/// </summary>
		private bool IsGatesHeadAndBasicMode()
		{
			return SequenceEditor.SequenceCapabilities != null && SequenceEditor.SequenceCapabilities.ContainsKey(CapabilityTypes.GatesHeadConfig) && //
					_gatesHeadViewController != null && !_gatesHeadViewController.IsLcModeTandem;
		}

		/// <summary>
		/// sourceRow is zero-based and endRow is one-based. For example, sourceRow 3 and endRow 8
		/// give source row 4 and target rows 5 to 8 in the text.
		/// </summary>
		private void FillDownAudit(int sourceRow, int endRow, IList<string> fields)
		{
			// These fields get the "auto" item text, which leaves out the target row range.
			string[] autoChangedFields = { "SampleId", "FileName", "Position" };

			var paramSourceRow = sourceRow + 1;
			var sourceItem = SequenceEditor.Items[sourceRow];

			var targetRowsText = string.Format(SequenceEditorStrings.FileDownRowsString, paramSourceRow + 1, endRow);
			var eventName = string.Format(SequenceEditorStrings.FillDownEventName, paramSourceRow, paramSourceRow + 1, endRow);
			var propertyNames = string.Join(",", fields);
			var comment = string.Format(SequenceEditorStrings.FillDownEventComment, propertyNames);

			_auditTrailManager.LogEventRecord(eventName, null, comment);

			var records = new List<HistoryRecord>();

			// Extra columns known to the GatesHead controller take their values from the row's
			// ExtraColumnData. Every other field is read as a property of the source item.
			var availableExtraColumnNames = _gatesHeadViewController?.GetExtraColumns(SequenceEditor?.ExtraColumnDefinitions?.Values.ToArray());

			foreach ( var field in fields )
			{
				// If no controller exists, the list is null and all fields fall through to the
				// property lookup.
				var propertyValue = availableExtraColumnNames != null && availableExtraColumnNames.Contains(field)
						? SequenceEditor.Items[sourceRow].ExtraColumnData?[field]
						: ObjectUtility.GetPropertyValue(sourceItem, field);

				var isAutoChangedField = autoChangedFields.Contains(field);

				var record = new HistoryRecord { ChangeType = SequenceEditorStrings.AutoEditHistoryChangeType, //
						ItemChanged = isAutoChangedField //
								? string.Format(SequenceEditorStrings.FillDownHistoryItemChangedAuto, SampleFieldNameToDisplayName(field))
								: string.Format(SequenceEditorStrings.FillDownHistoryItemChanged, SampleFieldNameToDisplayName(field), targetRowsText),
						OldValue = SequenceEditorStrings.FillDownHistoryOldValue, //
						NewValue = string.Format(SequenceEditorStrings.FillDownHistoryNewValue, paramSourceRow, propertyValue), //
						OldRow = targetRowsText, //
						NewRow = targetRowsText
				};

				records.Add(record);
			}

			// All history records for the fill are written in one call, after the single event
			// record.
			_auditTrailManager.LogHistoryRecords(records.ToArray());
		}

		/// <summary>
		/// Maps sample property names to their SampleColumns display text. An unmapped name, such
		/// as an extra column, returns null, which string.Format renders as empty text in the
		/// history record.
		/// </summary>
		private string SampleFieldNameToDisplayName(string fieldName)
		{
			switch ( fieldName )
			{
				case "SampleType":
					return SampleColumns.SampleType;
				case "FileName":
					return SampleColumns.FileName;
				case "SampleId":
					return SampleColumns.SampleId;
				case "Path":
					return SampleColumns.Path;
				// Instrument methods and user labels are matched through named constants rather
				// than literals.
				case InstrumentMethodColumnName:
					return SampleColumns.InstMeth;
				case "ProcMeth":
					return SampleColumns.ProcMeth;
				case "CalibrationFile":
					return SampleColumns.CalibrationFile;
				case "Position":
					return SampleColumns.Position;
				case "InjVol":
					return SampleColumns.InjVol;
				case "Level":
					return SampleColumns.Level;
				case "SampleWeight":
					return SampleColumns.SampleWeight;
				// SampleVolume maps to SampleColumns.SampleVolumn.
				case "SampleVolume":
					return SampleColumns.SampleVolumn;
				case "IstdAmount":
					return SampleColumns.IstdAmount;
				case "DilutionFactor":
					return SampleColumns.DilutionFactor;
				case UserLabel1:
					return SampleColumns.UserLabel1;
				case UserLabel2:
					return SampleColumns.UserLabel2;
				case UserLabel3:
					return SampleColumns.UserLabel3;
				case UserLabel4:
					return SampleColumns.UserLabel4;
				case UserLabel5:
					return SampleColumns.UserLabel5;
				case "Comment":
					return SampleColumns.Comment;
				case "SampleName":
					return SampleColumns.SampleName;
				default:
					return null;
			}
		}
		#endregion
	}

	#endregion
}
