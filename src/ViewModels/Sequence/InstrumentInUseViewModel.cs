using BrimerelFisher.UXLibrary.Common;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// One instrument of the run options: its name, whether it is used in the run, whether the run
    /// starts with it, and its position in the instrument list.
    /// </summary>
    internal class InstrumentInUseViewModel : ViewModelBase
    {
        private bool _inUse;
        private bool _selected;

        public InstrumentInUseViewModel(string name, bool inUse, bool selected, int index)
        {
            Name = name;
            _inUse = inUse;
            _selected = selected;
            Index = index;
        }

        public string Name { get; }

        public bool InUse
        {
            get => _inUse;
            set => SetProperty(ref _inUse, value);
        }

        /// <summary>
        /// True when the run starts with this instrument.
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public int Index { get; }
    }
}
