// Stand-in for the AcquireX experiment file service (not available here); see README.md.
using System;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.Xcalibur.AcquireX.Contracts;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    /// <summary>
    /// Builds the experiment the acquisition service runs from an AcquireX experiment, and finds the
    /// experiment templates.
    /// </summary>
    public interface IXsldFileManager
    {
        /// <summary>
        /// The experiment to submit for the given AcquireX experiment, submission settings, instrument
        /// (family, device, model) and AcquireX action configuration (the text of its file).
        /// </summary>
        AcqXExperiment BuildExperimentForSubmit(AcquireXExperiment experiment, AcquireXSubmissionSettings submissionSettings,
            string supportedFamily, string supportedDevice, string supportedModel, string actionConfiguration);

        /// <summary>
        /// The experiment templates of the study: their names and their contents, in the same order.
        /// </summary>
        Tuple<string[], string[]> GetExperimentTemplates(string experimentFolderPath, string sharedFolderPath, string studyName, string workflowTemplateName);
    }

    /// <summary>
    /// Gives the exporter and importer of experiments for a file format.
    /// </summary>
    public interface IExportImportFactory
    {
        /// <summary>
        /// The exporter and importer of the given format.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The format is not supported.</exception>
        IAcquireXExportManager GetAcquireXExportManager(ExportFormat format);
    }
}
