/*
 * Backs a dialog for editing five user label strings. A caller seeds the five values with
 * SetSettingUserLabels, the bound view edits them through UserLabel1 to UserLabel5, and the OK,
 * Cancel, Help and Reset Defaults commands act on them. OK marks the labels dirty and closes with
 * a true result, while Cancel closes with false, so the caller can decide whether to read the
 * edited values. Closing is signalled through the CloseWindowRequested event rather than by acting
 * on any window directly.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so label edits held by one dialog are
    /// not seen by another.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class UserLabelsViewModel:ViewModelBase, IWindowViewModel
    {
        private readonly IShowHelpService _showHelpService;
        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;
        private string[] _userLabels;
        public bool IsCloseAllowed => true;
        public string Title => DialogStrings.UserLabelsDialogTitle;
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand HelpCommand { get; }
        public ICommand ResetDefaultsCommand { get; }

        private string _userLabel1;
        private string _userLabel2;
        private string _userLabel3;
        private string _userLabel4;
        private string _userLabel5;

        public string UserLabel1
        {
            get { return _userLabel1; }
            set
            {
                _userLabel1 = value;
                OnPropertyChanged(nameof(UserLabel1));
            }
        }
        public string UserLabel2
        {
            get { return _userLabel2; }
            set
            {
                _userLabel2 = value;
                OnPropertyChanged(nameof(UserLabel2));
            }
        }
        public string UserLabel3
        {
            get { return _userLabel3; }
            set
            {
                _userLabel3 = value;
                OnPropertyChanged(nameof(UserLabel3));
            }
        }
        public string UserLabel4
        {
            get { return _userLabel4; }
            set
            {
                _userLabel4 = value;
                OnPropertyChanged(nameof(UserLabel4));
            }
        }
        public string UserLabel5
        {
            get { return _userLabel5; }
            set
            {
                _userLabel5 = value;
                OnPropertyChanged(nameof(UserLabel5));
            }
        }
        /// <summary>
        /// Only OK sets this to true; Cancel leaves it unchanged, so a caller can tell an accepted
        /// edit from a dismissed one.
        /// </summary>
        public bool UserLabelsDirty { get; set; }

        [ImportingConstructor]
        public UserLabelsViewModel(IShowHelpService showHelpService)
        {
            UserLabelsDirty = false;
            OkCommand = new RelayCommand(OkCommandExecute);
            CancelCommand = new RelayCommand(() => RaiseCloseDialogRequested(false));
            HelpCommand = new RelayCommand(HelpCommandExecute);
            ResetDefaultsCommand = new RelayCommand(ResetDefaultsCommandExecute);
            _showHelpService = showHelpService;
        }

        private void OkCommandExecute()
        {
            UserLabelsDirty = true;
            RaiseCloseDialogRequested(true);
        }

        /// <summary>
        /// Expects exactly five labels, with index 0 to 4 mapping to UserLabel1 to UserLabel5, and
        /// throws ArgumentException for any other length. It writes the backing fields directly, so
        /// no PropertyChanged is raised and it should be called before the view binds.
        /// </summary>
        public void SetSettingUserLabels(string[] userLabels)
        {
            _userLabels = userLabels;
            if (_userLabels.Length!=5)
            {
                throw new ArgumentException("The length of user label array is not equal to 5.");
            }

            _userLabel1 = _userLabels[0];
            _userLabel2 = _userLabels[1];
            _userLabel3 = _userLabels[2];
            _userLabel4 = _userLabels[3];
            _userLabel5 = _userLabels[4];
        }

        private void HelpCommandExecute()
        {
            _showHelpService.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_UserLabels);
        }

        /// <summary>
        /// Goes through the property setters, unlike SetSettingUserLabels, so each reset value
        /// raises PropertyChanged and a bound view refreshes.
        /// </summary>
        private void ResetDefaultsCommandExecute()
        {
            UserLabel1 = SampleColumns.UserLabel1;
            UserLabel2 = SampleColumns.UserLabel2;
            UserLabel3 = SampleColumns.UserLabel3;
            UserLabel4 = SampleColumns.UserLabel4;
            UserLabel5 = SampleColumns.UserLabel5;
        }

        /// <summary>
        /// With no subscriber the null-conditional call does nothing, and the dialog stays open.
        /// </summary>
        private void RaiseCloseDialogRequested(bool dialogResult)
        {
            CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(dialogResult));
        }
    }
}
