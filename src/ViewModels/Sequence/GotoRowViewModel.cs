using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// The go to row dialog: a row number from 1 to <see cref="MaxRowNumber"/>. A new instance is
    /// made for each showing.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class GotoRowViewModel : ViewModelBase, IWindowViewModel
    {
        private int _rowNumber = 1;

        public GotoRowViewModel()
        {
            OkCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true)),
                () => RowNumber >= 1 && RowNumber <= MaxRowNumber);
            CancelCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(false)));
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public string Title => "Go To";

        public bool IsCloseAllowed => true;

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// The number of rows of the sequence.
        /// </summary>
        public int MaxRowNumber { get; set; }

        /// <summary>
        /// The 1-based number of the row to go to.
        /// </summary>
        public int RowNumber
        {
            get => _rowNumber;
            set => SetProperty(ref _rowNumber, value);
        }
    }
}
