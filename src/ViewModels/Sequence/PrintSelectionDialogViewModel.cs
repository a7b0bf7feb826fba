/*
 * Holds one PrintOptions choice for the sequence printout, starting at DisplayedColumns, and
 * offers every PrintOptions value for the view to list. OK and Cancel only raise
 * CloseWindowRequested with true or false; the caller reads PrintOptions after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.HomePage.Constants;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// The print dialog of a sequence: what the printout holds. The choice stays for the next showing.
    /// </summary>
    [Export]
    internal class PrintSelectionDialogViewModel : ViewModelBase, IWindowViewModel
    {
        /// <summary>
        /// The choice in effect before the user picks one.
        /// </summary>
        private PrintSequenceEnum.PrintOptions _printOptions = PrintSequenceEnum.PrintOptions.DisplayedColumns;

        public PrintSelectionDialogViewModel()
        {
            OkCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true)));
            CancelCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(false)));
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public string Title => "Print";

        public bool IsCloseAllowed => true;

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Lists the enum values in ascending underlying-value order, so a new PrintOptions member
        /// shows up without any change here.
        /// </summary>
        public IEnumerable<PrintSequenceEnum.PrintOptions> AllPrintOptions =>
            Enum.GetValues(typeof(PrintSequenceEnum.PrintOptions)).Cast<PrintSequenceEnum.PrintOptions>();

        public PrintSequenceEnum.PrintOptions PrintOptions
        {
            get => _printOptions;
            set => SetProperty(ref _printOptions, value);
        }
    }
}
