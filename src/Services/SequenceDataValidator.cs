/*
 * Checks a range of sequence rows and returns the first problem found as localized text, together
 * with a flag telling whether a calibration file is missing. Validate guards its arguments and
 * runs ValidateSequenceRows on a worker thread. That method picks rows by their 0-based RowNumber
 * and calls the per-field checks in a fixed order, each returning an empty string when its field
 * is fine. checkReprocess changes several checks: blank paths and instrument methods are accepted,
 * and the raw file must exist and open. The checks read the file system, and ValidatePath creates
 * a data directory that does not exist yet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [Export(typeof(ISequenceDataValidator))]
    internal class SequenceDataValidator : ISequenceDataValidator
    {
        /// <summary>
        /// Upper bound on the combined path and raw file name, measured without the .raw extension.
        /// </summary>
        private const int MaximumFilePathLength = 200;

        private readonly IAutosamplerProvider _autosamplerProvider;

        private readonly IRawFileProvider _rawFileProvider;

        [ImportingConstructor]
        public SequenceDataValidator(IAutosamplerProvider autosamplerProvider, IRawFileProvider rawFileProvider)
        {
            _autosamplerProvider = autosamplerProvider;
            _rawFileProvider = rawFileProvider;
        }

        public async Task<ValidationError> Validate(ISequenceData sequenceData, int startRowNumber, int endRowNumber, bool useQuantitativeProcess, Func<string, SampleType, IList<string>> getLevels, bool? autosamplerInUse, string trayName, bool checkProcessingFile, bool checkCalibrationFile, bool checkQuantitationSummary, bool checkReprocess)
        {
            // Because the method is async, these exceptions are stored in the returned task and
            // surface when it is awaited.
            if (sequenceData == null)
            {
                throw new ArgumentNullException("sequenceData", "Sequence data object cannot be NULL.");
            }

            if (sequenceData.Samples == null || sequenceData.Samples.Count == 0)
            {
                throw new ArgumentException("There is no sample data.");
            }

            // The row checks do blocking file I/O, so they run on a thread-pool thread.
            return await Task.Run(() => ValidateSequenceRows(sequenceData, startRowNumber, endRowNumber, useQuantitativeProcess, getLevels, autosamplerInUse, trayName, checkProcessingFile, checkCalibrationFile, checkQuantitationSummary, checkReprocess));
        }

        private bool CalibrationFileMissing(string calibrationFile)
        {
            // Only existence with .xcal appended is tested; the result feeds the
            // missing-calibration flag, not the error text.
            return !File.Exists(calibrationFile + ".xcal");
        }

        private string ValidateCalibrationFile(string calibrationFile)
        {
            StringBuilder validateResult = new StringBuilder();
            // Only a blank name is an error here; whether the file exists is left to
            // CalibrationFileMissing.
            if (string.IsNullOrWhiteSpace(calibrationFile))
            {
                validateResult.AppendLine(ErrorStrings.SequenceDataNoCalibrationFileError);
            }

            return validateResult.ToString();
        }
        private string ValidateInjectionVolume(double injectionVolume, LocalLimits localLimits)
        {
            StringBuilder validateResult = new StringBuilder();
            // Without limits from the autosampler no volume is rejected.
            if (localLimits == null)
            {
                return validateResult.ToString();
            }

            // Bounds are inclusive: with limits 0.1 to 100, a volume of 100 passes and 100.5
            // fails.
            if (injectionVolume < localLimits.LowerLimit || injectionVolume > localLimits.UpperLimit)
            {
                return validateResult.AppendLine(string.Format(ErrorStrings.SequenceDataInjectionVolumeError, injectionVolume, localLimits.LowerLimit, localLimits.UpperLimit)).ToString();
            }

            return validateResult.ToString();
        }

        private string ValidateInstrumentMethodFile(string instrumentMethodFile, bool checkReprocess)
        {
            StringBuilder validateResult = new StringBuilder();

            // Reprocessing needs no instrument method, so nothing is checked.
            if (checkReprocess)
            {
                return validateResult.ToString();
            }

            if (string.IsNullOrWhiteSpace(instrumentMethodFile))
            {
                validateResult.AppendLine(ErrorStrings.SequenceDataNoInstrumentMethodFileError);
            }
            else if (!File.Exists(instrumentMethodFile + ".meth"))
            {
                validateResult.AppendLine(ErrorStrings.SequenceDataNoInstrumentMethodFileNotExistsError);
            }

            return validateResult.ToString();
        }

        private string ValidatePath(string path, bool checkReprocess)
        {
            StringBuilder validateResult = new StringBuilder();

            if (string.IsNullOrWhiteSpace(path))
            {
                // A blank path is an error only when not reprocessing.
                if (!checkReprocess)
                {
                    validateResult.AppendLine(ErrorStrings.SequenceDataNoPathError);
                }

                return validateResult.ToString();
            }

            // The message format depends on the mode, but the root test is the same for both.
            string pathErrFormat = checkReprocess ? ErrorStrings.SequenceDataInvalidPathError : ErrorStrings.SequenceDataLocalPathError;
            try
            {
                string pathRoot = Path.GetPathRoot(path);
                // Only drive-rooted paths pass. C:\Data has root C:\ and is accepted. A UNC path
                // such as \\host\share has a root starting with two backslashes, and a relative
                // Data\Run has an empty root, so both fail. An exception from Path.GetPathRoot on
                // a malformed path is reported the same way.
                if (pathRoot.StartsWith("\\\\") || string.IsNullOrWhiteSpace(pathRoot))
                {
                    validateResult.AppendLine(string.Format(pathErrFormat, path));
                    return validateResult.ToString();
                }
            }
            catch (Exception)
            {
                validateResult.AppendLine(string.Format(pathErrFormat, path));
                return validateResult.ToString();
            }

            // An existing directory passes; otherwise it is created here, and any failure to
            // create it is reported as an invalid path.
            if (Directory.Exists(path))
            {
                return validateResult.ToString();
            }

            try
            {
                if (Directory.CreateDirectory(path).Exists)
                {
                    return validateResult.ToString();
                }

                validateResult.AppendLine(string.Format(ErrorStrings.SequenceDataInvalidPathError, path));
                return validateResult.ToString();
            }
            catch (Exception)
            {
                validateResult.AppendLine(string.Format(ErrorStrings.SequenceDataInvalidPathError, path));
                return validateResult.ToString();
            }
        }

        private string ValidateProcessingMethodFile(string processingMethodFile)
        {
            StringBuilder validateResult = new StringBuilder();
            if (string.IsNullOrWhiteSpace(processingMethodFile))
            {
                validateResult.AppendLine(ErrorStrings.SequenceDataNoProcessingMethodFileError);
            }
            else if (!File.Exists(processingMethodFile + ".pmd"))
            {
                validateResult.AppendLine(ErrorStrings.SequenceDataProcessingMethodFileNotExistsError);
            }

            return validateResult.ToString();
        }

        private string ValidateQuantitationSummary(IList<SampleInformation> sequenceDataSamples)
        {
            // Counts methods over every sample in the sequence, not just the validated range, and
            // requires exactly one; a null method counts as a value of its own, so null mixed with
            // one file fails.
            var distinctProcessingMethodsFiles = sequenceDataSamples.Select(x => x.ProcessingMethodFile).Distinct().Count();
            return distinctProcessingMethodsFiles != 1 ? ErrorStrings.SequenceDataQuanSummaryError : string.Empty;
        }

        private string ValidateRawFileExist(string path, string rawFileName)
        {
            StringBuilder validateResult = new StringBuilder();
            validateResult.Append(ValidateRawFile(path, rawFileName));
            // Name checks come first and end the check on failure.
            if (!string.IsNullOrEmpty(validateResult.ToString()))
            {
                return validateResult.ToString();
            }
            // The file is looked for as the name plus .raw, under path when one is given.
            string rawFileNameFull = rawFileName + ".raw";
            if (!string.IsNullOrWhiteSpace(path))
            {
                rawFileNameFull = Path.Combine(path, rawFileNameFull);
            }

            if (!File.Exists(rawFileNameFull))
            {
                validateResult.AppendLine(string.Format(ErrorStrings.SequenceDataRawFileNotFoundError, rawFileNameFull));
                return validateResult.ToString();
            }

            // The file must also open without error through the raw file provider; the accessor is
            // disposed right after, and a null accessor is reported as an open error.
            using (var fileAccessor = _rawFileProvider.ReadFile(rawFileNameFull))
            {
                if (fileAccessor == null || !fileAccessor.IsOpen || fileAccessor.IsError)
                {
                    validateResult.AppendLine(string.Format(ErrorStrings.SequenceDataRawFileOpenError, rawFileNameFull));
                    return validateResult.ToString();
                }
            }

            return validateResult.ToString();
        }

        private string ValidateRawFile(string path, string rawFileName, bool checkReprocess)
        {
            // Outside reprocessing only the name is checked; reprocessing also requires the file
            // to exist and open.
            if (!checkReprocess)
            {
                return ValidateRawFile(path, rawFileName);
            }
            return ValidateRawFileExist(path, rawFileName);
        }

        private string ValidateRawFile(string path, string rawFileName)
        {
            StringBuilder validateResult = new StringBuilder();
            if (string.IsNullOrWhiteSpace(rawFileName))
            {
                validateResult.AppendLine(ErrorStrings.SequenceDataNoRawFileError);
                return validateResult.ToString();
            }

            if (!rawFileName.IsFileNameValidIncludeBackslash())
            {
                validateResult.AppendLine(string.Format(ErrorStrings.SequenceDataRawFileNameInvalidError, rawFileName));
                return validateResult.ToString();
            }

            if (!string.IsNullOrWhiteSpace(path))
            {
                // The limit counts the joined path: a 190-character path, a separator and a
                // 10-character name give 201 characters and fail.
                if (Path.Combine(path, rawFileName).Length > MaximumFilePathLength)
                {
                    validateResult.AppendLine(ErrorStrings.SequenceDataFileNameTooLongError);
                    return validateResult.ToString();
                }
            }
            else if (rawFileName.Length > MaximumFilePathLength)
            {
                validateResult.AppendLine(ErrorStrings.SequenceDataFileNameTooLongError);
                return validateResult.ToString();
            }

            return validateResult.ToString();
        }

        private ValidationError ValidateSequenceRows(ISequenceData sequenceData, int startRowNumber, int endRowNumber, bool useQuantitativeProcess, Func<string, SampleType, IList<string>> getLevels, bool? autosamplerInUse, string trayName, bool checkProcessingFile, bool checkCalibrationFile, bool checkQuantitationSummary, bool checkReprocess)
        {
            bool calibrationFileMissing = false;
            // Row numbers beyond the sample count or in reverse order give an empty result with
            // the flag false rather than an error text; values below 1 are not rejected.
            if (startRowNumber > sequenceData.Samples.Count || endRowNumber > sequenceData.Samples.Count || startRowNumber > endRowNumber)
            {
                return new ValidationError(string.Empty, false);
            }
            // The caller's numbers are 1-based and RowNumber is 0-based, so rows 2 to 3 select
            // samples whose RowNumber is 1 or 2.
            var samples = sequenceData.Samples.Where(sample => sample.RowNumber >= startRowNumber - 1 && sample.RowNumber <= endRowNumber - 1).ToList();
            StringBuilder result = new StringBuilder();

            var localLimits = _autosamplerProvider.GetInjectionVolumeLimits();
            // An empty tray name falls back to the autosampler's default tray for the vial checks.
            if ( string.IsNullOrEmpty(trayName))
            {
                trayName = _autosamplerProvider.GetAutosamplerDefaultTrayName();
            }

            foreach (var sample in samples)
            {
                StringBuilder rowError = new StringBuilder();

                // Forward slashes become backslashes on the sample itself, so the caller's data
                // keeps the rewritten path.
                if (!string.IsNullOrWhiteSpace(sample.Path) && sample.Path.Contains("/"))
                {
                    sample.Path = Regex.Replace(sample.Path, "/", "\\");
                }

                rowError.Append(ValidatePath(sample.Path, checkReprocess));
                rowError.Append(ValidateRawFile(sample.Path, sample.RawFileName, checkReprocess));
                rowError.Append(ValidateInstrumentMethodFile(sample.InstrumentMethodFile, checkReprocess));
                // Levels are checked only after the processing method passes; a null getLevels or
                // a null result counts as no levels.
                if (checkProcessingFile)
                {
                    var processingMethodError = ValidateProcessingMethodFile(sample.ProcessingMethodFile);
                    if (!string.IsNullOrWhiteSpace(processingMethodError))
                    {
                        rowError.Append(processingMethodError);
                    }
                    else
                    {
                        var levels = getLevels?.Invoke(sample.ProcessingMethodFile, sample.SampleType) ?? new List<string>();
                        rowError.Append(ValidateLevel(sample.SampleType, sample.CalibrationLevel, useQuantitativeProcess, levels));
                    }

                }
                if (checkCalibrationFile)
                {
                    var calibrationFileError = ValidateCalibrationFile(sample.CalibrationFile);
                    rowError.Append(calibrationFileError);
                    // The flag is overwritten for each row with a non-blank calibration name, so
                    // it reflects the last such row checked.
                    if (string.IsNullOrWhiteSpace(calibrationFileError))
                    {
                        calibrationFileMissing = CalibrationFileMissing(sample.CalibrationFile);
                    }
                }

                // A null autosamplerInUse counts as not in use and skips the vial check.
                if (autosamplerInUse == true)
                {
                    rowError.Append(ValidateVialPosition(sample.Vial, trayName));
                }

                rowError.Append(ValidateInjectionVolume(sample.InjectionVolume, localLimits));

                // The first row with any error is reported under its 1-based row number and ends
                // the loop; later rows are not checked.
                if (!string.IsNullOrEmpty(rowError.ToString()))
                {
                    StringBuilder errorContent = new StringBuilder();
                    errorContent.AppendLine(string.Format(ErrorStrings.SequenceDataErrorTitle, sample.RowNumber + 1));
                    errorContent.AppendLine();
                    errorContent.AppendLine(rowError.ToString());

                    result.AppendLine(errorContent.ToString());

                    break;
                }
            }

            // The processing-method consistency check runs only when every row in range passed.
            if (string.IsNullOrEmpty(result.ToString()) && checkQuantitationSummary)
            {
                string quanSummaryError = ValidateQuantitationSummary(sequenceData.Samples);
                if (!string.IsNullOrEmpty(quanSummaryError))
                {
                    result.AppendLine(quanSummaryError);
                }
            }

            return new ValidationError(result.ToString(), calibrationFileMissing);
        }

        private string ValidateLevel(SampleType sampleType, string calibrationLevel, bool useQuantitativeProcess, IList<string> levels)
        {
            if (useQuantitativeProcess)
            {
                // Applies only to quantitative processing. && binds tighter than ||, so an Unknown
                // sample fails when the method defines any level, and any other type fails when
                // its calibration level is not in the list. With levels 1 and 3, a StdClbr sample
                // at level 2 gets the calibration level error.
                if (sampleType == SampleType.Unknown && levels.Count > 0 || sampleType != SampleType.Unknown && !levels.Contains(calibrationLevel))
                {
                    switch (sampleType)
                    {
                        case SampleType.StdClbr:
                        case SampleType.StdBracket:
                        case SampleType.StdBracketStart:
                        case SampleType.StdBracketEnd:
                        case SampleType.Program:
                            return ErrorStrings.SequenceDataInvalidCalibrationLevelError;

                        case SampleType.QC:
                            return ErrorStrings.SequenceDataQCLevelInvalidError;

                        case SampleType.Unknown:
                            return ErrorStrings.SequenceDataLevelInvalidError;

                        // Any other sample type gets no level error even when the condition
                        // matched.
                        default:
                            return string.Empty;
                    }
                }
            }

            return string.Empty;
        }

        public string ValidateVialPosition(string vialPosition, string trayName)
        {
            StringBuilder validateResult = new StringBuilder();

            if (!_autosamplerProvider.ValidateVial(vialPosition, trayName, false, null))
            {
                // When the vial is rejected for the tray, the message suggests the autosampler's
                // next vial counted from an empty start.
                var correctVial = _autosamplerProvider.GetNextAutosamplerVial(string.Empty, trayName);
                return validateResult.AppendLine(string.Format(ErrorStrings.SequenceDataVialPositionError, vialPosition, correctVial)).ToString();
            }

            return validateResult.ToString();
        }
    }
}
