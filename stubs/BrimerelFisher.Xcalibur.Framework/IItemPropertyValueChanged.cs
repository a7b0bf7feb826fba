// Stand-in: the marker type of an instrument-software assembly that is not available here.
// Bootstrapper names it to add this assembly's parts to its catalog; see README.md.
using System;
using System.Collections.Specialized;

namespace BrimerelFisher.Xcalibur.Framework.UI.ViewModel
{
    /// <summary>
    /// Marks an editor that reports changes of its items' property values.
    /// </summary>
    public interface IItemPropertyValueChanged
    {
        /// <summary>
        /// Raised after a property of one of the editor's items got a new value.
        /// </summary>
        event EventHandler<ItemPropertyValueChangedArgs> ItemPropertyValueChanged;

        /// <summary>
        /// Raised after items were added to or removed from the editor.
        /// </summary>
        event NotifyCollectionChangedEventHandler SequenceItemsCollectionChanged;
    }

    /// <summary>
    /// Arguments of <see cref="IItemPropertyValueChanged.ItemPropertyValueChanged"/>.
    /// </summary>
    public class ItemPropertyValueChangedArgs : EventArgs
    {
        /// <summary>
        /// Describes the change of <paramref name="propertyName"/> of <paramref name="item"/> (at
        /// <paramref name="index"/> in the editor) from <paramref name="oldValue"/> to <paramref name="value"/>.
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
        /// The changed item.
        /// </summary>
        public object Item { get; }

        /// <summary>
        /// The zero-based position of the item in the editor.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// The name of the changed property.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// The value before the change.
        /// </summary>
        public object OldValue { get; }

        /// <summary>
        /// The value after the change.
        /// </summary>
        public object Value { get; }
    }
}
