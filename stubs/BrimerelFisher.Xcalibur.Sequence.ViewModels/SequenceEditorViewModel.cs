// Stand-in for the sequence grid editor (not available here); see README.md. It keeps the rows of
// the sequence it is given, carries out the row and cell commands, undoes its own edits and
// raises its events when rows are edited through it. Bootstrapper names this type to add the
// assembly's parts to its catalog.
using Brimerel.Xcalibur.Service.Contracts.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Sequence.Data;

namespace BrimerelFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>
    /// The sequence grid editor. Row i shows sample i of the sequence; inserting, deleting and
    /// pasting rows changes the sequence's samples too. Edits made through the editor (cell edits,
    /// row commands, fill down) can be undone one by one.
    /// </summary>
    [Export(typeof(ISequenceEditorViewModel))]
    public class SequenceEditorViewModel : ViewModelBase, ISequenceEditorViewModel, IItemPropertyValueChanged
    {
        /// <summary>
        /// The columns whose number is counted up by fill down.
        /// </summary>
        private static readonly HashSet<string> FillDownCountedColumns = new HashSet<string>
        {
            nameof(SequenceItemViewModel.FileName), nameof(SequenceItemViewModel.SampleId), nameof(SequenceItemViewModel.Position)
        };

        private readonly Stack<UndoAction> _undoActions = new Stack<UndoAction>();
        private readonly HashSet<SequenceItemViewModel> _attachedRows = new HashSet<SequenceItemViewModel>();
        private readonly HashSet<string> _readOnlyColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string[]> _extraColumnOptions = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private readonly ObservableCollection<SequenceItemViewModel> _selectedItems = new ObservableCollection<SequenceItemViewModel>();
        private readonly List<EditorCommand> _commands = new List<EditorCommand>();
        private readonly IAutosamplerProvider _autosamplerProvider;
        private List<Dictionary<string, object>> _copiedRows = new List<Dictionary<string, object>>();
        private List<CellChange> _batch;
        private ISequenceData _sequence;
        private SequenceItemViewModel _selected;
        private int _selectedIndex = -1;
        private string _selectedFieldName;
        private string _selectedTrayName;
        private string[] _columns = new string[0];
        private int[] _columnWidths = new int[0];
        private object _activeValueEditor;
        private int _scrollRowIndex = -1;
        private bool _relayCollectionChanges = true;
        private bool _isUndoing;
        private bool _rowsAddedOrRemoved;
        private bool _isDualPump;
        private bool _isGhMsOnly;
        private string _userLabel1;
        private string _userLabel2;
        private string _userLabel3;
        private string _userLabel4;
        private string _userLabel5;

        /// <summary>
        /// Creates an empty editor whose rows are checked against the autosampler.
        /// </summary>
        [ImportingConstructor]
        public SequenceEditorViewModel(IAutosamplerProvider autosamplerProvider)
        {
            _autosamplerProvider = autosamplerProvider;
            Items.CollectionChanged += OnItemsCollectionChanged;
            _selectedItems.CollectionChanged += (s, e) => RaiseCommandsChanged();
            InsertCommand = CreateCommand(p => InsertRow(p is int index ? index : -1), p => true);
            DeleteCommand = CreateCommand(DeleteRows, p => GetSelectedRows().Any());
            CopyCommand = CreateCommand(p => CopyRows(), p => GetSelectedRows().Any());
            PasteCommand = CreateCommand(p => PasteRows(), p => _copiedRows.Count > 0);
            ClearCommand = CreateCommand(p => ClearCells(), p => GetSelectedRows().Any() && GetSelectedColumns().Any());
            UndoCommand = CreateCommand(p => Undo(), p => _undoActions.Count > 0);
            BrowseFileCommand = CreateCommand(BrowseFile, p => IsBrowsableColumn(SelectedFieldName));
            OpenMethodFileCommand = CreateCommand(OpenMethodFile, p => IsMethodColumn(SelectedFieldName) && !string.IsNullOrWhiteSpace(Selected?.GetValue(SelectedFieldName) as string));
        }

        /// <inheritdoc />
        public event EventHandler<RequestUserProvidesFileArgs> RequestUserProvidesFile;

        /// <inheritdoc />
        public event EventHandler<RequestUserProvidesFolderArgs> RequestUserProvidesFolder;

        /// <inheritdoc />
        public event EventHandler<string> RequestShowOkayMessageBox;

        /// <inheritdoc />
        public event EventHandler<UndoMessage> RowUndone;

        /// <summary>
        /// A cell of a row changed its value; the arguments carry the row, its index, the column and
        /// the old and new value.
        /// </summary>
        public event EventHandler<ItemPropertyValueChangedArgs> ItemPropertyValueChanged;

        /// <summary>
        /// Rows were added, removed or replaced.
        /// </summary>
        public event NotifyCollectionChangedEventHandler SequenceItemsCollectionChanged;

        /// <inheritdoc />
        public ObservableBindingList<SequenceItemViewModel> Items { get; } = new ObservableBindingList<SequenceItemViewModel>();

        /// <inheritdoc />
        public IList SelectedItems => _selectedItems;

        /// <inheritdoc />
        public SequenceItemViewModel Selected
        {
            get => _selected;
            set
            {
                _selected = value != null && Items.Contains(value) ? value : null;
                _selectedIndex = _selected == null ? -1 : Items.IndexOf(_selected);
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedIndex));
                RaiseCommandsChanged();
            }
        }

        /// <inheritdoc />
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => Selected = value >= 0 && value < Items.Count ? Items[value] : null;
        }

        /// <inheritdoc />
        public string SelectedFieldName
        {
            get => _selectedFieldName;
            set
            {
                SetProperty(ref _selectedFieldName, value);
                RaiseCommandsChanged();
            }
        }

        /// <inheritdoc />
        public IList<string> SelectedFieldNames { get; } = new ObservableCollection<string>();

        /// <inheritdoc />
        public bool IsNavigating { get; set; }

        /// <inheritdoc />
        /// <remarks>The rows' vial positions are checked again in the new tray.</remarks>
        public string SelectedTrayName
        {
            get => _selectedTrayName;
            set
            {
                SetProperty(ref _selectedTrayName, value);
                RefreshColumnOnGrid(nameof(SequenceItemViewModel.Position));
            }
        }

        /// <inheritdoc />
        public string[] Columns
        {
            get => _columns;
            set => SetProperty(ref _columns, value ?? new string[0]);
        }

        /// <inheritdoc />
        public int[] ColumnWidths
        {
            get => _columnWidths;
            set => SetProperty(ref _columnWidths, value ?? new int[0]);
        }

        /// <inheritdoc />
        public ObservableCollection<MenuItemBase> ContextMenus { get; } = new ObservableCollection<MenuItemBase>();

        /// <inheritdoc />
        public Dictionary<CapabilityTypes, BaseCapability> SequenceCapabilities { get; } = new Dictionary<CapabilityTypes, BaseCapability>();

        /// <inheritdoc />
        public Dictionary<string, ExtraColumnInfo> ExtraColumnDefinitions { get; } = new Dictionary<string, ExtraColumnInfo>();

        /// <inheritdoc />
        public bool IsGatesHeadSequence =>
            SequenceCapabilities.ContainsKey(CapabilityTypes.GhInfoCapability) || SequenceCapabilities.ContainsKey(CapabilityTypes.GatesHeadConfig);

        /// <inheritdoc />
        public bool IsDualPump
        {
            get => _isDualPump;
            set => SetProperty(ref _isDualPump, value);
        }

        /// <inheritdoc />
        public bool IsGhMsOnly
        {
            get => _isGhMsOnly;
            set => SetProperty(ref _isGhMsOnly, value);
        }

        /// <inheritdoc />
        public string UserLabel1
        {
            get => _userLabel1;
            set => SetProperty(ref _userLabel1, value);
        }

        /// <inheritdoc />
        public string UserLabel2
        {
            get => _userLabel2;
            set => SetProperty(ref _userLabel2, value);
        }

        /// <inheritdoc />
        public string UserLabel3
        {
            get => _userLabel3;
            set => SetProperty(ref _userLabel3, value);
        }

        /// <inheritdoc />
        public string UserLabel4
        {
            get => _userLabel4;
            set => SetProperty(ref _userLabel4, value);
        }

        /// <inheritdoc />
        public string UserLabel5
        {
            get => _userLabel5;
            set => SetProperty(ref _userLabel5, value);
        }

        /// <inheritdoc />
        public int CopiedItemsStartIndex { get; private set; } = -1;

        /// <inheritdoc />
        public int CopiedItemsEndIndex { get; private set; } = -1;

        /// <summary>
        /// The row the view is asked to scroll to; -1 before any request.
        /// </summary>
        public int ScrollRowIndex
        {
            get => _scrollRowIndex;
            private set => SetProperty(ref _scrollRowIndex, value);
        }

        /// <inheritdoc />
        public ICommand InsertCommand { get; }

        /// <inheritdoc />
        public ICommand DeleteCommand { get; }

        /// <inheritdoc />
        public ICommand CopyCommand { get; }

        /// <inheritdoc />
        public ICommand PasteCommand { get; }

        /// <inheritdoc />
        public ICommand ClearCommand { get; }

        /// <inheritdoc />
        public ICommand UndoCommand { get; }

        /// <inheritdoc />
        public ICommand BrowseFileCommand { get; }

        /// <inheritdoc />
        public ICommand OpenMethodFileCommand { get; }

        /// <inheritdoc />
        public void SetSequence(ISequenceData sequence, bool isInitializing = false)
        {
            _sequence = sequence;
            ClearSelection();
            _relayCollectionChanges = !isInitializing;
            try
            {
                Items.Clear();
                foreach (var sample in sequence?.Samples ?? new List<SampleInformation>())
                {
                    Items.Add(CheckedRow(sample));
                }
            }
            finally
            {
                _relayCollectionChanges = true;
            }

            if (isInitializing)
            {
                SequenceItemsCollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            _undoActions.Clear();
            ResetDirty();
            RaiseCommandsChanged();
        }

        /// <inheritdoc />
        public void Clear()
        {
            _sequence = null;
            ClearSelection();
            Items.Clear();
            SequenceCapabilities.Clear();
            ExtraColumnDefinitions.Clear();
            _extraColumnOptions.Clear();
            _copiedRows = new List<Dictionary<string, object>>();
            CopiedItemsStartIndex = -1;
            CopiedItemsEndIndex = -1;
            _undoActions.Clear();
            _activeValueEditor = null;
            ResetDirty();
            RaiseCommandsChanged();
        }

        /// <inheritdoc />
        public bool CheckIfDirty() => _rowsAddedOrRemoved || Items.Any(item => item.IsDirty);

        /// <inheritdoc />
        public void ResetDirty()
        {
            _rowsAddedOrRemoved = false;
            foreach (var item in Items)
            {
                item.ResetDirty();
            }
        }

        /// <inheritdoc />
        public void MarkAllItemsDirty()
        {
            foreach (var item in Items)
            {
                item.MarkDirty();
            }
        }

        /// <inheritdoc />
        public bool FillDownCanExecute()
        {
            var rows = GetSelectedRows().ToList();
            return rows.Count > 0 && Items.IndexOf(rows[0]) < Items.Count - 1;
        }

        /// <inheritdoc />
        public void FillDown(IEnumerable<string> fields, int sourceIndex, int lastIndex)
        {
            if (sourceIndex < 0 || sourceIndex >= Items.Count)
            {
                return;
            }

            var source = Items[sourceIndex];
            var columns = fields.Where(field => !_readOnlyColumns.Contains(field)).ToList();
            var last = Math.Min(lastIndex, Items.Count - 1);
            RunBatch($"Fill down row {sourceIndex + 1} to rows {sourceIndex + 2}-{last + 1}", string.Join(",", columns), () =>
            {
                for (var index = sourceIndex + 1; index <= last; index++)
                {
                    foreach (var column in columns)
                    {
                        var value = source.GetValue(column);
                        if (FillDownCountedColumns.Contains(SequenceItemViewModel.ToColumnName(column) ?? string.Empty))
                        {
                            value = CountUp(value as string, index - sourceIndex);
                        }

                        Items[index].SetValue(column, value);
                    }
                }
            });
        }

        /// <inheritdoc />
        public string PeekUndoActionName() => _undoActions.Count > 0 ? "Undo " + _undoActions.Peek().Name : string.Empty;

        /// <summary>
        /// The view tells which cell editor is being edited; null ends the edit.
        /// </summary>
        public void SetActiveValueEditor(object valueEditor) => _activeValueEditor = valueEditor;

        /// <inheritdoc />
        public void EndEditMode() => _activeValueEditor = null;

        /// <inheritdoc />
        public bool GetIsInEditMode() => _activeValueEditor != null;

        /// <inheritdoc />
        public object GetActiveValueEditor() => _activeValueEditor;

        /// <inheritdoc />
        public void ScrollToRow(int index) => ScrollRowIndex = index;

        /// <inheritdoc />
        public void SetFirstErrorItemFocus(int rowNumber)
        {
            if (rowNumber < 1 || rowNumber > Items.Count)
            {
                return;
            }

            var item = Items[rowNumber - 1];
            Selected = item;
            SelectedFieldName = SequenceItemViewModel.ColumnNames.FirstOrDefault(column => item.HasError(column, out _)) ?? SelectedFieldName;
            ScrollToRow(rowNumber - 1);
        }

        /// <inheritdoc />
        public string ValidateVialPositionsOnGrid(string columnName) => RefreshColumnOnGrid(columnName);

        /// <inheritdoc />
        public string RefreshColumnOnGrid(string columnName)
        {
            var message = new StringBuilder();
            for (var index = 0; index < Items.Count; index++)
            {
                Items[index].RefreshProperty(columnName, null, true);
                if (Items[index].HasError(columnName, out var error))
                {
                    message.AppendLine($"Row {index + 1}: {error}");
                }
            }

            return message.ToString();
        }

        /// <inheritdoc />
        public void UpdateGridReadonly(bool isEditable, IEnumerable<string> columnNames)
        {
            foreach (var column in columnNames)
            {
                if (isEditable)
                {
                    _readOnlyColumns.Remove(column);
                }
                else
                {
                    _readOnlyColumns.Add(column);
                }
            }
        }

        /// <summary>
        /// Tells whether the named column is read-only.
        /// </summary>
        public bool IsColumnReadOnly(string columnName) => _readOnlyColumns.Contains(columnName);

        /// <inheritdoc />
        public void SetExtraColumnAvailableOptions(string columnName, string[] options) => _extraColumnOptions[columnName] = options;

        /// <summary>
        /// The values an extra column offers; empty when none were set.
        /// </summary>
        public string[] GetExtraColumnAvailableOptions(string columnName) =>
            _extraColumnOptions.TryGetValue(columnName, out var options) ? options ?? new string[0] : new string[0];

        /// <inheritdoc />
        /// <remarks>The values of extra columns stay in the row's ExtraColumnData: the sample has no member for them.</remarks>
        public void SetCapabilitiesValues(int index)
        {
            if (index >= 0 && index < Items.Count)
            {
                Items[index].WriteToSample();
            }
        }

        private EditorCommand CreateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            var command = new EditorCommand(execute, canExecute);
            _commands.Add(command);
            return command;
        }

        private void RaiseCommandsChanged()
        {
            foreach (var command in _commands)
            {
                command.RaiseCanExecuteChanged();
            }
        }

        private void ClearSelection()
        {
            _selectedItems.Clear();
            SelectedFieldNames.Clear();
            Selected = null;
        }

        /// <summary>
        /// The selected rows in grid order; the current row when no rows are selected.
        /// </summary>
        private IEnumerable<SequenceItemViewModel> GetSelectedRows()
        {
            var rows = _selectedItems.Where(Items.Contains).ToList();
            if (rows.Count == 0 && Selected != null)
            {
                rows.Add(Selected);
            }

            return rows.OrderBy(Items.IndexOf);
        }

        /// <summary>
        /// The columns of the selected cells; the current cell's column when none are selected.
        /// </summary>
        private IEnumerable<string> GetSelectedColumns()
        {
            var columns = SelectedFieldNames.Where(name => !string.IsNullOrEmpty(name)).ToList();
            if (columns.Count == 0 && !string.IsNullOrEmpty(SelectedFieldName))
            {
                columns.Add(SelectedFieldName);
            }

            return columns.Where(column => !_readOnlyColumns.Contains(column));
        }

        private void InsertRow(int index)
        {
            var row = CheckedRow(new SampleInformation());
            index = AddRow(index, row);
            PushUndo($"Insert row {index + 1}", string.Empty, () => RemoveRow(row));
        }

        private void DeleteRows(object parameter)
        {
            var rows = new List<SequenceItemViewModel>();
            if (parameter is Tuple<int, int, IList> range)
            {
                rows.AddRange(range.Item3?.OfType<SequenceItemViewModel>().Where(Items.Contains) ?? Enumerable.Empty<SequenceItemViewModel>());
                if (rows.Count == 0)
                {
                    for (var index = Math.Max(0, range.Item1); index <= range.Item2 && index < Items.Count; index++)
                    {
                        rows.Add(Items[index]);
                    }
                }
            }
            else
            {
                rows.AddRange(GetSelectedRows());
            }

            var removed = rows.Distinct().Select(row => new KeyValuePair<int, SequenceItemViewModel>(Items.IndexOf(row), row)).OrderBy(pair => pair.Key).ToList();
            if (removed.Count == 0)
            {
                return;
            }

            foreach (var pair in Enumerable.Reverse(removed))
            {
                RemoveRow(pair.Value);
            }

            PushUndo(removed.Count == 1 ? $"Delete row {removed[0].Key + 1}" : $"Delete {removed.Count} rows from row {removed[0].Key + 1}", string.Empty, () =>
            {
                foreach (var pair in removed)
                {
                    AddRow(pair.Key, pair.Value);
                }
            });
        }

        private void CopyRows()
        {
            var rows = GetSelectedRows().ToList();
            if (rows.Count == 0)
            {
                return;
            }

            _copiedRows = rows.Select(TakeValues).ToList();
            CopiedItemsStartIndex = Items.IndexOf(rows[0]);
            CopiedItemsEndIndex = Items.IndexOf(rows[rows.Count - 1]);
            RaiseCommandsChanged();
        }

        private void PasteRows()
        {
            var target = SelectedIndex < 0 ? Items.Count : SelectedIndex;
            var pasted = new List<SequenceItemViewModel>();
            foreach (var values in _copiedRows)
            {
                var row = CheckedRow(new SampleInformation());
                foreach (var pair in values)
                {
                    row.SetValue(pair.Key, pair.Value);
                }

                AddRow(target + pasted.Count, row);
                pasted.Add(row);
            }

            PushUndo($"Paste {pasted.Count} row(s) at row {target + 1}", string.Empty, () =>
            {
                foreach (var row in pasted)
                {
                    RemoveRow(row);
                }
            });
        }

        private void ClearCells()
        {
            var rows = GetSelectedRows().ToList();
            var columns = GetSelectedColumns().ToList();
            RunBatch($"Clear {string.Join(",", columns)} in {rows.Count} row(s)", string.Empty, () =>
            {
                foreach (var row in rows)
                {
                    foreach (var column in columns)
                    {
                        var isSampleType = SequenceItemViewModel.ToColumnName(column) == nameof(SequenceItemViewModel.SampleType);
                        row.SetValue(column, isSampleType ? SampleType.Unknown.ToString() : null);
                    }
                }
            });
        }

        private void Undo()
        {
            if (_undoActions.Count == 0)
            {
                return;
            }

            var action = _undoActions.Pop();
            _isUndoing = true;
            try
            {
                action.Revert();
            }
            finally
            {
                _isUndoing = false;
            }

            RowUndone?.Invoke(this, new UndoMessage("Undo " + action.Name, action.Comment));
            RaiseCommandsChanged();
        }

        private void BrowseFile(object parameter)
        {
            var target = (parameter as Tuple<IValueProxy, bool>)?.Item1 ?? parameter as IValueProxy;
            var column = SequenceItemViewModel.ToColumnName(SelectedFieldName);
            if (target == null || column == null)
            {
                return;
            }

            if (column == nameof(SequenceItemViewModel.Path))
            {
                var folderArgs = new RequestUserProvidesFolderArgs(new SelectDirectoryDialogOptions { IsNewFolderButtonShown = true });
                RequestUserProvidesFolder?.Invoke(this, folderArgs);
                if (!string.IsNullOrWhiteSpace(folderArgs.FolderName))
                {
                    target.Value = folderArgs.FolderName;
                }

                return;
            }

            var fileArgs = new RequestUserProvidesFileArgs(new FileOpenDialogOptions
            {
                Title = "Select file",
                Filter = FileFilter(column),
                DefaultExtension = DefaultExtension(column),
                IsMultipleSelectionAllowed = false
            });
            RequestUserProvidesFile?.Invoke(this, fileArgs);
            if (string.IsNullOrWhiteSpace(fileArgs.FileName))
            {
                return;
            }

            // Methods are named without their extension in the grid.
            target.Value = IsMethodColumn(column)
                ? System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileArgs.FileName) ?? string.Empty, System.IO.Path.GetFileNameWithoutExtension(fileArgs.FileName))
                : fileArgs.FileName;
        }

        private void OpenMethodFile(object parameter)
        {
            var column = SequenceItemViewModel.ToColumnName(SelectedFieldName);
            var fileName = (parameter as IValueProxy)?.Value?.ToString() ?? Selected?.GetValue(SelectedFieldName) as string;
            if (column == null || string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            if (!System.IO.Path.HasExtension(fileName))
            {
                fileName += DefaultExtension(column);
            }

            if (!File.Exists(fileName))
            {
                RequestShowOkayMessageBox?.Invoke(this, $"The file {fileName} does not exist.");
                return;
            }

            Process.Start(fileName);
        }

        private static bool IsBrowsableColumn(string name)
        {
            var column = SequenceItemViewModel.ToColumnName(name);
            return column == nameof(SequenceItemViewModel.Path) || column == nameof(SequenceItemViewModel.CalibrationFile) || IsMethodColumn(column);
        }

        private static bool IsMethodColumn(string name)
        {
            var column = SequenceItemViewModel.ToColumnName(name);
            return column == nameof(SequenceItemViewModel.InstMeth) || column == nameof(SequenceItemViewModel.ProcMeth);
        }

        private static string DefaultExtension(string column)
        {
            switch (column)
            {
                case nameof(SequenceItemViewModel.InstMeth): return ".meth";
                case nameof(SequenceItemViewModel.ProcMeth): return ".pmd";
                default: return ".cal";
            }
        }

        private static string FileFilter(string column)
        {
            switch (column)
            {
                case nameof(SequenceItemViewModel.InstMeth): return "Instrument method (.meth)|*.meth";
                case nameof(SequenceItemViewModel.ProcMeth): return "Processing method (.pmd)|*.pmd";
                default: return "Calibration file (.cal)|*.cal";
            }
        }

        /// <summary>
        /// Counts the number at the end of the text up by <paramref name="step"/>, keeping its width:
        /// "data09" with step 2 gives "data11". Text without a number stays as it is.
        /// </summary>
        private static string CountUp(string text, int step)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var start = text.Length;
            while (start > 0 && char.IsDigit(text[start - 1]))
            {
                start--;
            }

            if (start == text.Length || !long.TryParse(text.Substring(start), NumberStyles.None, CultureInfo.InvariantCulture, out var number))
            {
                return text;
            }

            var digits = text.Length - start;
            return text.Substring(0, start) + (number + step).ToString(CultureInfo.InvariantCulture).PadLeft(digits, '0');
        }

        /// <summary>
        /// The row of a sample, with the autosampler's injection volume limits and its check of the
        /// vial position in the selected tray (an empty position passes).
        /// </summary>
        private SequenceItemViewModel CheckedRow(SampleInformation sample)
        {
            return new SequenceItemViewModel(sample)
            {
                InjectionVolumeLow = _autosamplerProvider.GetInjectionVolumeLowLimit(),
                InjectionVolumeHigh = _autosamplerProvider.GetInjectionVolumeHighLimit(),
                PositionCheck = position =>
                {
                    var errors = new List<string>();
                    return _autosamplerProvider.ValidateVial(position, SelectedTrayName, true, errors) ? null : string.Join(" ", errors);
                }
            };
        }

        private static Dictionary<string, object> TakeValues(SequenceItemViewModel row)
        {
            var values = SequenceItemViewModel.ColumnNames.ToDictionary(column => column, row.GetValue);
            foreach (var pair in row.ExtraColumnData)
            {
                values[pair.Key] = pair.Value;
            }

            return values;
        }

        /// <returns>the index the row was added at.</returns>
        private int AddRow(int index, SequenceItemViewModel row)
        {
            if (index < 0 || index > Items.Count)
            {
                index = Items.Count;
            }

            var samples = _sequence?.Samples;
            if (samples != null)
            {
                samples.Insert(Math.Min(index, samples.Count), row.Sample);
            }

            Items.Insert(index, row);
            _rowsAddedOrRemoved = true;
            Selected = _selected;
            return index;
        }

        private void RemoveRow(SequenceItemViewModel row)
        {
            var samples = _sequence?.Samples;
            if (samples != null)
            {
                for (var sampleIndex = 0; sampleIndex < samples.Count; sampleIndex++)
                {
                    if (ReferenceEquals(samples[sampleIndex], row.Sample))
                    {
                        samples.RemoveAt(sampleIndex);
                        break;
                    }
                }
            }

            _selectedItems.Remove(row);
            Items.Remove(row);
            _rowsAddedOrRemoved = true;
            Selected = _selected;
        }

        private void PushUndo(string name, string comment, Action revert)
        {
            if (!_isUndoing)
            {
                _undoActions.Push(new UndoAction(name, comment, revert));
                RaiseCommandsChanged();
            }
        }

        /// <summary>
        /// Runs a compound edit; its cell changes are undone together.
        /// </summary>
        private void RunBatch(string name, string comment, Action edit)
        {
            var changes = new List<CellChange>();
            _batch = changes;
            try
            {
                edit();
            }
            finally
            {
                _batch = null;
            }

            if (changes.Count > 0)
            {
                PushUndo(name, comment, () =>
                {
                    foreach (var change in Enumerable.Reverse(changes))
                    {
                        change.Row.SetValue(change.Column, change.OldValue);
                    }
                });
            }
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var row in _attachedRows.Where(row => !Items.Contains(row)).ToList())
            {
                row.ValueChanged -= OnRowValueChanged;
                _attachedRows.Remove(row);
            }

            foreach (var row in Items.Where(row => !_attachedRows.Contains(row)))
            {
                row.ValueChanged += OnRowValueChanged;
                _attachedRows.Add(row);
            }

            if (_relayCollectionChanges)
            {
                SequenceItemsCollectionChanged?.Invoke(this, e);
            }
        }

        private void OnRowValueChanged(object sender, ItemPropertyValueChangedArgs e)
        {
            var row = (SequenceItemViewModel)sender;
            var index = Items.IndexOf(row);
            if (!_isUndoing)
            {
                var change = new CellChange(row, e.PropertyName, e.OldValue);
                if (_batch != null)
                {
                    _batch.Add(change);
                }
                else
                {
                    PushUndo($"Edit {e.PropertyName} in row {index + 1}", $"{e.OldValue} -> {e.Value}", () => row.SetValue(change.Column, change.OldValue));
                }
            }

            ItemPropertyValueChanged?.Invoke(this, new ItemPropertyValueChangedArgs(row, index, e.PropertyName, e.OldValue, e.Value));
        }

        /// <summary>
        /// An edit that can be undone.
        /// </summary>
        private sealed class UndoAction
        {
            public UndoAction(string name, string comment, Action revert)
            {
                Name = name;
                Comment = comment;
                Revert = revert;
            }

            public string Name { get; }

            public string Comment { get; }

            public Action Revert { get; }
        }

        /// <summary>
        /// The old value of a cell changed in a compound edit.
        /// </summary>
        private sealed class CellChange
        {
            public CellChange(SequenceItemViewModel row, string column, object oldValue)
            {
                Row = row;
                Column = column;
                OldValue = oldValue;
            }

            public SequenceItemViewModel Row { get; }

            public string Column { get; }

            public object OldValue { get; }
        }
    }
}
