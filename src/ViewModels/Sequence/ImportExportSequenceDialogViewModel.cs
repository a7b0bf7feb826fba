/*
 * Holds the file path and the per-column choices of a sequence CSV import or export. IsImport
 * picks the title and which file dialog Browse opens. Browse fills ImportExportFile, and OK can
 * close the dialog with a true result only once that path holds non-blank text. The column flags
 * all start true and are plain auto-properties, so they raise no change notice; the caller reads
 * them after the dialog closes. SetSettingUserLabels keeps a copy of the caller's heading array.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// The dialog of a sequence's CSV import or export: the file and the columns to take. The
    /// choices stay for the next showing.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ImportExportSequenceDialogViewModel : ViewModelBase, IWindowViewModel
    {
        /// <summary>
        /// Filter text in the form the common file dialogs take: the display text, a bar, then the
        /// file pattern.
        /// </summary>
        private const string CsvFilter = "CSV files (*.csv)|*.csv";

        private readonly IFileSystemDialogService _fileDialogService;
        private string _importExportFile;
        /// <summary>
        /// Five empty slots until SetSettingUserLabels replaces the array, after which the length
        /// is whatever the caller passed.
        /// </summary>
        private string[] _userLabels = new string[5];

        [ImportingConstructor]
        public ImportExportSequenceDialogViewModel(IFileSystemDialogService fileDialogService)
        {
            _fileDialogService = fileDialogService;
            // OK closes with a true result, and its can-execute check rejects an empty, null or
            // whitespace-only path, so a blank path cannot be confirmed.
            OkCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true)),
                () => !string.IsNullOrWhiteSpace(ImportExportFile));
            CancelCommand = new RelayCommand(() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(false)));
            BrowseCommand = new RelayCommand(BrowseCommandExecute);
        }

        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        /// <summary>
        /// True for the import dialog, false for the export dialog.
        /// </summary>
        public bool IsImport { get; set; }

        /// <summary>
        /// Computed on each read and not announced on change, so IsImport has to be set before the
        /// view first reads the title.
        /// </summary>
        public string Title => IsImport ? "Import Sequence" : "Export Sequence";

        public bool IsCloseAllowed => true;

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand BrowseCommand { get; }

        /// <summary>
        /// The CSV file read or written.
        /// </summary>
        public string ImportExportFile
        {
            get => _importExportFile;
            set => SetProperty(ref _importExportFile, value);
        }

        /// <summary>
        /// The headings of the five user label columns.
        /// </summary>
        public string[] UserLabels
        {
            get => _userLabels;
            private set => SetProperty(ref _userLabels, value);
        }

        /// <summary>
        /// Each flag set to true keeps that column in the import or export; every flag defaults to
        /// true.
        /// </summary>
        public bool ImportExportSampleType { get; set; } = true;

        public bool ImportExportFileName { get; set; } = true;

        public bool ImportExportSampleId { get; set; } = true;

        public bool ImportExportPath { get; set; } = true;

        public bool ImportExportInstMethod { get; set; } = true;

        public bool ImportExportProcMethod { get; set; } = true;

        public bool ImportExportCalibrationFile { get; set; } = true;

        public bool ImportExportPosition { get; set; } = true;

        public bool ImportExportInjVolume { get; set; } = true;

        public bool ImportExportLevel { get; set; } = true;

        public bool ImportExportSampleWeight { get; set; } = true;

        public bool ImportExportSampleVolume { get; set; } = true;

        public bool ImportExportIstdCorrAmt { get; set; } = true;

        public bool ImportExportDilutionFactor { get; set; } = true;

        public bool ImportExportUserLabel1 { get; set; } = true;

        public bool ImportExportUserLabel2 { get; set; } = true;

        public bool ImportExportUserLabel3 { get; set; } = true;

        public bool ImportExportUserLabel4 { get; set; } = true;

        public bool ImportExportUserLabel5 { get; set; } = true;

        public bool ImportExportComment { get; set; } = true;

        public bool ImportExportSampleName { get; set; } = true;

        public void SetSettingUserLabels(string[] userLabels)
        {
            // ToArray copies the labels, so later edits to the caller's array do not reach the
            // dialog. The new array reference also raises the change notice through SetProperty. A
            // null argument makes ToArray throw.
            UserLabels = userLabels.ToArray();
        }

        private void BrowseCommandExecute()
        {
            // Import opens an open-file picker that requires an existing file and takes the first
            // pick, or null from FirstOrDefault when none is returned. Export opens a save picker
            // that asks before overwriting. Both pickers default to the .csv extension.
            var fileName = IsImport
                ? _fileDialogService.ShowFileOpenDialog(null, new FileOpenDialogOptions { Filter = CsvFilter, DefaultExtension = ".csv", CheckFileExists = true }).FirstOrDefault()
                : _fileDialogService.ShowFileSaveDialog(null, new FileSaveDialogOptions { Filter = CsvFilter, DefaultExtension = ".csv", OverwritePrompt = true });
            // A cancelled or blank pick leaves the earlier path in place.
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                ImportExportFile = fileName;
            }
        }
    }
}
