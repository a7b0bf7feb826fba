/*
 * Backs a dialog for choosing one tray name from a list supplied by the caller, along with the
 * current choice. The caller's collection and selection are exposed as bindable properties. OK
 * sets IsDirty and then raises CloseWindowRequested with a true result. Cancel raises it with
 * false and leaves IsDirty unchanged. Help opens the tray-selection help topic.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels
{
    [Export(typeof(AutosamplerTrayNameViewModel))]
    internal class AutosamplerTrayNameViewModel : ViewModelBase, IWindowViewModel
    {
        private readonly IShowHelpService _showHelp;

        private string _selectedTrayName;
        private ObservableCollection<string> _trayNames;

        [ImportingConstructor]
        public AutosamplerTrayNameViewModel (
            ObservableCollection<string> trayNames,
            string selectedTrayName,
            IShowHelpService showHelp)
        {
            _showHelp = showHelp;
            OkCommand = new RelayCommand(OkCommandExecute);
            // Cancel does not touch IsDirty, so after the dialog closes, IsDirty is true only if
            // OK was chosen.
            CancelCommand = new RelayCommand(() => { RaiseCloseDialogRequested(false); });
            HelpCommand = new RelayCommand(HelpCommandExecute);

            TrayNames = trayNames;
            // This writes the backing field directly instead of going through the setter's
            // SetProperty path, while TrayNames above does use its setter.
            _selectedTrayName = selectedTrayName;

            // OkCommandExecute is the only place that sets IsDirty to true.
            IsDirty = false;
        }

        private void OkCommandExecute()
        {
            // IsDirty is set before the close request is raised, so CloseWindowRequested handlers
            // already read true.
            IsDirty = true;

            RaiseCloseDialogRequested(true);
        }

        public bool IsDirty { get; private set; }


        public string SelectedTrayName
        {
            get { return _selectedTrayName; }
            set { SetProperty(ref _selectedTrayName, value, nameof(SelectedTrayName)); }
        }

        public ObservableCollection<string> TrayNames
        {
            get { return _trayNames; }
            set { SetProperty(ref _trayNames, value, nameof(TrayNames)); }
        }

        public bool IsCloseAllowed => true;

        public ICommand OkCommand { get; }

        public string Title => DialogStrings.TraySelectDialogTitle;

        private void HelpCommandExecute()
        {
            _showHelp.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_TraySelectionDialog);
        }

        private void RaiseCloseDialogRequested(bool dialogResult)
        {
            // If nothing is subscribed, OK and Cancel close nothing, but OK has still set IsDirty.
            CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(dialogResult));
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;
        public ICommand CancelCommand { get; }
        public ICommand HelpCommand { get; }
    }
}
