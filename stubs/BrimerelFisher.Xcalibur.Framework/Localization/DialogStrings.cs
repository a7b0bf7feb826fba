// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the dialog.
    /// </summary>
    public static class DialogStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(DialogStrings).FullName, typeof(DialogStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string ExperimentSettingsDialogTitle => Get(nameof(ExperimentSettingsDialogTitle));

        public static string GatesheadDisplayName => Get(nameof(GatesheadDisplayName));

        public static string GeneralMessageBoxTitle => Get(nameof(GeneralMessageBoxTitle));

        public static string GhCardDisplayName => Get(nameof(GhCardDisplayName));

        public static string GhCardError => Get(nameof(GhCardError));

        public static string GhCardInsertedChildPrompt => Get(nameof(GhCardInsertedChildPrompt));

        public static string GhCardInsertedIgnorePrompt => Get(nameof(GhCardInsertedIgnorePrompt));

        public static string GhCardInsertedOptimizePrompt => Get(nameof(GhCardInsertedOptimizePrompt));

        public static string GhCardLCStabilization => Get(nameof(GhCardLCStabilization));

        public static string GhCardMSStabilization => Get(nameof(GhCardMSStabilization));

        public static string GhCardNeedForMethod => Get(nameof(GhCardNeedForMethod));

        public static string GhCardOptimization => Get(nameof(GhCardOptimization));

        public static string GhCardOptimizationComplete => Get(nameof(GhCardOptimizationComplete));

        public static string GhCardPosition1 => Get(nameof(GhCardPosition1));

        public static string GhCardPosition2 => Get(nameof(GhCardPosition2));

        public static string GhCardTimedOut => Get(nameof(GhCardTimedOut));

        public static string GhSequenceExportNoNanoCartPosition => Get(nameof(GhSequenceExportNoNanoCartPosition));

        public static string InstrumentInUseDialogTitle => Get(nameof(InstrumentInUseDialogTitle));

        public static string PasteMessage => Get(nameof(PasteMessage));

        public static string PasteSingleMessage => Get(nameof(PasteSingleMessage));

        public static string SampleInfoDialogTitle => Get(nameof(SampleInfoDialogTitle));

        public static string SequenceDeleteRowMessage => Get(nameof(SequenceDeleteRowMessage));

        public static string SequenceDeleteSingleRowMessage => Get(nameof(SequenceDeleteSingleRowMessage));

        public static string SequenceInsertRowEnd => Get(nameof(SequenceInsertRowEnd));

        public static string SequenceInsertRowMiddle => Get(nameof(SequenceInsertRowMiddle));

        public static string SequenceSaveChangesMessage => Get(nameof(SequenceSaveChangesMessage));

        public static string ShowStudyNameBlankStudyItem => Get(nameof(ShowStudyNameBlankStudyItem));

        public static string ShowStudyNameDialogLabel => Get(nameof(ShowStudyNameDialogLabel));

        public static string ShowStudyNameDialogTitle => Get(nameof(ShowStudyNameDialogTitle));

        public static string TraySelectDialogTitle => Get(nameof(TraySelectDialogTitle));

        public static string UserLabelsDialogTitle => Get(nameof(UserLabelsDialogTitle));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
