using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// The column arrangement dialog: which columns of the sequence grid are shown and in which
    /// order. A new instance is made for each showing.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ColumnArrangementDialogViewModel : ViewModelBase, IWindowViewModel
    {
        /// <summary>
        /// The width a column gets when it is shown again.
        /// </summary>
        private const int DefaultWidth = 100;

        private Column _selectedAvailableColumn;
        private Column _selectedDisplayedColumn;

        public ColumnArrangementDialogViewModel()
        {
            OkCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true)));
            CancelCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(false)));
            AddCommand = new RelayCommand(() => Move(SelectedAvailableColumn, AvailableColumns, DisplayedColumns), () => SelectedAvailableColumn != null);
            RemoveCommand = new RelayCommand(() => Move(SelectedDisplayedColumn, DisplayedColumns, AvailableColumns),
                () => SelectedDisplayedColumn != null && DisplayedColumns.Count > 1);
            MoveUpCommand = new RelayCommand(() => Shift(-1), () => DisplayedColumns.IndexOf(SelectedDisplayedColumn) > 0);
            MoveDownCommand = new RelayCommand(() => Shift(1),
                () => SelectedDisplayedColumn != null && DisplayedColumns.IndexOf(SelectedDisplayedColumn) < DisplayedColumns.Count - 1);
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public string Title => "Column Arrangement";

        public bool IsCloseAllowed => true;

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Shows the selected available column after the displayed ones.
        /// </summary>
        public ICommand AddCommand { get; }

        /// <summary>
        /// Hides the selected displayed column; one column stays.
        /// </summary>
        public ICommand RemoveCommand { get; }

        public ICommand MoveUpCommand { get; }

        public ICommand MoveDownCommand { get; }

        public ObservableCollection<Column> AvailableColumns { get; } = new ObservableCollection<Column>();

        /// <summary>
        /// The shown columns, in display order.
        /// </summary>
        public ObservableCollection<Column> DisplayedColumns { get; } = new ObservableCollection<Column>();

        public Column SelectedAvailableColumn
        {
            get => _selectedAvailableColumn;
            set => SetProperty(ref _selectedAvailableColumn, value);
        }

        public Column SelectedDisplayedColumn
        {
            get => _selectedDisplayedColumn;
            set => SetProperty(ref _selectedDisplayedColumn, value);
        }

        /// <summary>
        /// Takes the grid's columns: labels and names of the available and the displayed columns,
        /// each pair of lists in the same order, and the widths of the displayed columns.
        /// </summary>
        public void SetColumnsInfo(IList<string> availableLabels, IList<string> displayedLabels, IList<string> displayedNames,
            IList<string> availableNames, IList<int> displayedWidths)
        {
            AvailableColumns.Clear();
            DisplayedColumns.Clear();
            for (var i = 0; i < availableLabels.Count; i++)
            {
                AvailableColumns.Add(new Column(availableLabels[i], availableNames[i], DefaultWidth));
            }

            for (var i = 0; i < displayedLabels.Count; i++)
            {
                DisplayedColumns.Add(new Column(displayedLabels[i], displayedNames[i], i < displayedWidths.Count ? displayedWidths[i] : DefaultWidth));
            }
        }

        public IEnumerable<string> GetAvailableColumnLabels() => AvailableColumns.Select(column => column.Label).ToList();

        public IEnumerable<string> GetAvailableColumnNames() => AvailableColumns.Select(column => column.Name).ToList();

        public IEnumerable<string> GetDisplayColumnLabels() => DisplayedColumns.Select(column => column.Label).ToList();

        public IEnumerable<string> GetDisplayColumnNames() => DisplayedColumns.Select(column => column.Name).ToList();

        public IEnumerable<int> GetDisplayColumnWidths() => DisplayedColumns.Select(column => column.Width).ToList();

        private static void Move(Column column, ICollection<Column> from, ICollection<Column> to)
        {
            if (column != null && from.Remove(column))
            {
                to.Add(column);
            }
        }

        private void Shift(int offset)
        {
            var index = DisplayedColumns.IndexOf(SelectedDisplayedColumn);
            var target = index + offset;
            if (index >= 0 && target >= 0 && target < DisplayedColumns.Count)
            {
                DisplayedColumns.Move(index, target);
            }
        }

        /// <summary>
        /// A column of the grid: its heading, its name and its width.
        /// </summary>
        internal class Column
        {
            public Column(string label, string name, int width)
            {
                Label = label;
                Name = name;
                Width = width;
            }

            public string Label { get; }

            public string Name { get; }

            public int Width { get; }
        }
    }
}
