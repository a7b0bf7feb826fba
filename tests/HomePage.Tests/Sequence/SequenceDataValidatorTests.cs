/*
 * Tests the sequence-data validator. Validate takes a 1-based, inclusive row range and returns a
 * ValidationError. Its message holds a title naming the first failing row in the range, then every
 * problem on that row, and it also carries a CalibrationFileError flag. Rows point at real files
 * in a scratch folder, and a fixed function supplies the allowed levels. Messages are compared as
 * trimmed, non-empty lines, so line endings and padding in the resource strings do not matter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using Xunit;

namespace HomePage.Tests.Sequence
{
    public class SequenceDataValidatorTests
    {
        /// <summary>
        /// This function is handed to the validator as the source of allowed levels. QC samples may
        /// use QcLow or QcHigh, and every other type L1 or L2, whatever method name is passed in.
        /// </summary>
        private static readonly Func<string, SampleType, IList<string>> Levels =
            (method, type) => type == SampleType.QC ? new[] { "QcLow", "QcHigh" } : new[] { "L1", "L2" };

        /// <summary>
        /// RowNumber is 0-based, while the validator's titles are 1-based: index 0 is reported as
        /// row 1.
        /// </summary>
        private static ISequenceData Sequence(params SampleInformation[] samples)
        {
            var sequence = SequenceFactory.Instance.CreateSequenceData();
            for (var i = 0; i < samples.Length; i++)
            {
                samples[i].RowNumber = i;
                sequence.Samples.Add(samples[i]);
            }

            return sequence;
        }

        /// <summary>
        /// Each call rewrites inst.meth and quan.pmd and stores their paths without the extension,
        /// the form the validator expects. No Path is set, so a plain row always carries the
        /// no-path error.
        /// </summary>
        private static SampleInformation Row(SequenceTestFiles files, SampleType type = SampleType.Unknown, string level = "")
        {
            return new SampleInformation
            {
                SampleType = type,
                CalibrationLevel = level,
                RawFileName = "run01",
                InstrumentMethodFile = files.Write("inst.meth", string.Empty).Replace(".meth", string.Empty),
                ProcessingMethodFile = files.Write("quan.pmd", SequenceTestFiles.Method).Replace(".pmd", string.Empty),
                CalibrationFile = Path.Combine(files.Folder, "cal"),
                Vial = "A1",
                InjectionVolume = 5
            };
        }

        /// <summary>
        /// The non-empty lines of the message.
        /// </summary>
        private static string[] Messages(ValidationError error)
        {
            // Splitting on '\n' and then trimming also removes any '\r', so both kinds of line
            // ending give the same lines.
            return error.ErrorMessage.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
        }

        private static Task<ValidationError> Validate(SequenceTestFiles files, ISequenceData sequence, int start, int end, bool reprocess = false)
        {
            // Every test shares these arguments except the range and reprocess. "Tray1" is the
            // tray against which vial positions are judged.
            return files.Get<ISequenceDataValidator>().Validate(sequence, start, end, true, Levels, true, "Tray1", true, true, false, reprocess);
        }

        [Fact]
        public async Task RowChecksReportEveryProblemOfTheFirstFailingRowOfTheRange()
        {
            using (var files = new SequenceTestFiles())
            {
                // The first row breaks seven rules, so one run shows all of their messages in the
                // order they are reported.
                var first = Row(files);
                first.Path = "data/day1";
                first.RawFileName = "bad|name";
                first.InstrumentMethodFile = string.Empty;
                first.ProcessingMethodFile = Path.Combine(files.Folder, "missing");
                first.CalibrationFile = string.Empty;
                first.Vial = "Z9";
                first.InjectionVolume = 500;
                // The second row also fails: it is a QC sample with a calibration level and a
                // 201-character raw name. Over the range 1 to 3, only the first failing row is
                // reported.
                var second = Row(files, SampleType.QC, "L1");
                second.RawFileName = new string('r', 201);
                second.InstrumentMethodFile = Path.Combine(files.Folder, "missing");
                var sequence = Sequence(first, second, Row(files));

                // The injection-volume error carries the bad value 500 and the limits 1 and 100.
                // The vial error carries Z9 and A1.
                Assert.Equal(new[]
                {
                    string.Format(ErrorStrings.SequenceDataErrorTitle, 1),
                    string.Format(ErrorStrings.SequenceDataLocalPathError, @"data\day1"),
                    string.Format(ErrorStrings.SequenceDataRawFileNameInvalidError, "bad|name"),
                    ErrorStrings.SequenceDataNoInstrumentMethodFileError,
                    ErrorStrings.SequenceDataProcessingMethodFileNotExistsError,
                    ErrorStrings.SequenceDataNoCalibrationFileError,
                    string.Format(ErrorStrings.SequenceDataVialPositionError, "Z9", "A1"),
                    string.Format(ErrorStrings.SequenceDataInjectionVolumeError, 500, 1, 100)
                }, Messages(await Validate(files, sequence, 1, 3)));
                // Validation rewrites the row's Path in place, turning "/" into "\", so the caller
                // sees the edited value afterwards.
                Assert.Equal(@"data\day1", first.Path);

                // Starting at row 2 skips row 1. Row 2 has no Path, and L1 is not a QC level, so
                // it gets the no-path and QC-level errors.
                Assert.Equal(new[]
                {
                    string.Format(ErrorStrings.SequenceDataErrorTitle, 2),
                    ErrorStrings.SequenceDataNoPathError,
                    ErrorStrings.SequenceDataFileNameTooLongError,
                    ErrorStrings.SequenceDataNoInstrumentMethodFileNotExistsError,
                    ErrorStrings.SequenceDataQCLevelInvalidError.Trim()
                }, Messages(await Validate(files, sequence, 2, 3)));

                // A range that runs past the last row gives an empty message and no calibration
                // flag, even though row 3 has no path.
                var outside = await Validate(files, sequence, 3, 4);
                Assert.Equal(string.Empty, outside.ErrorMessage);
                Assert.False(outside.CalibrationFileError);
                // Argument faults come out through the task: a null sequence gives
                // ArgumentNullException and a sequence with no rows gives ArgumentException.
                await Assert.ThrowsAsync<ArgumentNullException>(() => Validate(files, null, 1, 1));
                await Assert.ThrowsAsync<ArgumentException>(() => Validate(files, Sequence(), 1, 1));

                var validator = files.Get<ISequenceDataValidator>();
                // A good vial gives an empty string. C1 fails when the tray is null.
                Assert.Equal(string.Empty, validator.ValidateVialPosition("B5", "Tray1"));
                Assert.Contains(string.Format(ErrorStrings.SequenceDataVialPositionError, "C1", "A1"), validator.ValidateVialPosition("C1", null));
            }
        }

        [Fact]
        public async Task LevelsMustBeLevelsOfTheProcessingMethodAndUnknownsHaveNone()
        {
            using (var files = new SequenceTestFiles())
            {
                var sequence = Sequence(Row(files), Row(files, SampleType.StdBracket, "L9"), Row(files, SampleType.QC, "QcLow"), Row(files, SampleType.StdClbr, "L2"));
                // Skip(2) drops the title and the no-path line that every row here has, which
                // leaves only level problems. Result blocks on the task.
                string[] Check(int row) => Messages(Validate(files, sequence, row, row).Result).Skip(2).ToArray();

                Assert.Equal(new[] { ErrorStrings.SequenceDataLevelInvalidError.Trim() }, Check(1));
                // L9 is not among L1 and L2, so the bracket standard fails. QcLow for a QC and L2
                // for a calibration standard pass.
                Assert.Equal(new[] { ErrorStrings.SequenceDataInvalidCalibrationLevelError.Trim() }, Check(2));
                Assert.Empty(Check(3));
                Assert.Empty(Check(4));
                // With the fourth and ninth arguments false, the level errors disappear. Only one
                // no-path line is reported for rows 1 and 2 together, because only the first
                // failing row counts.
                var withoutQuantitation = await files.Get<ISequenceDataValidator>().Validate(sequence, 1, 2, false, Levels, true, "Tray1", true, false, false);
                Assert.Equal(new[] { ErrorStrings.SequenceDataNoPathError }, Messages(withoutQuantitation).Skip(1).ToArray());
            }
        }

        [Fact]
        public async Task ReprocessNeedsTheRawFileButNoFolderOrInstrumentMethod()
        {
            using (var files = new SequenceTestFiles())
            {
                // This bracket standard has no path, no instrument method and no raw file on disk.
                // In reprocess mode only the missing run01.raw is reported.
                var row = Row(files, SampleType.StdBracket, "L1");
                row.InstrumentMethodFile = string.Empty;
                var sequence = Sequence(row);

                var error = await Validate(files, sequence, 1, 1, true);
                Assert.Equal(new[] { string.Format(ErrorStrings.SequenceDataRawFileNotFoundError, "run01.raw") }, Messages(error).Skip(1).ToArray());
                // The flag stays set until cal.xcal exists, so the calibration file is looked for
                // as its name plus .xcal.
                Assert.True(error.CalibrationFileError);

                files.Write("cal.xcal", string.Empty);
                Assert.False((await Validate(files, sequence, 1, 1, true)).CalibrationFileError);
            }
        }
    }
}
