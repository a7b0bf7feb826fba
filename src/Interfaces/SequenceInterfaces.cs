using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.XcaliburQuantitation;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.Services.SequenceData;
using BrimerelFisher.Xcalibur.Sequence.Data;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces
{
    /// <summary>
    /// Submits samples and batches for processing.
    /// </summary>
    internal interface IDataProcessingManager
    {
        /// <summary>
        /// Submits processing for individual samples, while SubmitBatchReprocess works on a whole
        /// sequence.
        /// </summary>
        void SubmitSampleProcess(DataProcessSettings dataProcessSettings);

        void SubmitBatchReprocess(ISequenceData sequenceData, DataReprocessSettings dataReprocessSettings);
    }

    /// <summary>
    /// Provides the options of an extra column.
    /// </summary>
    internal interface IExtraColumnValueProvider
    {
        string[] GetAvailableOptions();
    }

    /// <summary>
    /// Validates the new sequence settings.
    /// </summary>
    internal interface INewSequenceValidator
    {
        /// <summary>
        /// Returns a message describing the problem, one for saving as default and one for general
        /// validation.
        /// </summary>
        string ValidateSaveAsDefault(NewSequenceModel newSequenceModel);

        string Validate(NewSequenceModel newSequenceModel);
    }

    /// <summary>
    /// Reads the processing methods.
    /// </summary>
    internal interface IProcessingMethodProvider
    {
        /// <summary>
        /// Returns a list of level names for each entry read from the processing method file.
        /// </summary>
        IList<IList<string>> GetLevels(string processingMethodFileName);

        ReadOnlyCollection<IQuanComponentAccess> GetComponents(string processingMethodFileName, MassOptions options);

        bool IsFileValid(string processingMethodFileName);
    }

    /// <summary>
    /// Prepares the sequence data.
    /// </summary>
    internal interface ISequenceDataPreparer
    {
        /// <summary>
        /// Builds sequence data starting from the given first vial position.
        /// </summary>
        SequenceDataResult Create(string firstVialPosition);
    }

    /// <summary>
    /// Validates the sequence data.
    /// </summary>
    internal interface ISequenceDataValidator
    {
        /// <summary>
        /// Validates rows from startRowNumber to endRowNumber. hasAutosampler is nullable for when
        /// it is not known. The check flags choose which files and summaries are checked;
        /// checkReprocess defaults to false.
        /// </summary>
        Task<ValidationError> Validate(ISequenceData sequenceData, int startRowNumber, int endRowNumber, bool useQuantitativeProcess, Func<string, SampleType, IList<string>> getLevels, bool? hasAutosampler, string trayName, bool checkProcessingFile, bool checkCalibrationFile, bool checkQuantitationSummary, bool checkReprocess = false);

        /// <summary>
        /// Checks a vial position against the given tray and returns a message.
        /// </summary>
        string ValidateVialPosition(string vialPosition, string trayName);
    }

    /// <summary>
    /// Reads and saves the sequence files.
    /// </summary>
    internal interface ISequenceManager
    {
        ISequenceData ReadSequenceFile(string sequenceFileName);

        /// <summary>
        /// openExisting tells whether an existing file is opened and updated rather than written
        /// fresh.
        /// </summary>
        void SaveSequence(string sequenceFileName, ISequenceData sequenceData, bool openExisting);

        void SaveSequence(ISequenceData sequenceData);
    }

    /// <summary>
    /// Creates the sequence data.
    /// </summary>
    internal interface ISequenceProvider
    {
        SequenceDataResult CreateSequenceData(NewSequenceModel newSequenceModel, string firstVialPosition);
    }

    /// <summary>
    /// Creates temporary sequence files.
    /// </summary>
    internal interface ITempSequenceProvider
    {
        /// <summary>
        /// Writes the rows from startRowNumber to endRowNumber of the original sequence to a
        /// temporary file under path, and returns that file's name.
        /// </summary>
        string Create(string originalSequenceFileName, string path, int startRowNumber, int endRowNumber);
    }
}
