/*
 * Handles the CSV export and import of a sequence, saving it, and passing row ranges on to batch
 * reprocessing and to sample and sequence submission. All of this works on the shared
 * _currentSequence and SequenceEditor. Export writes a line with the bracket and capabilities,
 * then a header line, then one line per sample, using only the columns ticked in the dialog.
 * Import reads that layout back, maps each header to a column, and replaces the current sequence
 * only after every row has been read. Each command pairs a CanExecute permission check with an
 * Execute that runs the identity check and commits the audit event before doing any work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using Microsoft.VisualBasic.FileIO;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.Parts;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.MethodManagement.Parts;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Extensions;
using SampleAdaptersLib = BrimerelFisher.Xcalibur.Service.Contract.Adapters.SampleAdapters;
using Brimerel.Xcalibur.Service.Utilities.Common;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// ViewModel for a sequence file.
    /// </summary>
    internal partial class SequenceViewModel : ProvideCommandsViewModelBase, ISavable, IGhSavable, IUseTrayName
    {
        /// <summary>
        /// Sets the Lr-Lr Pattern Properties for Tandem when the sequence editor is
        /// Saved.
        /// </summary>
        private void SetLrLrPatternForTandem()
        {
            // The extension info is read with null propagation, so a sequence with no Info or no
            // extension info skips the tandem pattern entirely.
            var extensionInfo = _currentSequence.Info?.GetExtensionInfo();
            if (extensionInfo?.Capabilities != null)
            {
                // The controller may be absent, in which case nothing is set. The pattern is
                // derived from the editor rows as they stand at save time, which is why this runs
                // before the sequence is persisted.
                _gatesHeadViewController?.SetLrLrPatternForTandem(SequenceEditor.Items);
            }
        }

        /// <summary>
        /// Save the capabilities values in the sequence info 
        /// </summary>
        private void SaveCapabilities()
        {
            // Each row index is handed to the editor, which writes that row's capability values
            // back into the sequence. An empty editor writes nothing.
            for (var i = 0; i < SequenceEditor.Items.Count; i++)
            {
                SequenceEditor.SetCapabilitiesValues(i);
            }
        }

        /// <summary>
        /// Can the user run the import sequence command.
        /// </summary>
        /// <returns>
        /// True if the user can run.
        /// </returns>
        private bool ImportSequenceCommandCanExecute()
        {
            // Only the permission table is consulted here. Whether there is anything to replace
            // does not matter, since an import may start from an empty editor.
            return !_accessPermissionCheck.IsControlForbidden((uint)
               AuthenticationControl.ControlID.ImportSequence);
        }

        /// <summary>
        /// Import the sequence from CSV file.
        /// </summary>
        private void ImportSequenceCommandExecute()
        {
            // If the identity check fails, the command stops before any audit event is committed
            // or any dialog is shown.
            if (! _accessPermissionCheck.IdCheckForUser((uint)
                    AuthenticationControl.ControlID.ImportSequence,
                AuthorizationEventStrings.ImportSequence))
            {
                return;
            }

            // Commits the audit event raised by the identity check before the dialog opens, so it
            // is recorded even if the user then cancels.
            _auditTrailManager.CommitEvent();

            // The dialog shows the user label names from the current settings, so its tick boxes
            // match the columns the export would write.
            _importSequenceDialogViewModel.SetSettingUserLabels(_applicationController.UserSettings.UserLabels);
            var windowOptions = new WindowOptions { IsUserSizable = false, IsUserClosable = true, IsConstrainedToContentMinMax = true };
            var dialogResult = _dialogService.ShowModalDialog(_importSequenceDialogViewModel, windowOptions);
            // The dialog result is a nullable bool, so both false and null (the window closed)
            // leave the sequence untouched.
            if (dialogResult == true)
            {
                // Dirty rows are the only trigger for the prompt. An unchanged sequence is
                // replaced without asking.
                var hasDirtyRows = SequenceEditor.Items.Any(item => item.IsDirty);
                if (hasDirtyRows)
                {
                    var sequenceName = _currentSequence?.SequenceFileName ?? "Untitled";
                    // Yes saves first, No drops the edits, and Cancel abandons the import. After a
                    // Yes, the import runs once the save call returns, whatever that save did.
                    var answer = _messageBoxService.Show(string.Format(DialogStrings.SequenceSaveChangesMessage, sequenceName), AppStrings.ApplicationTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (answer == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                    if (answer == MessageBoxResult.Yes)
                    {
                        SaveSequenceCommandExecute();
                    }
                }
                ImportSequence(_importSequenceDialogViewModel);
            }
        }

        /// <summary>
        /// Reads the sequence from a CSV file as <see cref="ExportSequence"/> writes it: a line with
        /// the bracket type and the capabilities, the column headers, then one line per sample. The
        /// imported sequence replaces the current one and has no file name until it is saved.
        /// </summary>
        /// <param name="viewModel">The dialog with the file and the columns to take.</param>
        private void ImportSequence(ImportExportSequenceDialogViewModel viewModel)
        {
            // Open is the bracket used when the file has no bracket line.
            var bracketType = (int)BracketType.Open;
            var capabilities = new List<string>();
            // A copy of the configured user label names. Header text can overwrite entries in it,
            // and the result becomes the labels of the imported sequence.
            var userLabels = _applicationController.UserSettings.UserLabels.ToArray();
            var samples = new List<SampleInformation>();
            try
            {
                // TextFieldParser removes the enclosing quotes and undoes doubled quotes,
                // reversing what ParseString does on export.
                using (var parser = new TextFieldParser(viewModel.ImportExportFile) { TextFieldType = FieldType.Delimited, HasFieldsEnclosedInQuotes = true })
                {
                    parser.SetDelimiters(",");
                    // Row numbers are 1-based and count every physical line read, blank ones
                    // included, so error messages point at the line in the file. With a bracket
                    // line present, the header is row 2 and the first sample is row 3.
                    var row = 1;
                    var fields = parser.ReadFields();
                    // Formatting CsvBracketType with an empty value gives the text before the
                    // number, and that text is used as a prefix test. A file without this line is
                    // read with its first line taken as the header.
                    if (fields != null && fields[0].StartsWith(string.Format(CsvBracketType, string.Empty), StringComparison.Ordinal))
                    {
                        bracketType = ReadBracketTypeFromCsvContent(fields[0], bracketType);
                        // Each capability field is the key followed by names separated by
                        // CapabilityDelimiter, with empty pieces dropped. For example, the key
                        // followed by A, the delimiter and B gives A and B.
                        capabilities.AddRange(fields.Where(field => field.StartsWith(SequenceCapabilityCsvKeyString, StringComparison.Ordinal))
                            .SelectMany(field => field.Substring(SequenceCapabilityCsvKeyString.Length).Split(new[] { CapabilityDelimiter }, StringSplitOptions.RemoveEmptyEntries)));
                        fields = parser.ReadFields();
                        row++;
                    }

                    // Reaching here with no fields means the file had no header line, so the
                    // import ends without changing the current sequence.
                    if (fields == null)
                    {
                        return;
                    }

                    // One entry per recognised header; blank headers, as a trailing comma leaves, have none.
                    var columnIndexes = new List<int>(new int[fields.Count(field => !string.IsNullOrWhiteSpace(field))]);
                    // Filled with zeros so ReadHeadersFromCsvContent can assign by index. An
                    // unknown header aborts the import, and the user has already been told why.
                    if (!ReadHeadersFromCsvContent(fields, columnIndexes, ref userLabels, row))
                    {
                        return;
                    }

                    // Each sample line is read in turn. A line with only empty fields, such as one
                    // made of commas, is skipped but still counted in row.
                    while (!parser.EndOfData)
                    {
                        row++;
                        fields = parser.ReadFields();
                        if (fields == null || fields.All(string.IsNullOrWhiteSpace))
                        {
                            continue;
                        }

                        // A null result means the row had a sample type that is not recognised.
                        // The message has already been shown, so the whole import is dropped and
                        // the current sequence stays as it was.
                        var sampleInfo = ReadFieldsFromCsvContent(columnIndexes, fields, viewModel, row);
                        if (sampleInfo == null)
                        {
                            return;
                        }

                        samples.Add(sampleInfo);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is MalformedLineException || e is UnauthorizedAccessException)
            {
                // Only file access and CSV syntax errors are handled here. Any other exception
                // propagates, and in every case the current sequence is left unchanged.
                _logger?.LogError(e);
                _messageBoxService.Show(e.Message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // From this point on the old sequence is discarded. The new one gets the parsed
            // bracket and takes its tray configuration from the tray currently selected in the
            // editor, because the file does not carry one.
            SequenceEditor.Clear();
            _currentSequence = SequenceFactory.Instance.CreateSequenceData();
            ((ISequenceInfoEdit)_currentSequence.Info).Bracket = (BracketType)bracketType;
            ((ISequenceInfoEdit)_currentSequence.Info).TrayConfiguration = SequenceEditor.SelectedTrayName;
            // The presence of the GH capability name among the imported capabilities decides
            // whether the grid is prepared for GH rows. InitGhSequenceGrid runs before the
            // sequence is set, and SetupGhRows runs after the rows exist.
            var isGhSequence = capabilities.Contains(nameof(CapabilityTypes.GhInfoCapability));
            if (isGhSequence)
            {
                InitGhSequenceGrid(Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability.GhRunMode.Standard);
            }

            // Labels go in before the samples so the user text columns get their header names from
            // the file, or from the settings where the file had none.
            InitializeUserLabels(_currentSequence, userLabels);
            _currentSequence.Samples.AddRange(samples);
            SequenceEditor.SetSequence(_currentSequence);
            if (isGhSequence)
            {
                SetupGhRows();
            }

            RetrieveAndApplyColumnArrangement();
            // Every row is marked dirty so the imported sequence counts as unsaved. With no file
            // name set, saving goes through Save As.
            SequenceEditor.MarkAllItemsDirty();
            // The window title shows only the bracket type, since the imported sequence has no
            // file name yet.
            _applicationController.CurrentApplicationTitle = $"{_applicationController.ApplicationTitle} - [{_currentSequence.Info.Bracket}]";
        }

        /// <summary>
        /// Read fields from CSV data based on the column header fields
        /// </summary>
        /// <param name="columnIndexes">Indexes of the columns</param>
        /// <param name="fields">array of fields</param>
        /// <param name="viewModel">The instance of the ImportExportSequenceDialogViewModel</param>
        /// <param name="row">Sequence row being read from the content</param>
        /// <returns>Sample information</returns>
        private SampleInformation ReadFieldsFromCsvContent(List<int> columnIndexes, string[] fields, ImportExportSequenceDialogViewModel viewModel, int row)
        {
            // A row is read only through the column order captured from the header line.
            // columnIndexes[j] gives the HeaderColumns value of field j. Fields whose column is not
            // ticked in the dialog are skipped, and the SampleInformation defaults stay in place.
            var sampleInfo = new SampleInformation();
            // Only as many fields as there were recognised headers are read. Extra fields further
            // along the line are ignored.
            for (var j = 0; j < columnIndexes.Count; j++)
            {
                var column = columnIndexes[j];
                switch (column)
                {
                    case (int)HeaderColumns.SampleType:
                        var isSampleTypeFound = false;
                        if (viewModel.ImportExportSampleType)
                        {
                            // The sample type is found by looking up the displayed name: each
                            // resource value for the current UI culture is compared with the field
                            // text, and the key of the entry that matches is parsed as a
                            // SampleType.
                            var resourceSet = SampleTypes.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
                            foreach (DictionaryEntry entry in resourceSet)
                            {
                                var member = entry.Key.ToString();
                                if ((string)entry.Value == fields[j])
                                {
                                    // The first resource whose text matches ends the search. If
                                    // its key is not a SampleType name, the type counts as not
                                    // found.
                                    if (!Enum.TryParse(member, out SampleType csvSampleType))
                                    {
                                        break;
                                    }

                                    sampleInfo.SampleType = csvSampleType;
                                    isSampleTypeFound = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // When the sample type column is not ticked, any text in it is
                            // accepted and the row keeps the default sample type.
                            isSampleTypeFound = true;
                        }

                        // An unrecognised sample type is the only field error that rejects a row.
                        // Text fields are taken as they are, and bad numbers are ignored.
                        if (!isSampleTypeFound)
                        {
                            var message = string.Format(ErrorStrings.ImportExportSequenceInvalidSampleTypeError, row);
                            _messageBoxService.Show(message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return null;
                        }
                        break;

                    case (int)HeaderColumns.FileName:
                        if (viewModel.ImportExportFileName)
                        {
                            sampleInfo.RawFileName = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.SampleId:
                        if (viewModel.ImportExportSampleId)
                        {
                            sampleInfo.SampleId = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.Path:
                        if (viewModel.ImportExportPath)
                        {
                            sampleInfo.Path = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.InstMethod:
                        if (viewModel.ImportExportInstMethod)
                        {
                            sampleInfo.InstrumentMethodFile = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.ProcMethod:
                        if (viewModel.ImportExportProcMethod)
                        {
                            sampleInfo.ProcessingMethodFile = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.CalibrationFile:
                        if (viewModel.ImportExportCalibrationFile)
                        {
                            sampleInfo.CalibrationFile = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.Position:
                        if (viewModel.ImportExportPosition)
                        {
                            sampleInfo.Vial = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.InjVolume:
                        if (viewModel.ImportExportInjVolume)
                        {
                            // Unlike the other numeric columns, the parse result is not checked
                            // here. Text that does not parse sets the volume to 0 rather than
                            // leaving the default.
                            double.TryParse(fields[j], out var volume);
                            sampleInfo.InjectionVolume = volume;
                        }
                        break;

                    case (int)HeaderColumns.Level:
                        if (viewModel.ImportExportLevel)
                        {
                            sampleInfo.CalibrationLevel = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.SampleWeight:
                        if (viewModel.ImportExportSampleWeight)
                        {
                            // Parsing uses the current culture. Text that does not parse leaves
                            // the SampleInformation default in place, and the row is still
                            // accepted.
                            if (double.TryParse(fields[j], out var sampleWeight))
                            {
                                sampleInfo.SampleWeight = sampleWeight;
                            }
                        }
                        break;

                    case (int)HeaderColumns.SampleVolume:
                        if (viewModel.ImportExportSampleVolume)
                        {
                            if (double.TryParse(fields[j], out var sampleVolume))
                            {
                                sampleInfo.SampleVolume = sampleVolume;
                            }
                        }
                        break;

                    case (int)HeaderColumns.IstdCorrAmt:
                        if (viewModel.ImportExportIstdCorrAmt)
                        {
                            if (double.TryParse(fields[j], out var istdAmount))
                            {
                                sampleInfo.IstdAmount = istdAmount;
                            }
                        }
                        break;

                    case (int)HeaderColumns.DilutionFactor:
                        if (viewModel.ImportExportDilutionFactor)
                        {
                            if (double.TryParse(fields[j], out var dilutionFactor))
                            {
                                sampleInfo.DilutionFactor = dilutionFactor;
                            }
                        }
                        break;

                    case (int)HeaderColumns.UserLabel1:
                        if (viewModel.ImportExportUserLabel1)
                        {
                            // The user label columns map to UserText slots 0 to 4 in order, the
                            // same slots the export reads them from.
                            sampleInfo.UserText[0] = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.UserLabel2:
                        if (viewModel.ImportExportUserLabel2)
                        {
                            sampleInfo.UserText[1] = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.UserLabel3:
                        if (viewModel.ImportExportUserLabel3)
                        {
                            sampleInfo.UserText[2] = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.UserLabel4:
                        if (viewModel.ImportExportUserLabel4)
                        {
                            sampleInfo.UserText[3] = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.UserLabel5:
                        if (viewModel.ImportExportUserLabel5)
                        {
                            sampleInfo.UserText[4] = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.Comment:
                        if (viewModel.ImportExportComment)
                        {
                            sampleInfo.Comment = fields[j];
                        }
                        break;

                    case (int)HeaderColumns.SampleName:
                        if (viewModel.ImportExportSampleName)
                        {
                            sampleInfo.SampleName = fields[j];
                        }
                        break;
                }
            }
            // The row is returned with only the ticked and recognised columns filled in.
            return sampleInfo;
        }

        /// <summary>
        /// Reads the headers from CSV.
        /// </summary>
        /// <param name="headers">The headers.</param>
        /// <param name="columnIndexes">The column indexes.</param>
        /// <param name="userLabels">The user labels.</param>
        /// <param name="row">The row.</param>
        private bool ReadHeadersFromCsvContent(string[] headers, List<int> columnIndexes, ref string[] userLabels, int row)
        {
            // columnIndexes is written by index, so the caller must size it to at least the number
            // of recognised headers. itemsIndex counts only matched headers, while fieldNumber is the
            // 1-based position reported in errors.
            var itemsIndex = 0;
            // For example, the headers A, an unknown label, then B would fail at fieldNumber 2,
            // while A, a blank header, then B would fill columnIndexes with the indexes of A and B
            // and then finish.
            var fieldNumber = 1;
            foreach (var header in headers)
            {
                int i;
                // Labels are tried in CsvColumnLabels order and the first prefix match wins, so a
                // label that begins another label must come after it in the array.
                for (i = 0; i < CsvColumnLabels.Length; i++)
                {
                    if (!header.StartsWith(CsvColumnLabels[i]))
                    {
                        continue;
                    }

                    // Stores the HeaderColumns value of this header. ReadFieldsFromCsvContent uses
                    // it to route the field at the same position on each sample line.
                    columnIndexes[itemsIndex++] = i;

                    if (i == UserLabel1Position)
                    {
                        // The export writes a user label header as the label, a space, then the
                        // configured name. Taking the rest of the header and trimming it recovers
                        // that name, and it replaces the label in the array returned to the
                        // caller.
                        userLabels[0] = header.Substring(CsvColumnLabels[i].Length).Trim();
                        break;
                    }

                    if (i == UserLabel2Position)
                    {
                        userLabels[1] = header.Substring(CsvColumnLabels[i].Length).Trim();
                        break;
                    }

                    if (i == UserLabel3Position)
                    {
                        userLabels[2] = header.Substring(CsvColumnLabels[i].Length).Trim();
                        break;
                    }

                    if (i == UserLabel4Position)
                    {
                        userLabels[3] = header.Substring(CsvColumnLabels[i].Length).Trim();
                        break;
                    }

                    // Every label that is not a user label stops the search here after its index
                    // has been recorded.
                    if (i != UserLabel5Position)
                    {
                        break;
                    }

                    userLabels[4] = header.Substring(CsvColumnLabels[i].Length).Trim();
                    break;
                }

                // If no label matched, i equals CsvColumnLabels.Length. A blank header, such as
                // one left by a trailing comma, is allowed and does not count as an error. It
                // still moves the field counter on but adds nothing to columnIndexes.
                if (i == CsvColumnLabels.Length && !string.IsNullOrWhiteSpace(header))
                {
                    // The message gives the row and the 1-based field position of the first header
                    // that is not recognised, and the import stops there.
                    var message = string.Format(ErrorStrings.ImportExportSequenceInvalidSyntaxLineFieldError, row, fieldNumber);
                    _messageBoxService.Show(message);
                    return false;
                }

                fieldNumber++;
            }
            // All non-blank headers were recognised.
            return true;
        }

        /// <summary>
        /// Reads csv content to determine the bracket type.
        /// </summary>
        /// <param name="line">the csv line</param>
        /// <param name="defaultBracketType">the bracket type</param>
        private int ReadBracketTypeFromCsvContent(string line, int defaultBracketType)
        {
            // The first line has the form "Bracket Type=N,...", which is what the export writes.
            // Only the text between the first '=' and the next comma is parsed. If that text does
            // not parse, the out parameter is set to 0, not to the passed-in default.
            if ((line != null) && (line.Contains("Bracket Type=")))
            {
                // For example, "Bracket Type=2,Cap..." gives "2,Cap...", the split takes "2", and
                // the result is 2.
                int.TryParse(line.Substring(line.IndexOf("=", StringComparison.Ordinal) + 1).Split(',')[0], out defaultBracketType);
            }
            return defaultBracketType;
        }

        /// <summary>
        /// Help for the command
        /// </summary>
        private void SequenceSetupHelpCommandExecute()
        {
            // Opens the help topic for the sequence setup view.
            _showHelpService.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_SequenceSetupViewHelp);
        }

        /// <summary>
        /// Determines whether the user can run the ExportSequenceCommand.
        /// </summary>
        /// <returns>
        /// True if the user can run.
        /// </returns>
        private bool ExportSequenceCommandCanExecute()
        {
            // Export is also disabled while the editor has no rows, so the exporter always has at
            // least one sample line to write.
            return !_accessPermissionCheck.IsControlForbidden((uint)
                AuthenticationControl.ControlID.ExportSequence) && SequenceEditor.Items != null && SequenceEditor.Items.Count > 0;
        }

        /// <summary>
        /// Export the sequence from GUI into CSV format.
        /// </summary>
        private void ExportSequenceCommandExecute()
        {
            // If the identity check fails, no audit event is committed and no dialog opens.
            if (!_accessPermissionCheck.IdCheckForUser((uint)
                                                       AuthenticationControl.ControlID.ExportSequence,
                                                        AuthorizationEventStrings.ExportSequence))
            {
                return;
            }

            _auditTrailManager.CommitEvent();

            // User label names are set before the dialog opens so its column choices show the
            // current names.
            _exportSequenceDialogViewModel.SetSettingUserLabels(_applicationController.UserSettings.UserLabels);
            var windowOptions = new WindowOptions { IsUserSizable = false, IsUserClosable = true, IsConstrainedToContentMinMax = true };
            var dialogResult = _dialogService.ShowModalDialog(_exportSequenceDialogViewModel, windowOptions);
            // A null result (window closed) is treated like a cancel.
            if (dialogResult == true)
            {
                ExportSequence(_exportSequenceDialogViewModel);
            }
        }

        /// <summary>
        /// Builds the capability string to be written to the csvfile.
        /// using which the relevant capabilities can be imported and updated
        /// within the grid, depending on the active capabilities.
        /// </summary>
        /// <param name="sequenceInfo">The sequence info.</param>
        /// <returns>List of capabilities in the format of
        /// CapabilityType1&amp;&amp;CapabilityType2&amp;&amp;CapabilityType3 </returns>
        private string FormCapabilityListString(ISequenceInfo sequenceInfo)
        {
            // Without extension info the first line gets an empty capability part, so it ends with
            // the comma after the bracket.
            if (sequenceInfo.GetExtensionInfo() == null)
            {
                return string.Empty;
            }
            var capabilityString = new StringBuilder();
            var first = true;
            // Writes the capability key names with the delimiter between them and no delimiter at
            // the end. For example, two keys X and Y give X, the delimiter, then Y.
            foreach (var t in sequenceInfo.GetExtensionInfo().Capabilities.Keys)
            {
                if (first == false)
                {
                    capabilityString.Append(CapabilityDelimiter);
                }
                else
                {
                    first = false;
                }
                capabilityString.Append(t.ToString());
            }
            // The key prefix is added even when there are no capabilities, so the line then holds
            // the bare key. Import splits it into no names.
            return SequenceCapabilityCsvKeyString + capabilityString;
        }

        /// <summary>
        /// The Export Sequence command execute method.
        /// </summary>
        /// <param name="viewModel">the source viewmodel </param>
        private void ExportSequence(ImportExportSequenceDialogViewModel viewModel)
        {
            // The file name chosen in the dialog. A null name means no file was picked.
            var fileName = viewModel.ImportExportFile;

            // User hit cancel
            if (fileName == null)
            {
                return;
            }

            // For a GH sequence the user must confirm with Yes before exporting. Any other answer
            // ends the export without writing anything.
            if (_gatesHeadViewController != null &&
                _gatesHeadViewController.IsGateheadSequence(_currentSequence))
            {
                if (_messageBoxService.Show(string.Format(DialogStrings.GhSequenceExportNoNanoCartPosition, DialogStrings.GhCardDisplayName),
                        AppStrings.ApplicationTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // The extension is compared without regard to case, so "run.CSV" is kept as it is and
            // "run" becomes "run" plus the CSV extension.
            if (!fileName.EndsWith(SequenceConstants.CsvFileExtension, StringComparison.InvariantCultureIgnoreCase))
            {
                fileName += SequenceConstants.CsvFileExtension;
            }

            // Written as the numeric value of the enum, which ReadBracketTypeFromCsvContent parses
            // back with int.TryParse.
            var bracketType = (int)_currentSequence.Info.Bracket;

            // Generate the CSV file content
            var sb = new StringBuilder();

            // import capabilityString
            var capabilityString = FormCapabilityListString(_currentSequence.Info);

            // Add the bracket type and capabilities to first line of the csv file.
            sb.AppendLine(string.Format(CsvBracketType, bracketType) + "," + capabilityString);

            // Write the column header
            AppendToCsv(sb, viewModel.ImportExportSampleType, CsvColumnLabels[(int)HeaderColumns.SampleType] + ",");
            // Each header is written only when its column is ticked, and each one except the last
            // carries its own trailing comma. If SampleName is not ticked, the line ends with a
            // comma, which the import reads as a blank header and tolerates.
            AppendToCsv(sb, viewModel.ImportExportFileName, CsvColumnLabels[(int)HeaderColumns.FileName] + ",");
            AppendToCsv(sb, viewModel.ImportExportSampleId, CsvColumnLabels[(int)HeaderColumns.SampleId] + ",");
            AppendToCsv(sb, viewModel.ImportExportPath, CsvColumnLabels[(int)HeaderColumns.Path] + ",");
            AppendToCsv(sb, viewModel.ImportExportInstMethod, CsvColumnLabels[(int)HeaderColumns.InstMethod] + ",");
            AppendToCsv(sb, viewModel.ImportExportProcMethod, CsvColumnLabels[(int)HeaderColumns.ProcMethod] + ",");
            AppendToCsv(sb, viewModel.ImportExportCalibrationFile, CsvColumnLabels[(int)HeaderColumns.CalibrationFile] + ",");
            AppendToCsv(sb, viewModel.ImportExportPosition, CsvColumnLabels[(int)HeaderColumns.Position] + ",");
            AppendToCsv(sb, viewModel.ImportExportInjVolume, CsvColumnLabels[(int)HeaderColumns.InjVolume] + ",");
            AppendToCsv(sb, viewModel.ImportExportLevel, CsvColumnLabels[(int)HeaderColumns.Level] + ",");
            AppendToCsv(sb, viewModel.ImportExportSampleWeight, CsvColumnLabels[(int)HeaderColumns.SampleWeight] + ",");
            AppendToCsv(sb, viewModel.ImportExportSampleVolume, CsvColumnLabels[(int)HeaderColumns.SampleVolume] + ",");
            AppendToCsv(sb, viewModel.ImportExportIstdCorrAmt, CsvColumnLabels[(int)HeaderColumns.IstdCorrAmt] + ",");
            AppendToCsv(sb, viewModel.ImportExportDilutionFactor, CsvColumnLabels[(int)HeaderColumns.DilutionFactor] + ",");
            // User label headers carry the label, a space and the configured name, so the import
            // can restore the name. ParseString quotes the header if that name contains a comma or
            // a quote character.
            AppendToCsv(sb, viewModel.ImportExportUserLabel1, ParseString(CsvColumnLabels[UserLabel1Position] + " " + _applicationController.UserSettings.UserLabels[0]) + ",");
            AppendToCsv(sb, viewModel.ImportExportUserLabel2, ParseString(CsvColumnLabels[UserLabel2Position] + " " + _applicationController.UserSettings.UserLabels[1]) + ",");
            AppendToCsv(sb, viewModel.ImportExportUserLabel3, ParseString(CsvColumnLabels[UserLabel3Position] + " " + _applicationController.UserSettings.UserLabels[2]) + ",");
            AppendToCsv(sb, viewModel.ImportExportUserLabel4, ParseString(CsvColumnLabels[UserLabel4Position] + " " + _applicationController.UserSettings.UserLabels[3]) + ",");
            AppendToCsv(sb, viewModel.ImportExportUserLabel5, ParseString(CsvColumnLabels[UserLabel5Position] + " " + _applicationController.UserSettings.UserLabels[4]) + ",");
            AppendToCsv(sb, viewModel.ImportExportComment, CsvColumnLabels[(int)HeaderColumns.Comment] + ",");
            AppendToCsv(sb, viewModel.ImportExportSampleName, CsvColumnLabels[(int)HeaderColumns.SampleName]);
            sb.AppendLine();

            // Each sample line uses the same ticks and order as the header line, so the import's
            // column map lines up with the fields.
            for (var i = 0; i < _currentSequence.Samples.Count; i++)
            {
                var sample = _currentSequence.Samples[i];

                // The sample type is written as its display string, which the import matches
                // against the localized resource texts.
                AppendToCsv(sb, viewModel.ImportExportSampleType, sample.SampleType.ToDisplayString() + ",");
                // Null text values become empty fields rather than being left out, which keeps
                // every field in its column.
                AppendToCsv(sb, viewModel.ImportExportFileName, ParseString(sample.RawFileName ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportSampleId, ParseString(sample.SampleId ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportPath, ParseString(sample.Path ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportInstMethod, ParseString(sample.InstrumentMethodFile ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportProcMethod, ParseString(sample.ProcessingMethodFile ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportCalibrationFile, ParseString(sample.CalibrationFile ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportPosition, ParseString(sample.Vial ?? string.Empty) + ",");
                // Numbers go through the current culture's default ToString. A value holding a
                // comma decimal separator is quoted, so it stays one field.
                AppendToCsv(sb, viewModel.ImportExportInjVolume, ParseString(sample.InjectionVolume.ToString()) + ",");
                AppendToCsv(sb, viewModel.ImportExportLevel, (sample.CalibrationLevel ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportSampleWeight, ParseString(sample.SampleWeight.ToString()) + ",");
                AppendToCsv(sb, viewModel.ImportExportSampleVolume, ParseString(sample.SampleVolume.ToString()) + ",");
                AppendToCsv(sb, viewModel.ImportExportIstdCorrAmt, ParseString(sample.IstdAmount.ToString()) + ",");
                AppendToCsv(sb, viewModel.ImportExportDilutionFactor, ParseString(sample.DilutionFactor.ToString()) + ",");
                AppendToCsv(sb, viewModel.ImportExportUserLabel1, ParseString(sample.UserText[0] ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportUserLabel2, ParseString(sample.UserText[1] ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportUserLabel3, ParseString(sample.UserText[2] ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportUserLabel4, ParseString(sample.UserText[3] ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportUserLabel5, ParseString(sample.UserText[4] ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportComment, ParseString(sample.Comment ?? string.Empty) + ",");
                AppendToCsv(sb, viewModel.ImportExportSampleName, ParseString(sample.SampleName ?? string.Empty));

                if (i < _currentSequence.Samples.Count)
                {
                    sb.AppendLine();
                }
            }

            // The audit status is taken before writing: an existing file is logged as Updated and
            // a new one as New.
            FileTrackingStatus statusResult = (File.Exists(fileName)) ?
                FileTrackingStatus.Updated : FileTrackingStatus.New;
            // Write the sequence information out to a file.
            var fileDir = Path.GetDirectoryName(fileName);
            // A path with a directory part that does not exist yet has that directory created
            // first, so the write does not fail for that reason.
            if (fileDir != null && !Directory.Exists(fileDir))
            {
                Directory.CreateDirectory(fileDir);
            }

            // The whole file is built in memory and written in one call, replacing any existing
            // file.
            File.WriteAllText(fileName, sb.ToString());

            // Audit entries are logged only after the write has returned.
            _auditTrailManager.LogFileTrackingAndCommit(fileName, statusResult, string.Empty);
            _auditTrailManager.LogEventRecordAndCommit(AuditTrailStrings.ExportSequenceEventName,
                                                       string.Empty,
                                                       string.Format(AuditTrailStrings.SequenceFileName, fileName));
        }

        /// <summary>
        /// Append to excel csv file.
        /// </summary>
        /// <param name="sb">The StringBuilder</param>
        /// <param name="append">True to append otherwise false</param>
        /// <param name="value">The string to append.</param>
        private void AppendToCsv(StringBuilder sb, bool append, string value)
        {
            // Lets the header and the sample lines share one tick test per column, so they always
            // agree on which columns are present.
            if (append)
            {
                sb.Append(value);
            }
        }

        /// <summary>
        /// Sequence data set may contain the char that is not permitted to
        /// use like the comma being used in the column definition.
        /// Parse the string for to generate the valid value in the csv
        /// file.
        /// </summary>
        /// <param name="text">the string to be parsed.</param>
        /// <returns>parsed string.</returns>
        private string ParseString(string text)
        {
            // Fields with a comma, a double quote or a single quote are wrapped in quotes, and any
            // double quotes inside are doubled. For example, a,b becomes "a,b", and 5" vial
            // becomes "5"" vial". Callers must not pass null, which is why they coalesce to an
            // empty string first.
            if (text.Contains(",") || text.Contains("\"") || text.Contains("'"))
            {
                text = text.Replace("\"", "\"\"");
                text = "\"" + text + "\"";
            }
            return text;
        }

        /// <summary>
        /// Determines whether this instance can execute the <see cref="SaveSequenceCommandExecute"/> method.
        /// </summary>
        private bool SaveSequenceCommandCanExecute()
        {
            // With rows present, the editor's dirty state decides. With no rows, a change to the
            // user labels or the tray name is still enough to allow saving.
            return !_accessPermissionCheck.IsControlForbidden((uint)AuthenticationControl.ControlID.SaveSequence) &&                
                (SequenceEditor.Items.Count > 0 ? SequenceEditor.CheckIfDirty() : (_userLabelsViewModel.UserLabelsDirty || _isTrayNameDirty));
        }

        /// <summary>
        /// The save sequence command execute method.
        /// </summary>
        private void SaveSequenceCommandExecute()
        {
            // If the identity check fails, nothing is saved and no audit event is committed.
            if (!_accessPermissionCheck.IdCheckForUser((uint)
                AuthenticationControl.ControlID.SaveSequence,
                AuthorizationEventStrings.Save))
            {
                return;
            }

            try
            {
                _auditTrailManager.CommitEvent();

                // A sequence that already has a file name is saved in place. One with no name,
                // such as a newly imported sequence, goes through Save As.
                if (_currentSequence.SequenceFileName != null)
                {
                    // Status is taken before saving: the file existing on disk means Updated,
                    // otherwise New.
                    var statusResult = (File.Exists(_currentSequence.SequenceFileName)) ?
                        FileTrackingStatus.Updated : FileTrackingStatus.New;

                    // Validation is skipped when there is no autosampler hardware or when the user
                    // may save despite validation errors. Otherwise, an invalid sequence stops the
                    // save before anything is written.
                    if (_autosamplerProvider.VirtualType != VirtualAutosamplerType.NoHardware
                        && !IsSaveWithValidationErrorsOnWithPermission()
                        && !IsSequenceEditValid(true))
                    {
                        return;
                    }
                    // These three steps copy the editor state (the tandem pattern, the per-row
                    // capabilities and the column arrangement) into the sequence, so they must run
                    // before SaveSequence or the file would miss them.
                    SetLrLrPatternForTandem();
                    SaveCapabilities();
                    SaveColumnArrangementToSequenceInfo();
                    _sequenceManager.SaveSequence(_currentSequence);
                    // Audit entries are written only after SaveSequence returns. A failing save
                    // jumps to the catch block, so it leaves no entry and keeps the dirty flags
                    // set.
                    LogToAuditTrailAndCommitAll(statusResult, AuditTrailStrings.SavedSequenceFile);
                    SaveColumnArrangementToRegistry();
                    _userLabelsViewModel.UserLabelsDirty = false;
                    _isTrayNameDirty = false;
                    // Dirty flags are cleared only after a successful save. This disables the save
                    // command until the next edit.
                    SequenceEditor.ResetDirty();
                    _applicationController.UserSettings.SaveUserLabels = true;
                    _applicationController.UserSettings.Save();
                    // The saved file goes into the recent file list, and the menus are rebuilt to
                    // show it.
                    _recentFileList.InsertFile(_currentSequence.SequenceFileName);
                    UpdateMruFileMenus();
                }
                else
                {
                    // Save As reports whether the chosen file already existed, which gives the
                    // audit status. A cancelled Save As logs nothing.
                    if (SaveSequenceAs(out var isExistingFile) == true)
                    {
                        var statusResult = (isExistingFile == true) ?
                            FileTrackingStatus.Updated : FileTrackingStatus.New;
                        LogToAuditTrailAndCommitAll(statusResult, AuditTrailStrings.SavedSequenceFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Save errors are shown to the user and not rethrown, so the command handler never
                // receives them.
                _messageBoxService.Show(Application.Current.MainWindow, ex.Message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Logs the file tracking entry and the event for the current sequence file, then commits
        /// both, passing the file name and its folder with a trailing backslash. For example,
        /// D:\Seq\a.sld gives "a.sld" and "D:\Seq\".
        /// </summary>
        private void LogToAuditTrailAndCommitAll(FileTrackingStatus status, string eventName)
        {
            _auditTrailManager.LogFileTracking(_currentSequence.SequenceFileName, status, string.Empty);
            _auditTrailManager.LogEventRecord(eventName,
                                              string.Empty,
                                              string.Format(AuditTrailStrings.SequenceFileName,
                                                            _currentSequence.SequenceFileName));
            _auditTrailManager.CommitAll(Path.GetFileName(_currentSequence.SequenceFileName), Path.GetDirectoryName(_currentSequence.SequenceFileName) + "\\");
        }

        /// <summary>
        /// The set the row number on label in sequence editor
        /// This is done prior to showing the dialog so that the row
        /// number label on sequence view editor is set.
        /// </summary>
        private void SetCurrentSequenceRowNumber()
        {
            // Does nothing when there is no sequence or it has no sample list.
            if (_currentSequence?.Samples == null)
            {
                return;
            }
            var rows = 0;
            foreach (var sample in _currentSequence.Samples)
            {
                // Numbers the samples from zero in list order. For example, three samples get 0, 1
                // and 2.
                sample.RowNumber = rows++;
            }
        }

        /// <summary>
        /// Determines whether this instance can execute the ShowBatchReprocessSetupDialogCommandExecute
        /// </summary>
        /// <returns>true if it can execute otherwise false.</returns>
        private bool ShowBatchReprocessSetupDialogCommandCanExecute()
        {
            // Requires the permission and at least one sample. Unlike the save and run commands,
            // this command does not run the identity check.
            return !_accessPermissionCheck.IsControlForbidden((uint)
                                                          AuthenticationControl.ControlID.BatchReprocessSetUp) && HasSamples(_currentSequence);
        }

        /// <summary>
        /// Method to show the Batch Reprocess Setup dialog box.
        /// </summary>
        private async void ShowBatchReprocessSetupDialogCommandExecute()
        {
            try
            {
                var viewModel = _viewModelFactory.CreateOrGetExistingViewModel<BatchReprocessSetupViewModel>();

                // The dialog starts from the selected row range, or from the whole sequence when
                // nothing is selected. It is also told whether the sequence has no bracketing.
                viewModel.Initialize(SetCurrentSequenceRowNumberBeforeSubmit(), _currentSequence.Info.Bracket == BracketType.None);

                // Cloning the sequence data, with its file name
                var cloneSeqData = ((BrimerelFisher.CommonCore.Data.IDeepCloneable<ISequenceData>)_currentSequence).DeepClone();

                var windowOptions = new WindowOptions
                {
                    IsUserSizable = false,
                    IsUserClosable = true,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    IsConstrainedToContentMinMax = true
                };

                // The dialog result is a nullable bool.
                var result = _dialogService.ShowModalDialog(viewModel, windowOptions);

                // Only an explicit false cancels. A null dialog result goes on to submit once the
                // dialog's rows pass its validation.
                if (result == false || !viewModel.Validate())
                {
                    return; /* cancel sample running */
                }

                // No autosampler takes part in a reprocess, so its vials are not checked.
                if (!await AreRowsValid(cloneSeqData, viewModel.StartRowNumber, viewModel.EndRowNumber, viewModel.UseQuan, viewModel.UseQual,
                        viewModel.IsQuanSummaryEnabled && viewModel.IsCreateQuanSummarySpreadSheetChecked, null, SequenceEditor.SelectedTrayName, true))
                {
                    return;
                }

                _auditTrailManager.CommitEvent();

                // The helper is async void and is not awaited, so this method returns while the
                // reprocess is still being submitted.
                ShowBatchReprocessSetupDialogCommandExecuteHelper(viewModel, cloneSeqData);

            }
            catch (Exception e)
            {
                _logger?.LogError(e);
                // Because this method is async void, the rethrown exception goes to the
                // dispatcher's context rather than to a caller.
                throw;
            }
        }


        /// <summary>
        /// Show processing indictor or spinner for ShowBatchReprocessSetupDialogCommandExecute
        /// </summary>
        /// <param name="batchReprocessViewModel">BatchReprocessViewModel</param>
        /// <param name="cloneSeqData">SequenceData</param>
        private async void ShowBatchReprocessSetupDialogCommandExecuteHelper(BatchReprocessSetupViewModel batchReprocessViewModel,
                                                                  ISequenceData cloneSeqData)
        {
            try
            {
                // Submitting runs on a thread-pool thread so the UI stays responsive. The wait
                // cursor stays on until SubmitBatchReprocess returns or throws.
                await Task.Run(() =>
               {
                   using (new OverrideCursor(Cursors.Wait))
                   {
                       batchReprocessViewModel.SubmitBatchReprocess(cloneSeqData);
                   }
                   return;
               });
            }
            catch (Exception e)
            {
               // The exception is logged and then rethrown. As with the caller, it surfaces on the
               // synchronization context because the method is async void.
               _logger?.LogError(e);
                throw;
            }
        }
        /// <summary>
        /// Determines whether the user can run the OpenShowSubmitSampleDialogCommand.
        /// </summary>
        /// <returns>
        /// True if the user can run.
        /// </returns>
        private bool ShowSubmitSampleDialogCommandCanExecute()
        {
            // Running a single sample is allowed only when at most one row is selected, because
            // the run starts from that one row.
            return !_accessPermissionCheck.IsControlForbidden((uint)
                                                               AuthenticationControl.ControlID.RunSample) && HasSamples(_currentSequence) && (SequenceEditor.SelectedItems == null || SequenceEditor.SelectedItems.Count <= 1);
        }

        /// <summary>
        /// Method to show the SubmitSample dialog box.
        /// </summary>
        private async Task ShowSubmitSampleDialogCommandExecute()
        {
            if (!_accessPermissionCheck.IdCheckForUser((uint)
                                                       AuthenticationControl.ControlID.RunSample,
                                                        AuthorizationEventStrings.RunSample))
            {
                return;
            }

            _auditTrailManager.CommitEvent();

            // Set the current sequence's row number prior to showing the dialog.
            SetCurrentSequenceRowNumber();

            // Guards against an editor with no rows even though CanExecute checks the sample list.
            // The user gets a warning instead of an empty run.
            if (SequenceEditor?.Items == null || SequenceEditor.Items.Count <= 0)
            {
                _messageBoxService.Show(ErrorStrings.RunSequenceNoRowError,
                                        AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var currentIndex = SequenceEditor.SelectedIndex;

            var startRowNumber = 1;
            // SelectedIndex is -1 when no row is selected, and the run then starts at row 1. For
            // example, a selected index of 4 gives row 5.
            if (currentIndex >= 0)
            {
                startRowNumber = currentIndex + 1;
            }

            // Start and end are the same row, so a single sample is submitted, and the total
            // sample count is passed as the upper limit.
            await SubmitSequence(_viewModelFactory, _dialogService, startRowNumber, startRowNumber, _currentSequence.Samples.Count);
        }

        /// <summary>
        /// Determines whether the user can run the ShowSubmitSequenceDialogCommand.
        /// </summary>
        /// <returns>
        /// True if the user can run.
        /// </returns>
        private bool ShowSubmitSequenceDialogCommandCanExecute()
        {
            return !_accessPermissionCheck.IsControlForbidden((uint)
                                                               AuthenticationControl.ControlID.RunSequence) && HasSamples(_currentSequence);
        }

        /// <summary>
        /// Method to show the SubmitSequence dialog box.
        /// </summary>
        private async Task ShowSubmitSequenceDialogCommandExecute()
        {
            if (!_accessPermissionCheck.IdCheckForUser((uint)
                                                       AuthenticationControl.ControlID.RunSequence,
                                                        AuthorizationEventStrings.RunSequence))
            {
                return;
            }

            _auditTrailManager.CommitEvent();

            // The row range comes from the current selection and falls back to the whole sequence.
            var setting = SetCurrentSequenceRowNumberBeforeSubmit();
            await SubmitSequence(_viewModelFactory, _dialogService, setting.StartRowNumber, setting.EndRowNumber,
                                 setting.MaximumRowNumber);
        }

        /// <summary>
        /// Renumbers the samples, then turns the selection into a 1-based range of rows together
        /// with the total row count.
        /// </summary>
        private SubmitRowSettings SetCurrentSequenceRowNumberBeforeSubmit()
        {
            SetCurrentSequenceRowNumber();

            var setting = new SubmitRowSettings();
            // With no selection, or a single selected row while the editor is navigating, the
            // whole sequence from 1 to the sample count is used.
            if (SequenceEditor.SelectedItems == null || SequenceEditor.SelectedItems.Count == 0 || (SequenceEditor.SelectedItems.Count == 1 && SequenceEditor.IsNavigating))
            {
                setting.StartRowNumber = 1;
                setting.EndRowNumber = _currentSequence.Samples.Count;
                setting.MaximumRowNumber = _currentSequence.Samples.Count;
            }
            else
            {
                // Only the first and last selected items in selection order are used, so any rows
                // between them count as part of the range even if they were not selected.
                var startIndex = SequenceEditor.Items.IndexOf((SequenceItemViewModel)SequenceEditor.SelectedItems[0]);
                var endIndex = SequenceEditor.Items.IndexOf((SequenceItemViewModel)SequenceEditor.SelectedItems[SequenceEditor.SelectedItems.Count - 1]);
                // A selection made from bottom to top gives a reversed pair, so the two are
                // swapped. For example, picking index 7 and then index 2 gives rows 3 to 8.
                if (endIndex < startIndex)
                {
                    var temp = endIndex;
                    endIndex = startIndex;
                    startIndex = temp;
                }

                setting.StartRowNumber = startIndex + 1;
                setting.EndRowNumber = endIndex + 1;
                setting.MaximumRowNumber = _currentSequence.Samples.Count;
            }

            return setting;
        }
    }
}
