namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// How the study (data set) names are offered: the label and the selection rules.
    /// </summary>
    internal class DataSetValsModel
    {
        /// <summary>
        /// What a data set is called in the dialog and the title; "Study" unless the registry names it.
        /// </summary>
        public string DisplayName { get; set; } = "Study";

        public bool IsBlankJobValidSelection { get; set; }

        /// <summary>
        /// How many names the dialog offers at most; 10 unless the registry says otherwise.
        /// </summary>
        public int MaximumNumberOfJobsToDisplay { get; set; } = 10;

        public bool RestrictSelectionToEnteredNames { get; set; }
    }
}
