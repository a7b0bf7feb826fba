/*
 * Checks the fields of a new-sequence model against the file system and the processing method's
 * contents, and returns all problems as one string. Validate runs the data path, instrument
 * method, processing method and calibration file checks in that order and joins their messages;
 * each message ends with a line break, and an empty result means nothing was found.
 * ValidateSaveAsDefault checks only the base file name. A null model yields an empty string from
 * both.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    /// <summary>
    /// Contains functionality for validating NewSequenceModel
    /// </summary>
    [Export(typeof(INewSequenceValidator))]
    internal class NewSequenceValidator : INewSequenceValidator
    {
        /// <summary>
        /// Used to check that a processing method file is valid and to read its calibration and
        /// quality-control levels.
        /// </summary>
        private readonly IProcessingMethodProvider _processingMethodProvider;

        [ImportingConstructor]
        public NewSequenceValidator(IProcessingMethodProvider processingMethodProvider)
        {
            _processingMethodProvider = processingMethodProvider;
        }

        public string Validate(NewSequenceModel? newSequenceModel)
        {
            if (newSequenceModel == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            // Each check returns either an empty string or its own messages, so failures in
            // different fields are all reported together.
            sb.Append(ValidatePath(newSequenceModel.DataPathName));
            sb.Append(ValidateInstrumentMethod(newSequenceModel.InstrumentMethod));
            sb.Append(
                ValidateProcessingMethod(
                    newSequenceModel.ProcessingMethod,
                    newSequenceModel.CalibAddStandards,
                    newSequenceModel.QualityAddQCs));
            sb.Append(
                ValidateCalibrationFile(
                    newSequenceModel.SelectedBracketType,
                    newSequenceModel.CalibrationFile));
            return sb.ToString();
        }

        public string ValidateSaveAsDefault(NewSequenceModel? newSequenceModel)
        {
            return newSequenceModel == null ? string.Empty : ValidateBaseFileName(newSequenceModel.BaseFileName);
        }

        /// <summary>
        /// Stops at the first rule broken, so at most one message comes back; a blank name passes.
        /// </summary>
        private string ValidateBaseFileName(string? baseFileName)
        {
            if(string.IsNullOrWhiteSpace(baseFileName))
            {
                return string.Empty;
            }

            // A trailing ".raw" is removed first, so "Run01.raw" is checked as "Run01"; the match
            // is case-sensitive, so "Run01.RAW" keeps its period and gets the period error.
            var fileName = baseFileName!.EndsWith(".raw")
                ? baseFileName.Remove(baseFileName.Length - 4)
                : baseFileName;
            var sb = new StringBuilder();

            // Looks for the two characters backslash and "r", using ordinal comparison.
            if (fileName.IndexOf("\\r", System.StringComparison.Ordinal) > -1)
            {
                sb.AppendLine(ErrorStrings.NewSequenceBaseFileNameCarriageError);
                return sb.ToString();
            }

            if (fileName.Contains(" "))
            {
                sb.AppendLine(ErrorStrings.NewSequenceBaseFileNameSpaceError);
                return sb.ToString();
            }

            if (fileName.Contains("."))
            {
                sb.AppendLine(string.Format(ErrorStrings.NewSequenceBaseFileNamePeriodError, fileName));
                return sb.ToString();
            }
            // IsFileNameValid runs last, after the space, period and backslash-r rules have each
            // had the chance to give their own message.
            if (!fileName.IsFileNameValid())
            {
                sb.AppendLine(ErrorStrings.NewSequenceBaseFileNameInvalidError);
                return sb.ToString();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only checked when no bracketing is chosen and a name was entered; otherwise no message.
        /// </summary>
        private string ValidateCalibrationFile(BracketType bracketType, string? calibrationFile)
        {
            if (bracketType != BracketType.None || string.IsNullOrWhiteSpace(calibrationFile))
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            // The ".xcal" suffix makes GetDirectoryName return the folder part of the entered
            // name, so a bare name with no folder, or a folder that does not exist, fails here.
            if(!Directory.Exists(Path.GetDirectoryName(calibrationFile + ".xcal")))
            {
                sb.AppendLine(ErrorStrings.NewSequenceCalibrationDirectoryNotExistError);
                return sb.ToString();
            }
            // A name that is itself an existing folder cannot be used as the calibration file.
            if(Directory.Exists(calibrationFile))
            {
                sb.AppendLine(ErrorStrings.NewSequenceCalibrationFileError);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The ".meth" extension is added before the existence check, so "C:\Methods\Scan" is
        /// checked as "C:\Methods\Scan.meth" and the message names that full file. A blank entry
        /// passes.
        /// </summary>
        private string ValidateInstrumentMethod(string? instrumentMethod)
        {
            var filename = instrumentMethod + ".meth";
            if (string.IsNullOrWhiteSpace(instrumentMethod) || File.Exists(filename))
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(ErrorStrings.NewSequenceInstrumentMethodNotExistError, filename));
            return sb.ToString();
        }

        /// <summary>
        /// A blank data path passes; a non-blank one must be an existing directory.
        /// </summary>
        private string ValidatePath(string? dataPathName)
        {
            if (string.IsNullOrWhiteSpace(dataPathName) || Directory.Exists(dataPathName))
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(ErrorStrings.NewSequencePathNotExistError, dataPathName));
            return sb.ToString();
        }

        /// <summary>
        /// A named method must exist with ".pmd" added and be valid, and either failure returns at
        /// once. Then, if standards or QCs are to be added, the method must supply matching levels;
        /// with no method named, the message says a method is needed rather than that it lacks
        /// levels.
        /// </summary>
        private string ValidateProcessingMethod(string? processingMethod, bool calibAddStandards, bool qualityAddQCs)
        {
            var sb = new StringBuilder();
            var fileName = processingMethod + ".pmd";

            if (!string.IsNullOrWhiteSpace(processingMethod))
            {
                if (!File.Exists(fileName))
                {
                    sb.AppendLine(string.Format(ErrorStrings.NewSequenceProcessingMethodNotExistError, fileName));
                    return sb.ToString();
                }
                if (!_processingMethodProvider.IsFileValid(fileName))
                {
                    sb.AppendLine(string.Format(ErrorStrings.NewSequenceProcessingMethodInvalidError, fileName));
                    return sb.ToString();
                }
            }
            // Reaching here means the file checks passed, so skipping the level checks returns an
            // empty string.
            if (!calibAddStandards && !qualityAddQCs)
            {
                return sb.ToString();
            }

            System.Collections.Generic.IList<string> calibrationLevels = new System.Collections.Generic.List<string>();
            System.Collections.Generic.IList<string> qualityCheckLevels = new System.Collections.Generic.List<string>();
            if (!string.IsNullOrWhiteSpace(processingMethod))
            {
                // The first item holds calibration levels and the second quality-control levels;
                // with fewer than two items both stay empty, which fails every requested level
                // check.
                var listOfLevels = _processingMethodProvider.GetLevels(fileName);
                if (listOfLevels.Count >= 2)
                {
                    calibrationLevels = listOfLevels[0];
                    qualityCheckLevels = listOfLevels[1];
                }
            }

            // The calibration and quality checks are independent, so both messages can appear in
            // one result.
            if (calibAddStandards && calibrationLevels.Count <= 0)
            {
                if (string.IsNullOrWhiteSpace(processingMethod))
                {
                    sb.AppendLine(string.Format(ErrorStrings.NewSequenceNoProcessingMethodForCalibrationError,
                        fileName));
                }
                else
                {
                    sb.AppendLine(string.Format(ErrorStrings.NewSequenceProcessingMethodNoCalibrationError,
                        fileName));
                }
            }

            if (qualityAddQCs && qualityCheckLevels.Count <= 0)
            {
                if (string.IsNullOrWhiteSpace(processingMethod))
                {
                    sb.AppendLine(string.Format(ErrorStrings.NewSequenceNoProcessingMethodForQualityError,
                        fileName));
                }
                else
                {
                    sb.AppendLine(string.Format(ErrorStrings.NewSequenceProcessingMethodNoQualityError,
                        fileName));
                }
            }

            return sb.ToString();
        }
    }
}
