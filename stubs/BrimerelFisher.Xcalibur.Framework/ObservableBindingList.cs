// Stand-in for the bindable list of the framework (not available here); see README.md.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BrimerelFisher.Xcalibur.Framework.Common
{
    /// <summary>
    /// An observable collection that views bind to.
    /// </summary>
    public class ObservableBindingList<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public ObservableBindingList()
        {
        }

        /// <summary>
        /// Creates a list holding the given items.
        /// </summary>
        public ObservableBindingList(IEnumerable<T> items) : base(items)
        {
        }
    }
}
