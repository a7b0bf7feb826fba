namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// How the study (data set) names are offered: the label and the selection rules.
    /// </summary>
    internal class DataSetValsModel
    {
        public string DisplayName { get; set; }

        public bool IsBlankJobValidSelection { get; set; }

        public int MaximumNumberOfJobsToDisplay { get; set; }

        public bool RestrictSelectionToEnteredNames { get; set; }
    }
}
