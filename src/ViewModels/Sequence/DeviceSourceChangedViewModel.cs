using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// The dialog shown when the device source changes and the program is to close: it offers to
    /// save the open file first. Closing it without a choice leaves <see cref="SelectedAction"/> at
    /// Close. A new instance is made for each showing.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class DeviceSourceChangedViewModel : ViewModelBase, IWindowViewModel
    {
        public DeviceSourceChangedViewModel()
        {
            SaveAndCloseCommand = new RelayCommand(() => Close(DeviceSourceChangedAction.SaveAndClose), () => EnableSaveAndCloseButton);
            SaveAsAndCloseCommand = new RelayCommand(() => Close(DeviceSourceChangedAction.SaveAsAndClose), () => EnableSaveAsAndCloseButton);
            CloseAppCommand = new RelayCommand(() => Close(DeviceSourceChangedAction.Close), () => EnableCloseAppButton);
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public string Title => AppStrings.ApplicationTitle;

        public bool IsCloseAllowed => true;

        public string Message { get; set; }

        public bool EnableSaveAndCloseButton { get; set; }

        public bool EnableSaveAsAndCloseButton { get; set; }

        public bool EnableCloseAppButton { get; set; }

        /// <summary>
        /// The user's choice.
        /// </summary>
        public DeviceSourceChangedAction SelectedAction { get; private set; } = DeviceSourceChangedAction.Close;

        public ICommand SaveAndCloseCommand { get; }

        public ICommand SaveAsAndCloseCommand { get; }

        public ICommand CloseAppCommand { get; }

        private void Close(DeviceSourceChangedAction action)
        {
            SelectedAction = action;
            CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true));
        }
    }
}
