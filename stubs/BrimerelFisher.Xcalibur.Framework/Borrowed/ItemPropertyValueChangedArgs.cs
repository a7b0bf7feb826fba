// Borrowed declaration; the owning area completes it.
using System;

namespace BrimerelFisher.Xcalibur.Framework.UI.ViewModel
{
    /// <summary>
    /// A property of an item of an editor changed its value.
    /// </summary>
    public class ItemPropertyValueChangedArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments.
        /// </summary>
        public ItemPropertyValueChangedArgs(object item, int index, string propertyName, object oldValue, object value)
        {
            Item = item;
            Index = index;
            PropertyName = propertyName;
            OldValue = oldValue;
            Value = value;
        }

        /// <summary>
        /// The item whose property changed.
        /// </summary>
        public object Item { get; }

        /// <summary>
        /// The position of the item in its editor (0-based); -1 when the item is not in an editor.
        /// </summary>
        public int Index { get; }

        public string PropertyName { get; }

        public object OldValue { get; }

        public object Value { get; }
    }
}
