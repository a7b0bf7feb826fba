/*
 * Tests that the sequence provider turns a new-sequence model into rows of QC, blank, standard and
 * unknown samples, in the order each bracket type asks for, and that it stops when vials or rows
 * run out. Each test builds a model with Model and changes a few options. Create writes the
 * processing method into the test folder and calls the composed ISequenceProvider. Rows turns the
 * result into short strings, so a whole sequence is checked in one assertion. The configured tray
 * is 2 x 5 (A1 to B5), which is why vial run-out shows at ten rows.
 */
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.Services.SequenceData;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence;
using Xunit;

namespace HomePage.Tests.Sequence
{
    public class SequenceProviderTests
    {
        /// <summary>
        /// Base file name "run" and sample ID "S" produce names like run01 and IDs like SA1 (the
        /// prefix followed by the vial). ProcessingMethod has the same base name, quan, as the file
        /// Create writes.
        /// </summary>
        private static NewSequenceModel Model(SequenceTestFiles files, BracketType bracket)
        {
            return new NewSequenceModel
            {
                DataPathName = files.Folder,
                BaseFileName = "run",
                BaseSampleId = "S",
                InitialVialPosition = "A1",
                SelectedTrayName = "Tray1",
                ProcessingMethod = Path.Combine(files.Folder, "quan"),
                CalibrationFile = Path.Combine(files.Folder, "cal"),
                SelectedBracketType = bracket
            };
        }

        /// <summary>
        /// Each row as "file type vial level", the file number only.
        /// </summary>
        private static string[] Rows(SequenceDataResult result)
        {
            // Substring(3) drops the three letters of "run", leaving the row number. TrimEnd
            // removes the trailing space a row has when it has no calibration level, so a blank
            // reads "03 Blank A3".
            return result.SequenceData.Samples
                .Select(s => $"{s.RawFileName.Substring(3)} {s.SampleType} {s.Vial} {s.CalibrationLevel}".TrimEnd())
                .ToArray();
        }

        /// <summary>
        /// firstVial is passed apart from the model's InitialVialPosition. In the wrapping case,
        /// rows start at A1 and stop before the vial reaches firstVial "A3".
        /// </summary>
        private static SequenceDataResult Create(SequenceTestFiles files, NewSequenceModel model, string firstVial = "A1")
        {
            // Written on every call, so repeated Create calls in one test reuse the same method.
            // Its levels L1, L2, QcLow and QcHigh appear in the rows.
            files.Write("quan.pmd", SequenceTestFiles.Method);
            return files.Get<ISequenceProvider>().CreateSequenceData(model, firstVial);
        }

        [Fact]
        public void GeneralSequenceHasQcsBlankAndRepeatedInjectionsOfEachSample()
        {
            using (var files = new SequenceTestFiles())
            {
                var model = Model(files, BracketType.Open);
                model.QualityAddQCs = true;
                model.QualityAddBlanks = true;
                model.NumSamples = 2;
                model.InjectionsPerSample = 2;

                var result = Create(files, model);

                // Trace: two QCs on A1 and A2, a blank on A3, then each of the 2 samples is
                // injected twice from one vial (A4, A4, A5, A5). File numbers run 01 to 07. QcLow
                // comes before QcHigh, although the method lists QcHigh first.
                Assert.Equal(new[] { "01 QC A1 QcLow", "02 QC A2 QcHigh", "03 Blank A3", "04 Unknown A4", "05 Unknown A4", "06 Unknown A5", "07 Unknown A5" }, Rows(result));
                var first = result.SequenceData.Samples[0];
                Assert.Equal(files.Folder, first.Path);
                Assert.Equal("run01", first.RawFileName);
                Assert.Equal("SA1", first.SampleId);
                // 5 is the autosampler's default injection volume, as configured by
                // SequenceTestFiles.
                Assert.Equal(5, first.InjectionVolume);
                // No row of this sequence carries the calibration file. In the unbracketed test
                // with standards, every row does.
                Assert.Equal(string.Empty, first.CalibrationFile);
                Assert.Equal(model.ProcessingMethod, first.ProcessingMethodFile);
                Assert.Equal("Tray1", result.SequenceData.Info.TrayConfiguration);
                Assert.Equal(SequenceDataError.None, result.SequenceDataError);

                // With a vial list, the same model produces only unknown rows, two injections on
                // each listed vial. The QC and blank flags are still set.
                model.IsVialSelectEmpty = false;
                model.VialPositions = new[] { "B2", "B4" };
                Assert.Equal(new[] { "01 Unknown B2", "02 Unknown B2", "03 Unknown B4", "04 Unknown B4" }, Rows(Create(files, model)));
            }
        }

        [Fact]
        public void NoBracketRepeatsCalibrationSetsOnTheSameVialsAndSplitsTheSamples()
        {
            using (var files = new SequenceTestFiles())
            {
                var model = Model(files, BracketType.None);
                model.CalibAddStandards = true;
                model.CalibAddBlanks = true;
                model.QualityAddQCs = true;
                model.CalibNumCalibSets = 2;
                model.NumSamples = 3;

                var result = Create(files, model);

                // Trace: a set is blank A1, L1 on A2, L2 on A3, blank A1 again; QCs on A4 and A5
                // follow only the first set. The 3 samples split 2 then 1 over the two sets. The
                // second set reuses vials A1 to A3. Unknowns continue from B1.
                Assert.Equal(new[]
                {
                    "01 Blank A1", "02 StdClbr A2 L1", "03 StdBracket A3 L2", "04 Blank A1", "05 QC A4 QcLow", "06 QC A5 QcHigh",
                    "07 Unknown B1", "08 Unknown B2",
                    "09 Blank A1", "10 StdClbr A2 L1", "11 StdBracket A3 L2", "12 Blank A1", "13 Unknown B3"
                }, Rows(result));
                Assert.All(result.SequenceData.Samples, s => Assert.Equal(model.CalibrationFile, s.CalibrationFile));
                // Blank rows get no sample ID; the standard gets the prefix and its vial, "SA2".
                Assert.Equal(string.Empty, result.SequenceData.Samples[0].SampleId);
                Assert.Equal("SA2", result.SequenceData.Samples[1].SampleId);
            }
        }

        [Fact]
        public void OpenBracketSplitsTheInjectionsPerLevelAroundAllSamples()
        {
            using (var files = new SequenceTestFiles())
            {
                var model = Model(files, BracketType.Open);
                model.CalibAddStandards = true;
                model.CalibInjectionsPerLevel = 3;
                model.ReuseVialPosition = false;
                model.NumSamples = 2;

                // With ReuseVialPosition off, each injection takes the next vial. The 3 injections
                // per level split 2 before the samples and 1 after, so L1 and L2 each appear
                // twice, then the unknowns, then once more.
                Assert.Equal(new[]
                {
                    "01 StdBracketStart A1 L1", "02 StdBracketStart A2 L1", "03 StdBracketStart A3 L2", "04 StdBracketStart A4 L2",
                    "05 Unknown A5", "06 Unknown B1", "07 StdBracketStart B2 L1", "08 StdBracketStart B3 L2"
                }, Rows(Create(files, model)));

                // With one injection per level, all standards come before the samples and none
                // follow them.
                model.CalibInjectionsPerLevel = 1;
                Assert.Equal(new[] { "01 StdBracketStart A1 L1", "02 StdBracketStart A2 L2", "03 Unknown A3", "04 Unknown A4" }, Rows(Create(files, model)));
            }
        }

        [Fact]
        public void OverlappedBracketsShareTheirStandardsAndEndWithAClosingSet()
        {
            using (var files = new SequenceTestFiles())
            {
                var model = Model(files, BracketType.Overlapped);
                model.CalibAddStandards = true;
                model.CalibNumBrackets = 2;
                model.NumSamples = 3;
                model.QualityAddQCs = true;
                model.QualityAddBlanks = true;
                model.QualityAddQcSetting = AddQcSettingType.AfterEveryCalibration;

                // Trace: each of the 2 brackets opens with L1 and L2, the two QCs and a blank,
                // always on A1 to A5. The 3 unknowns take B1 to B3, split 2 then 1. A final L1 and
                // L2 pair closes the sequence, without QCs or a blank.
                Assert.Equal(new[]
                {
                    "01 StdBracketStart A1 L1", "02 StdBracketStart A2 L2", "03 QC A3 QcLow", "04 QC A4 QcHigh", "05 Blank A5",
                    "06 Unknown B1", "07 Unknown B2",
                    "08 StdBracketStart A1 L1", "09 StdBracketStart A2 L2", "10 QC A3 QcLow", "11 QC A4 QcHigh", "12 Blank A5",
                    "13 Unknown B3",
                    "14 StdBracketStart A1 L1", "15 StdBracketStart A2 L2"
                }, Rows(Create(files, model)));
            }
        }

        [Fact]
        public void NonOverlappedBracketsCloseEachBracketWithItsOwnStandards()
        {
            using (var files = new SequenceTestFiles())
            {
                var model = Model(files, BracketType.NonOverlapped);
                model.CalibAddStandards = true;
                model.CalibAddBlanks = true;
                model.CalibNumBrackets = 2;
                model.NumSamples = 2;

                // Trace: each bracket is blank, L1 and L2 start standards, blank, one unknown,
                // then blank, L1 and L2 end standards, blank: 9 rows per bracket, 18 in all.
                // Blanks stay on A1 and standards on A2 and A3, while the unknowns move to A4 and
                // then A5.
                Assert.Equal(new[]
                {
                    "01 Blank A1", "02 StdBracketStart A2 L1", "03 StdBracketStart A3 L2", "04 Blank A1", "05 Unknown A4",
                    "06 Blank A1", "07 StdBracketEnd A2 L1", "08 StdBracketEnd A3 L2", "09 Blank A1",
                    "10 Blank A1", "11 StdBracketStart A2 L1", "12 StdBracketStart A3 L2", "13 Blank A1", "14 Unknown A5",
                    "15 Blank A1", "16 StdBracketEnd A2 L1", "17 StdBracketEnd A3 L2", "18 Blank A1"
                }, Rows(Create(files, model)));
            }
        }

        [Fact]
        public void SequenceStopsWhenTheVialsRunOutOrAtTheRowLimit()
        {
            using (var files = new SequenceTestFiles())
            {
                var model = Model(files, BracketType.Open);
                model.ReuseVialPosition = false;
                model.NumSamples = 12;

                // 12 samples without reuse need 12 vials, but the tray has 10, so the sequence
                // holds 10 rows and reports the vial warning.
                var full = Create(files, model);
                Assert.Equal(10, full.SequenceData.Samples.Count);
                Assert.Equal(SequenceDataError.MaximumVialWarning, full.SequenceDataError);

                var wrapping = Model(files, BracketType.Open);
                wrapping.ReuseVialPosition = false;
                wrapping.NumSamples = 5;
                // Starting the count at A3 with the model still on A1: rows take A1 and A2 and
                // stop before A3, well short of 5 samples.
                var wrapped = Create(files, wrapping, "A3");
                Assert.Equal(new[] { "01 Unknown A1", "02 Unknown A2" }, Rows(wrapped));
                Assert.Equal(SequenceDataError.MaximumVialWarning, wrapped.SequenceDataError);

                // One listed vial is reused for every injection, so vials never run out. The
                // 4000-row cap stops the sequence and sets the row error.
                model.IsVialSelectEmpty = false;
                model.VialPositions = new[] { "A1" };
                model.InjectionsPerSample = 4001;
                var limited = Create(files, model);
                Assert.Equal(4000, limited.SequenceData.Samples.Count);
                Assert.Equal(SequenceDataError.MaximumRowError, limited.SequenceDataError);
            }
        }
    }
}
