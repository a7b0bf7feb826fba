// Stand-in for the file summary dialog of the application library's controls (not available
// here); see README.md.
using System.ComponentModel.Composition;

namespace BrimerelFisher.Xcalibur.AppLibrary.Control.Dialogs.File
{
    /// <summary>
    /// Shows when a file was created, changed and saved, and lets the user edit its comment before saving.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FileSummaryDialogViewModel : DialogViewModelBase
    {
        private string _comment;
        private string _numberOfSaves;
        private string _created;
        private string _modified;
        private string _lastSavedby;
        private bool _displayModified;

        /// <inheritdoc />
        public override string Title => "File Summary Information";

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        /// <summary>
        /// How often the file was saved, as shown.
        /// </summary>
        public string NumberOfSaves
        {
            get => _numberOfSaves;
            set => SetProperty(ref _numberOfSaves, value);
        }

        /// <summary>
        /// When the file was created, as shown.
        /// </summary>
        public string Created
        {
            get => _created;
            set => SetProperty(ref _created, value);
        }

        /// <summary>
        /// When the file was last changed, as shown.
        /// </summary>
        public string Modified
        {
            get => _modified;
            set => SetProperty(ref _modified, value);
        }

        /// <summary>
        /// Who saved the file last.
        /// </summary>
        public string LastSavedby
        {
            get => _lastSavedby;
            set => SetProperty(ref _lastSavedby, value);
        }

        /// <summary>
        /// True when the modified date is shown (the file was saved before).
        /// </summary>
        public bool DisplayModified
        {
            get => _displayModified;
            set => SetProperty(ref _displayModified, value);
        }
    }
}
