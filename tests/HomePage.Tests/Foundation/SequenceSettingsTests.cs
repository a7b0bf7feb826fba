/*
 * Checks how batch reprocess settings turn into data reprocess switches and audit entries, and
 * which data processing options count as processing. The tests show that a checked step is
 * switched on only while the group it belongs to is also checked.
 */
using System.Linq;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using Xunit;

namespace HomePage.Tests.Foundation
{
    public class SequenceSettingsTests
    {
        [Fact]
        public void ReprocessStepsRunOnlyUnderTheirCheckedGroup()
        {
            // UseQuanChecked is left at its default, and the quan output below is on until the
            // test sets it false, while the qual steps stay off because UseQualChecked is false.
            var settings = new BatchReprocessSettings
            {
                StartRowNumber = 5,
                EndRowNumber = 12,
                UseQualChecked = false,
                IsQualLibrarySearchChecked = true,
                UseReportsChecked = true,
                IsPrintSampleReportsChecked = true,
                IsAdvOptReplaceSampleInfoChecked = true
            };

            var reprocess = settings.ToDataReprocessSettings();

            Assert.Equal(5, reprocess.StartRowNumber);
            Assert.Equal(12, reprocess.EndRowNumber);
            Assert.True(reprocess.QuanPeakDetectOn);
            Assert.False(reprocess.QualPeakDetectOn);
            Assert.False(reprocess.QualLibrarySearchOn);
            Assert.True(reprocess.SampleReportsOn);
            Assert.True(reprocess.ReplaceSampleInfoOn);

            // Replacing sample info follows the quan group here, so unchecking quan turns it off
            // even though its own box stays checked.
            settings.UseQuanChecked = false;
            Assert.False(settings.ToDataReprocessSettings().ReplaceSampleInfoOn);
        }

        [Fact]
        public void AuditEntriesListTheRowsAndEveryOption()
        {
            var settings = new BatchReprocessSettings { StartRowNumber = 5, EndRowNumber = 12 };
            var items = settings.ToAuditHistoryItems();

            Assert.Equal("Process Rows", items[0].Item);
            Assert.Equal("5-12", items[0].Value);
            // The list holds fifteen entries in all, with the row span first.
            Assert.Equal(15, items.Length);
            Assert.Equal("Yes", items.Single(i => i.Item == "Quan Processing").Value);
            Assert.Equal("No", items.Single(i => i.Item == "Calibration").Value);

            // When the start and end rows match, the span is written as one number.
            settings.EndRowNumber = 5;
            Assert.Equal("5", settings.ToAuditHistoryItems()[0].Value);
        }

        [Fact]
        public void ProcessingCountsOnlyQuanQualAndPrograms()
        {
            // Reports and the quantitative summary alone do not count as processing, while
            // programs do.
            Assert.False(new DataProcessSettings { IsReportsChecked = true, IsQuantitativeSummaryChecked = true }.AnyProcessingChecked);
            Assert.True(new DataProcessSettings { IsProgramsChecked = true }.AnyProcessingChecked);
        }
    }
}
