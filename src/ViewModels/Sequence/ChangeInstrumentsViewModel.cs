/*
 * A dialog view model for choosing instruments, each item carrying a name, an in-use flag, a
 * selected flag and an index. OK runs Validate and closes with a true result only when every check
 * passes. Cancel closes with false, and Help opens the help topic for changing instruments.
 * Closing works by raising CloseWindowRequested, which the hosting window must handle.
 * InstrumentInUseViewModels must be assigned before OK is pressed, because Validate reads it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// With the NonShared policy, each import gets a new instance, so each opening of the dialog
    /// starts from fresh state.
    /// </summary>
    [Export(typeof(ChangeInstrumentsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ChangeInstrumentsViewModel : ViewModelBase, IWindowViewModel
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly IShowHelpService _showHelp;

        #region Private Variables

        private ObservableCollection<InstrumentInUseViewModel> _instrumentInUseViewModels;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public ChangeInstrumentsViewModel(IMessageBoxService messageBoxService,
                                        IShowHelpService showHelp)
        {
            _messageBoxService = messageBoxService;
            _showHelp = showHelp;
            #region Commands

            OkCommand = new RelayCommand(OkCommandExecute);
            // Cancel skips Validate and closes at once with a false result.
            CancelCommand = new RelayCommand(() => RaiseCloseDialogRequested(false));
            HelpCommand = new RelayCommand(HelpCommandExecute);

            #endregion
        }

        #endregion

        #region Public Events

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        #endregion

        #region Commands

        public ICommand CancelCommand { get; }
        public ICommand HelpCommand { get; }
        public ObservableCollection<InstrumentInUseViewModel> InstrumentInUseViewModels
        {
            get => _instrumentInUseViewModels;
            set => SetProperty(ref _instrumentInUseViewModels, value);
        }

        public bool IsCloseAllowed => true;
        public ICommand OkCommand { get; }

        public string Title => DialogStrings.InstrumentInUseDialogTitle;
        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a new collection of new item objects from each item's name, flags and index.
        /// Property changes on the copies then leave the caller's items alone; for example, a
        /// Cancel can discard the edits.
        /// </summary>
        public ObservableCollection<InstrumentInUseViewModel> Clone(ObservableCollection<InstrumentInUseViewModel> viewModels)
        {
            var newCopy = new ObservableCollection<InstrumentInUseViewModel>();
            foreach (var instrumentViewModel in viewModels)
            {
                newCopy.Add(new InstrumentInUseViewModel(instrumentViewModel.Name, instrumentViewModel.InUse, instrumentViewModel.Selected, instrumentViewModel.Index));
            }

            return newCopy;
        }

        #endregion

        private void HelpCommandExecute()
        {
            _showHelp.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_ChangeInstruments);
        }

        private void OkCommandExecute()
        {
            // A failed check has already shown its own message box, so nothing more happens and
            // the dialog stays open.
            if (Validate())
            {
                RaiseCloseDialogRequested(true);
            }
        }

        private void RaiseCloseDialogRequested(bool dialogResult)
        {
            // With no subscriber, the request is dropped and the dialog stays open.
            CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(dialogResult));
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one message each
        /// time. For example, with A in use and selected and B selected but not in use, the
        /// multiple-start check fails first.
        /// </summary>
        private bool Validate()
        {
            if (InstrumentInUseViewModels.Count(x => x.Selected) > 1)
            {
                _messageBoxService.Show(ErrorStrings.InstrumentMultipleStartError, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation, null);
                return false;
            }
            
            // At least one instrument must be in use, so an empty list fails here.
            if (InstrumentInUseViewModels.Count(x => x.InUse) <= 0)
            {
                _messageBoxService.Show(ErrorStrings.InstrumentMustSelectError, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation, null);
                return false;
            } 
            // Only reached with zero or one selected item. The one failure left is a selected
            // instrument that isn't in use, and the message names it.
            foreach (var instrumentInUse in InstrumentInUseViewModels)
            {
                if (instrumentInUse.Selected && !instrumentInUse.InUse)
                {
                    _messageBoxService.Show(string.Format(ErrorStrings.InstrumentStartMustInUseError, instrumentInUse.Name), 
                        AppStrings.ApplicationTitle, 
                        MessageBoxButton.OK, 
                        MessageBoxImage.Exclamation, 
                        null);
                    return false;
                }
            }
            return true;
        }
    }
}
