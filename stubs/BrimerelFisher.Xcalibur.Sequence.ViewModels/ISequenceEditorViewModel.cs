// Stand-in for the contract of the sequence grid editor (not available here); see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Sequence.Data;

namespace BrimerelFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>
    /// The sequence grid editor: the rows of a sequence, the selection, the row and cell commands,
    /// the undo history, the column layout and the dirty state.
    /// </summary>
    public interface ISequenceEditorViewModel
    {
        /// <summary>
        /// The editor asks the user to choose a file (browsing for a method or calibration file).
        /// </summary>
        event EventHandler<RequestUserProvidesFileArgs> RequestUserProvidesFile;

        /// <summary>
        /// The editor asks the user to choose a folder (browsing for a data path).
        /// </summary>
        event EventHandler<RequestUserProvidesFolderArgs> RequestUserProvidesFolder;

        /// <summary>
        /// The editor asks to show a warning with an OK button.
        /// </summary>
        event EventHandler<string> RequestShowOkayMessageBox;

        /// <summary>
        /// An edit was undone.
        /// </summary>
        event EventHandler<UndoMessage> RowUndone;

        /// <summary>
        /// The rows, in run order; row i shows sample i of the sequence.
        /// </summary>
        ObservableBindingList<SequenceItemViewModel> Items { get; }

        /// <summary>
        /// The selected rows, in the order they were selected.
        /// </summary>
        IList SelectedItems { get; }

        /// <summary>
        /// The current row; null when none.
        /// </summary>
        SequenceItemViewModel Selected { get; set; }

        /// <summary>
        /// The index of the current row; -1 when none.
        /// </summary>
        int SelectedIndex { get; set; }

        /// <summary>
        /// The column of the current cell.
        /// </summary>
        string SelectedFieldName { get; set; }

        /// <summary>
        /// The columns of the selected cells.
        /// </summary>
        IList<string> SelectedFieldNames { get; }

        /// <summary>
        /// True while the selection moves by keyboard navigation rather than by the user's choice.
        /// </summary>
        bool IsNavigating { get; set; }

        string SelectedTrayName { get; set; }

        /// <summary>
        /// The names of the displayed columns, in display order.
        /// </summary>
        string[] Columns { get; set; }

        /// <summary>
        /// The widths of the displayed columns, in the order of <see cref="Columns"/>.
        /// </summary>
        int[] ColumnWidths { get; set; }

        /// <summary>
        /// The entries of the grid's context menu.
        /// </summary>
        ObservableCollection<MenuItemBase> ContextMenus { get; }

        /// <summary>
        /// The capabilities of the sequence; kept until <see cref="Clear"/>.
        /// </summary>
        Dictionary<CapabilityTypes, BaseCapability> SequenceCapabilities { get; }

        /// <summary>
        /// The extra columns the capabilities add, by column name; kept until <see cref="Clear"/>.
        /// </summary>
        Dictionary<string, ExtraColumnInfo> ExtraColumnDefinitions { get; }

        /// <summary>
        /// True when the sequence carries a Gateshead capability.
        /// </summary>
        bool IsGatesHeadSequence { get; }

        bool IsDualPump { get; set; }

        bool IsGhMsOnly { get; set; }

        /// <summary>
        /// The header of the first user label column.
        /// </summary>
        string UserLabel1 { get; set; }

        string UserLabel2 { get; set; }

        string UserLabel3 { get; set; }

        string UserLabel4 { get; set; }

        string UserLabel5 { get; set; }

        /// <summary>
        /// The index of the first copied row; -1 when nothing is copied.
        /// </summary>
        int CopiedItemsStartIndex { get; }

        /// <summary>
        /// The index of the last copied row; -1 when nothing is copied.
        /// </summary>
        int CopiedItemsEndIndex { get; }

        /// <summary>
        /// Inserts a blank row; the parameter is the index to insert at, -1 appends.
        /// </summary>
        ICommand InsertCommand { get; }

        /// <summary>
        /// Deletes rows; the parameter is a Tuple&lt;int, int, IList&gt; of the first and last index and the rows.
        /// </summary>
        ICommand DeleteCommand { get; }

        /// <summary>
        /// Copies the selected rows.
        /// </summary>
        ICommand CopyCommand { get; }

        /// <summary>
        /// Inserts the copied rows before the current row, or at the end when there is none.
        /// </summary>
        ICommand PasteCommand { get; }

        /// <summary>
        /// Empties the selected cells.
        /// </summary>
        ICommand ClearCommand { get; }

        /// <summary>
        /// Undoes the last edit made through the editor.
        /// </summary>
        ICommand UndoCommand { get; }

        /// <summary>
        /// Lets the user choose a file or folder for the current cell; the parameter is a
        /// Tuple&lt;IValueProxy, bool&gt; of the cell editor and whether it belongs to the new row.
        /// </summary>
        ICommand BrowseFileCommand { get; }

        /// <summary>
        /// Opens the method file named in the current cell; the parameter is the cell's <see cref="IValueProxy"/>.
        /// </summary>
        ICommand OpenMethodFileCommand { get; }

        /// <summary>
        /// Shows the samples of the given sequence; the rows start clean and the undo history is
        /// cleared. With <paramref name="isInitializing"/> the rows are loaded with a single
        /// collection reset, otherwise each row is also reported as added.
        /// </summary>
        void SetSequence(ISequenceData sequence, bool isInitializing = false);

        /// <summary>
        /// Removes the sequence and its rows, capabilities, extra columns, copied rows and undo history.
        /// </summary>
        void Clear();

        /// <summary>
        /// True when rows were edited, added or removed since the sequence was set or saved.
        /// </summary>
        bool CheckIfDirty();

        void ResetDirty();

        void MarkAllItemsDirty();

        bool FillDownCanExecute();

        /// <summary>
        /// Copies the given columns of row <paramref name="sourceIndex"/> to the rows below it up to
        /// <paramref name="lastIndex"/> (inclusive); file name, sample id and position are counted up.
        /// </summary>
        void FillDown(IEnumerable<string> fields, int sourceIndex, int lastIndex);

        /// <summary>
        /// The name of the edit the next undo reverts; empty when there is none.
        /// </summary>
        string PeekUndoActionName();

        void EndEditMode();

        bool GetIsInEditMode();

        /// <summary>
        /// The cell editor being edited in the view; null when none.
        /// </summary>
        object GetActiveValueEditor();

        void ScrollToRow(int index);

        /// <summary>
        /// Makes the row with the given 1-based number current, on its first column with an error.
        /// </summary>
        void SetFirstErrorItemFocus(int rowNumber);

        /// <summary>
        /// Checks the vial position column of every row; returns the errors found, one row per line.
        /// </summary>
        string ValidateVialPositionsOnGrid(string columnName);

        /// <summary>
        /// Checks the column of every row again and refreshes it; returns the errors found, one row per line.
        /// </summary>
        string RefreshColumnOnGrid(string columnName);

        /// <summary>
        /// Makes the given columns editable (<paramref name="isEditable"/> true) or read-only.
        /// </summary>
        void UpdateGridReadonly(bool isEditable, IEnumerable<string> columnNames);

        /// <summary>
        /// Sets the values an extra column offers.
        /// </summary>
        void SetExtraColumnAvailableOptions(string columnName, string[] options);

        /// <summary>
        /// Writes the values of the row with the given index to its sample.
        /// </summary>
        void SetCapabilitiesValues(int index);
    }
}
