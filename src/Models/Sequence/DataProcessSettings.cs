/*
 * Records a sequence processing run: the original and working sequence files, the row range, the
 * raw file, and which processing and reporting steps are checked.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models.Sequence
{
    internal class DataProcessSettings
    {
        #region Public Properties

        public string OriginalSequenceFileName { get; set; }

        public string WorkingSequenceFileName { get; set; }

        public int CurrentRowNumber { get; set; }

        public int EndRowNumber { get; set; }

        public bool IsQuantitativeSummaryChecked { get; set; }

        public bool IsProgramsChecked { get; set; }

        public bool IsQualitativeProcessChecked { get; set; }

        public bool IsQuantitativeProcessChecked { get; set; }

        public bool IsReportsChecked { get; set; }

        public string RawFileNameFull { get; set; }

        public bool AnyProcessingChecked
        {
            get
            {
                // Only the three processing steps count; reports or quantitative summary checked
                // on their own leave this false.
                return IsQuantitativeProcessChecked || IsQualitativeProcessChecked || IsProgramsChecked;
            }
        }

        #endregion
    }
}
