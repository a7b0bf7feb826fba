/*
 * Edits a NewSequenceModel that is loaded from the registry when the instance is built, and
 * mirrors most of its fields as pass-through properties so the view binds straight to the model.
 * The tray list comes from the autosampler provider, and the stored tray index picks the starting
 * tray. Save as default validates the model and writes it back to the registry. Select Vials hands
 * the model's vials and tray to the autosampler manager and takes back its choice. OK does not
 * validate; PreCreateValidate returns the validator's message for the caller to check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// The new sequence dialog: the template a new sequence is built from. It starts from the
    /// template saved as default and offers the autosampler's trays and its vial selection. A new
    /// instance is made for each showing.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class NewSequenceViewModel : ViewModelBase, IWindowViewModel
    {
        private readonly INewSequenceValidator _newSequenceValidator;
        private readonly ILegacyRegistryProvider _legacyRegistryProvider;
        private readonly IAutoSamplerManager _autoSamplerManager;
        private readonly IMessageBoxService _messageBoxService;
        private string _selectedTrayName;

        [ImportingConstructor]
        public NewSequenceViewModel(INewSequenceValidator newSequenceValidator, ILegacyRegistryProvider legacyRegistryProvider,
            IAutosamplerProvider autosamplerProvider, IAutoSamplerManager autoSamplerManager, IMessageBoxService messageBoxService)
        {
            _newSequenceValidator = newSequenceValidator;
            _legacyRegistryProvider = legacyRegistryProvider;
            _autoSamplerManager = autoSamplerManager;
            _messageBoxService = messageBoxService;

            NewSequenceModel = legacyRegistryProvider.RetrieveNewSequenceSettingsFromRegistry();
            // A null tray list becomes an empty one, so the index check below and IndexOf in the
            // SelectedTrayName setter never meet null.
            TrayNames = autosamplerProvider.GetAutosamplerTrayNames() ?? new string[0];
            var trayIndex = NewSequenceModel.SelectedTrayIndex;
            // Example: with trays A and B, a stored index of 1 starts on B, while an index of -1
            // or 2 falls back to the provider's default name. Assigning through the property also
            // writes the name and its index back into the model, so a default name that is not in
            // the list stores index -1.
            SelectedTrayName = trayIndex >= 0 && trayIndex < TrayNames.Count ? TrayNames[trayIndex] : autosamplerProvider.GetAutosamplerDefaultTrayName();
            // Read after the setter has run, so it holds the tray shown first even if Select Vials
            // later changes SelectedTrayName.
            FirstInitialTrayName = SelectedTrayName;

            // Closes with a true result without running the validator.
            OkCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true)));
            CancelCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(false)));
            SaveAsDefaultCommand = new RelayCommand(SaveAsDefaultCommandExecute);
            SelectVialsCommand = new RelayCommand(SelectVialsCommandExecute);
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public string Title => "New Sequence Template";

        public bool IsCloseAllowed => true;

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Keeps the template as the default of the next new sequence.
        /// </summary>
        public ICommand SaveAsDefaultCommand { get; }

        /// <summary>
        /// Lets the user pick the vials of the samples in the autosampler's dialog.
        /// </summary>
        public ICommand SelectVialsCommand { get; }

        /// <summary>
        /// The template the dialog edits.
        /// </summary>
        public NewSequenceModel NewSequenceModel { get; }

        public IList<string> TrayNames { get; }

        /// <summary>
        /// Every BracketType value, in the order Enum.GetValues returns them (ascending underlying
        /// value).
        /// </summary>
        public IEnumerable<BracketType> BracketTypes => Enum.GetValues(typeof(BracketType)).Cast<BracketType>();

        /// <summary>
        /// The tray chosen when the dialog was made.
        /// </summary>
        public string FirstInitialTrayName { get; }

        public string SelectedTrayName
        {
            get => _selectedTrayName;
            set
            {
                // The model's name and index are rewritten on every set, even when SetProperty
                // finds no change. IndexOf gives -1 for a name that is not in TrayNames.
                SetProperty(ref _selectedTrayName, value);
                NewSequenceModel.SelectedTrayName = value;
                NewSequenceModel.SelectedTrayIndex = TrayNames.IndexOf(value);
            }
        }

        /// <summary>
        /// This property and the pass-through properties below raise no PropertyChanged, so a
        /// change made directly on the model shows only when the binding reads again.
        /// </summary>
        public BracketType SelectedBracketType
        {
            get => NewSequenceModel.SelectedBracketType;
            set => NewSequenceModel.SelectedBracketType = value;
        }

        public int NumSamples
        {
            get => NewSequenceModel.NumSamples;
            set => NewSequenceModel.NumSamples = value;
        }

        public int InjectionsPerSample
        {
            get => NewSequenceModel.InjectionsPerSample;
            set => NewSequenceModel.InjectionsPerSample = value;
        }

        public string InstrumentMethod
        {
            get => NewSequenceModel.InstrumentMethod;
            set => NewSequenceModel.InstrumentMethod = value;
        }

        public string DataPathName
        {
            get => NewSequenceModel.DataPathName;
            set => NewSequenceModel.DataPathName = value;
        }

        public string BaseFileName
        {
            get => NewSequenceModel.BaseFileName;
            set => NewSequenceModel.BaseFileName = value;
        }

        /// <summary>
        /// True leaves the sample id of the rows empty.
        /// </summary>
        public bool NotSetSampleId
        {
            get => NewSequenceModel.NotSetSampleId;
            set => NewSequenceModel.NotSetSampleId = value;
        }

        /// <summary>
        /// The problems of the template (missing folder, methods or levels); empty when there are none.
        /// </summary>
        public string PreCreateValidate() => _newSequenceValidator.Validate(NewSequenceModel);

        private void SaveAsDefaultCommandExecute()
        {
            // A null or empty message means the template may be saved; any other text is shown as
            // a warning, and nothing is written.
            var message = _newSequenceValidator.ValidateSaveAsDefault(NewSequenceModel);
            if (!string.IsNullOrEmpty(message))
            {
                ShowWarning(message);
                return;
            }

            _legacyRegistryProvider.WriteDefaultNewSequenceSettingsToRegistry(NewSequenceModel);
        }

        private void ShowWarning(string message)
        {
            // Exclamation box under the application title with a single OK button.
            _messageBoxService.Show(message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        private void SelectVialsCommandExecute()
        {
            // Copies the model's vial list, or uses an empty array when it is null, because
            // SelectVials takes the arrays by ref and may replace them.
            var vialPositions = NewSequenceModel.VialPositions?.ToArray() ?? new string[0];
            // One type slot per current vial, each starting at zero.
            var vialTypes = new int[vialPositions.Length];
            var trayName = SelectedTrayName;
            // Only a true result changes anything; on false the model and the tray stay as they
            // were.
            if (_autoSamplerManager.SelectVials(0, ref vialPositions, ref vialTypes, ref trayName))
            {
                // A null result becomes an empty list, and blank entries are dropped, so the
                // positions "A1", "" and " " keep only "A1".
                NewSequenceModel.VialPositions = (vialPositions ?? new string[0]).Where(vial => !string.IsNullOrWhiteSpace(vial)).ToList();
                // True exactly when no vial position is left after the filtering.
                NewSequenceModel.IsVialSelectEmpty = NewSequenceModel.VialPositions.Count == 0;
                // Going through the property also updates the model's tray name and index; a
                // returned tray that is not in TrayNames gives index -1.
                SelectedTrayName = trayName;
            }
        }
    }
}
