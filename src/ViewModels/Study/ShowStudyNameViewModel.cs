using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Study
{
    /// <summary>
    /// The dialog that selects the study (data set) name: the user picks a name from the list or
    /// types a new one. A new instance is made for each showing.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ShowStudyNameViewModel : ViewModelBase, IWindowViewModel
    {
        private readonly List<string> _newStudysList = new List<string>();
        private string _selectedItem;

        public ShowStudyNameViewModel()
        {
            OkCommand = new RelayCommand(OkCommandExecute);
            CancelCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(false)));
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public string Title { get; set; }

        /// <summary>
        /// The label of the name box, naming the configured display name of a study.
        /// </summary>
        public string ConfiguredDisplayNameTitle { get; set; }

        /// <summary>
        /// True when the dialog is shown as the program starts; cancelling it then ends the program.
        /// </summary>
        public bool IsStartUp { get; set; }

        public bool IsCloseAllowed => true;

        /// <summary>
        /// The names offered, the current one first.
        /// </summary>
        public ObservableCollection<string> StudyList { get; } = new ObservableCollection<string>();

        /// <summary>
        /// The chosen or typed name; trimmed when the dialog is confirmed.
        /// </summary>
        public string SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        /// <summary>
        /// The names the user typed that were not offered; set when the dialog is confirmed.
        /// </summary>
        public IEnumerable<string> NewStudysList => _newStudysList;

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        private void OkCommandExecute()
        {
            var name = SelectedItem?.Trim();
            if (!string.IsNullOrEmpty(name))
            {
                if (!StudyList.Any(s => s.Trim() == name))
                {
                    _newStudysList.Add(name);
                }

                SelectedItem = name;
            }

            CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true));
        }
    }
}
