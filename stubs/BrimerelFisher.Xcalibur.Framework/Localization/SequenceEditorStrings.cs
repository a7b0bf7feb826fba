// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the sequence editor.
    /// </summary>
    public static class SequenceEditorStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(SequenceEditorStrings).FullName, typeof(SequenceEditorStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string AutoEditHistoryChangeType => Get(nameof(AutoEditHistoryChangeType));

        public static string EditChangeType => Get(nameof(EditChangeType));

        public static string FileDownRowsString => Get(nameof(FileDownRowsString));

        public static string FillDownEventComment => Get(nameof(FillDownEventComment));

        public static string FillDownEventName => Get(nameof(FillDownEventName));

        public static string FillDownHistoryItemChanged => Get(nameof(FillDownHistoryItemChanged));

        public static string FillDownHistoryItemChangedAuto => Get(nameof(FillDownHistoryItemChangedAuto));

        public static string FillDownHistoryNewValue => Get(nameof(FillDownHistoryNewValue));

        public static string FillDownHistoryOldValue => Get(nameof(FillDownHistoryOldValue));

        public static string PasteMultipleRowEventName => Get(nameof(PasteMultipleRowEventName));

        public static string PasteSingleRowEventName => Get(nameof(PasteSingleRowEventName));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
