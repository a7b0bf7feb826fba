/*
 * Keeps a WPF data grid in step with a sequence editor view model. When the data context changes,
 * Attach moves the property-changed subscription from the old editor to the new one and rebuilds
 * the columns. Later changes to the column list, the widths or any user label rebuild them again,
 * and a change of scroll row index scrolls that row into view. The grid's selection events copy
 * the selected rows, the field names of the selected cells and the current cell back into the
 * editor.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    /// <summary>
    /// The sequence setup screen: the sequence grid, whose columns follow the editor's column
    /// names and widths, and the LC panel. The grid hands its selection to the editor.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class SequenceView
    {
        private ISequenceEditorViewModel _editor;

        public SequenceView()
        {
            InitializeComponent();
            RunModes.ItemsSource = Enum.GetValues(typeof(GhRunMode));
            // A data context that is not a SequenceViewModel attaches null, which leaves the grid
            // with no columns.
            DataContextChanged += (sender, e) => Attach((e.NewValue as SequenceViewModel)?.SequenceEditor);
        }

        private void Attach(ISequenceEditorViewModel editor)
        {
            // Unsubscribing first stops a replaced editor from still rebuilding this grid's
            // columns.
            if (_editor is INotifyPropertyChanged oldEditor)
            {
                oldEditor.PropertyChanged -= OnEditorPropertyChanged;
            }

            _editor = editor;
            if (_editor is INotifyPropertyChanged newEditor)
            {
                newEditor.PropertyChanged += OnEditorPropertyChanged;
            }

            BuildColumns();
        }

        private void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SequenceEditorViewModel.ScrollRowIndex) && sender is SequenceEditorViewModel editor)
            {
                // An index outside the item list, such as -1, scrolls nothing.
                if (editor.ScrollRowIndex >= 0 && editor.ScrollRowIndex < editor.Items.Count)
                {
                    Grid.ScrollIntoView(editor.Items[editor.ScrollRowIndex]);
                }
            }
            else if (e.PropertyName == nameof(ISequenceEditorViewModel.Columns) || e.PropertyName == nameof(ISequenceEditorViewModel.ColumnWidths) ||
                     e.PropertyName.StartsWith("UserLabel", StringComparison.Ordinal))
            {
                // Headings come from the user labels, so any property whose name starts with
                // "UserLabel" rebuilds the columns as well.
                BuildColumns();
            }
        }

        /// <summary>
        /// One text column per displayed column; extra columns show the row's extra column data.
        /// </summary>
        private void BuildColumns()
        {
            Grid.Columns.Clear();
            if (_editor == null)
            {
                return;
            }

            // Column i takes ColumnWidths[i] when it exists and is positive, and 100 otherwise:
            // widths {80, 0} over three columns give 80, 100 and 100. Standard names bind straight
            // to the row with data-error validation, while other names bind to
            // ExtraColumnData[name] without it. SortMemberPath holds the column name, and the
            // selection handlers read it back as the field name.
            for (var i = 0; i < _editor.Columns.Length; i++)
            {
                var name = _editor.Columns[i];
                var isStandard = SequenceItemViewModel.ToColumnName(name) != null;
                Grid.Columns.Add(new DataGridTextColumn
                {
                    Header = Heading(name),
                    SortMemberPath = name,
                    Binding = new Binding(isStandard ? name : $"ExtraColumnData[{name}]") { ValidatesOnDataErrors = isStandard },
                    Width = i < _editor.ColumnWidths.Length && _editor.ColumnWidths[i] > 0 ? _editor.ColumnWidths[i] : 100
                });
            }
        }

        private string Heading(string name)
        {
            string[] userLabels = { _editor.UserLabel1, _editor.UserLabel2, _editor.UserLabel3, _editor.UserLabel4, _editor.UserLabel5 };
            // A user label column shows the editor's label, or the localized empty-label text when
            // that label is blank. Other names go through the resource lookup, where two names use
            // a different key, and the name itself is the fallback.
            var userLabelIndex = Array.IndexOf(new[] { "UserLabel1", "UserLabel2", "UserLabel3", "UserLabel4", "UserLabel5" }, name);
            if (userLabelIndex >= 0)
            {
                return string.IsNullOrWhiteSpace(userLabels[userLabelIndex])
                    ? SampleColumns.ResourceManager.GetString($"EmptyUserLabel{userLabelIndex + 1}_ColumnName")
                    : userLabels[userLabelIndex];
            }

            var key = name == "SampleVolume" ? "SampleVolumn" : name == "GhCardPosition" ? "NanoCardPos" : name;
            return SampleColumns.ResourceManager.GetString(key) ?? name;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_editor == null)
            {
                return;
            }

            // The list is rebuilt each time, and Distinct keeps a row with several selected cells
            // to a single entry.
            _editor.SelectedItems.Clear();
            foreach (var item in Grid.SelectedCells.Select(cell => cell.Item).OfType<SequenceItemViewModel>().Distinct())
            {
                _editor.SelectedItems.Add(item);
            }
        }

        private void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Null arguments are passed because OnSelectionChanged does not read them.
            OnSelectionChanged(sender, null);
            _editor?.SelectedFieldNames.Clear();
            foreach (var name in Grid.SelectedCells.Select(cell => cell.Column?.SortMemberPath).Distinct())
            {
                _editor?.SelectedFieldNames.Add(name);
            }
        }

        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            if (_editor != null)
            {
                _editor.SelectedFieldName = Grid.CurrentCell.Column?.SortMemberPath;
                // The editor gets null when the current cell's item is not a
                // SequenceItemViewModel.
                _editor.Selected = Grid.CurrentCell.Item as SequenceItemViewModel;
            }
        }
    }
}
