/*
 * Checks the new-sequence validator against real files in a scratch folder. Validate gathers one
 * line per broken rule about the data folder, the instrument method, the processing method and the
 * calibration file. ValidateSaveAsDefault looks only at the base file name and reports only the
 * first rule it breaks. Each test gets its validator and folder from one SequenceTestFiles
 * instance and compares whole messages, so the wording, the order of the lines and the trailing
 * newline all count.
 */
using System;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Localization;
using Xunit;

namespace HomePage.Tests.Sequence
{
    public class NewSequenceValidatorTests
    {
        /// <summary>
        /// Builds the expected message shape by putting Environment.NewLine after every line, the
        /// last one too. So Lines("a", "b") gives "a" newline "b" newline, and a call with no lines
        /// gives an empty string.
        /// </summary>
        private static string Lines(params string[] lines)
        {
            return string.Concat(lines.Select(line => line + Environment.NewLine));
        }

        [Fact]
        public void NewSequenceNeedsExistingFolderInstrumentMethodAndCalibrationFileName()
        {
            using (var files = new SequenceTestFiles())
            {
                var validator = files.Get<INewSequenceValidator>();
                // An empty inst.meth is enough to pass the instrument-method check. The processing
                // method must hold the shared sample method, because calibration and QC levels are
                // read from it.
                files.Write("inst.meth", string.Empty);
                files.Write("quan.pmd", SequenceTestFiles.Method);
                // Method paths are given without an extension, and the validator adds .meth and
                // .pmd. The file cal is never written, yet the model passes, so only the
                // calibration file's folder has to exist.
                var model = new NewSequenceModel
                {
                    DataPathName = files.Folder,
                    InstrumentMethod = Path.Combine(files.Folder, "inst"),
                    ProcessingMethod = Path.Combine(files.Folder, "quan"),
                    CalibAddStandards = true,
                    QualityAddQCs = true,
                    SelectedBracketType = BracketType.None,
                    CalibrationFile = Path.Combine(files.Folder, "cal")
                };
                Assert.Equal(string.Empty, validator.Validate(model));

                // Three faults at once come back in a fixed order: folder, instrument method,
                // calibration. The instrument path in its message carries the added .meth. A
                // calibration file that names an existing folder gets the plain calibration-file
                // error.
                var missing = Path.Combine(files.Folder, "missing");
                model.DataPathName = missing;
                model.InstrumentMethod = missing;
                model.CalibrationFile = files.Folder;
                Assert.Equal(Lines(
                    string.Format(ErrorStrings.NewSequencePathNotExistError, missing),
                    string.Format(ErrorStrings.NewSequenceInstrumentMethodNotExistError, missing + ".meth"),
                    ErrorStrings.NewSequenceCalibrationFileError), validator.Validate(model));

                // EndsWith is used because the folder and instrument faults are still reported
                // ahead of the calibration line. A bare name and a path into a folder that does
                // not exist both count as a missing calibration directory.
                model.CalibrationFile = "cal";
                Assert.EndsWith(Lines(ErrorStrings.NewSequenceCalibrationDirectoryNotExistError), validator.Validate(model));
                model.CalibrationFile = Path.Combine(missing, "cal");
                Assert.EndsWith(Lines(ErrorStrings.NewSequenceCalibrationDirectoryNotExistError), validator.Validate(model));
                // With an open bracket the calibration directory is no longer reported.
                model.SelectedBracketType = BracketType.Open;
                Assert.DoesNotContain(ErrorStrings.NewSequenceCalibrationDirectoryNotExistError, validator.Validate(model));
                // A null model gives an empty message instead of an exception.
                Assert.Equal(string.Empty, validator.Validate(null));
            }
        }

        [Fact]
        public void ProcessingMethodMustExistReadAndHoldTheLevelsTheSequenceAdds()
        {
            using (var files = new SequenceTestFiles())
            {
                var validator = files.Get<INewSequenceValidator>();
                // Adding standards and adding QCs each need a processing method, and each reports
                // its own error. The format argument is just ".pmd", which shows the file name is
                // built as ProcessingMethod + ".pmd" even when ProcessingMethod is null.
                var model = new NewSequenceModel { CalibAddStandards = true, QualityAddQCs = true };
                Assert.Equal(Lines(
                    string.Format(ErrorStrings.NewSequenceNoProcessingMethodForCalibrationError, ".pmd"),
                    string.Format(ErrorStrings.NewSequenceNoProcessingMethodForQualityError, ".pmd")), validator.Validate(model));

                // Once a name is set, the checks run in stages and only the first failing one is
                // reported: the file is missing, then the content cannot be read, then the levels
                // are missing.
                model.ProcessingMethod = Path.Combine(files.Folder, "quan");
                var fileName = model.ProcessingMethod + ".pmd";
                Assert.Equal(Lines(string.Format(ErrorStrings.NewSequenceProcessingMethodNotExistError, fileName)), validator.Validate(model));

                files.Write("quan.pmd", "not a method");
                Assert.Equal(Lines(string.Format(ErrorStrings.NewSequenceProcessingMethodInvalidError, fileName)), validator.Validate(model));

                // This JSON parses, but its single bare component supplies neither calibration nor
                // QC levels, so both requested kinds fail.
                files.Write("quan.pmd", @"{ ""Components"": [ { ""Name"": ""Internal"" } ] }");
                Assert.Equal(Lines(
                    string.Format(ErrorStrings.NewSequenceProcessingMethodNoCalibrationError, fileName),
                    string.Format(ErrorStrings.NewSequenceProcessingMethodNoQualityError, fileName)), validator.Validate(model));

                // With neither kind added, the level checks drop out and the same method passes.
                model.CalibAddStandards = false;
                model.QualityAddQCs = false;
                Assert.Equal(string.Empty, validator.Validate(model));
            }
        }

        [Fact]
        public void DefaultBaseNameReportsOnlyTheFirstBrokenRule()
        {
            using (var files = new SequenceTestFiles())
            {
                var validator = files.Get<INewSequenceValidator>();
                // Only BaseFileName is set, and a valid name still passes, so the empty folders
                // and methods are not checked here.
                string Check(string baseName) => validator.ValidateSaveAsDefault(new NewSequenceModel { BaseFileName = baseName });

                // A single .raw extension is allowed, and a blank name passes.
                Assert.Equal(string.Empty, Check("run01.raw"));
                Assert.Equal(string.Empty, Check(" "));
                // Each of these names breaks more than one rule yet gets a single line. The two
                // names with a backslash get different errors, so the backslash alone does not
                // decide which line appears.
                Assert.Equal(Lines(ErrorStrings.NewSequenceBaseFileNameCarriageError), Check(@"data\run 1"));
                Assert.Equal(Lines(ErrorStrings.NewSequenceBaseFileNameSpaceError), Check("my run.1"));
                // For two periods the message shows the name without its extension: "run.1.raw" is
                // reported as "run.1".
                Assert.Equal(Lines(string.Format(ErrorStrings.NewSequenceBaseFileNamePeriodError, "run.1")), Check("run.1.raw"));
                Assert.Equal(Lines(ErrorStrings.NewSequenceBaseFileNameInvalidError), Check("run?"));
                Assert.Equal(Lines(ErrorStrings.NewSequenceBaseFileNameInvalidError), Check(@"data\day1"));
            }
        }
    }
}
