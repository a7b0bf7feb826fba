// Stand-in for the Infragistics grid editor types (not available here); see README.md. A plain
// stand-in; it lives in this assembly because the editor is a WPF control.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Editors
{
    /// <summary>
    /// A cell editor of the data grid.
    /// </summary>
    public class ValueEditor : Control
    {
        /// <summary>
        /// The edited value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(object), typeof(ValueEditor));

        private object _originalValue;

        /// <summary>
        /// The edited value.
        /// </summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// True while the editor is in edit mode.
        /// </summary>
        public bool IsInEditMode { get; private set; }

        /// <summary>
        /// Starts editing; the value at this point is restored if the edit is not accepted.
        /// </summary>
        public void StartEditMode()
        {
            _originalValue = Value;
            IsInEditMode = true;
        }

        /// <summary>
        /// Ends editing, keeping the edited value when <paramref name="acceptChanges"/> is true and
        /// restoring the value from the start of the edit otherwise; <paramref name="force"/> ends
        /// the edit even when the value would not be accepted.
        /// </summary>
        public bool EndEditMode(bool acceptChanges, bool force)
        {
            if (!IsInEditMode)
            {
                return true;
            }

            if (!acceptChanges)
            {
                Value = _originalValue;
            }

            IsInEditMode = false;
            return true;
        }
    }
}

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// A row of the data grid.
    /// </summary>
    public class DataRecord
    {
        /// <summary>
        /// Creates a row; <paramref name="isAddRecord"/> marks the grid's row for new entries.
        /// </summary>
        public DataRecord(object dataItem, bool isAddRecord)
        {
            DataItem = dataItem;
            IsAddRecord = isAddRecord;
        }

        /// <summary>
        /// The object the row shows.
        /// </summary>
        public object DataItem { get; }

        /// <summary>
        /// True for the grid's row for new entries.
        /// </summary>
        public bool IsAddRecord { get; }
    }
}
