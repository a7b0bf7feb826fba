// Stand-in for the AcquireX experiment file contract of the instrument software (not available
// here); see README.md.
using System;
using Brimerel.Xcalibur.Common.Models.Experiment;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    /// <summary>
    /// Builds AcquireX experiments from their files (.xsld) and templates.
    /// </summary>
    public interface IXsldFileManager
    {
        /// <summary>
        /// The experiment as the acquisition service runs it, made from the edited experiment and
        /// the run options, for the given instrument family, device and model and configuration.
        /// </summary>
        AcqXExperiment BuildExperimentForSubmit(AcqXExperiment experiment, AcquireXSubmissionSettings submissionSettings, string family, string device, string model, string configuration);

        /// <summary>
        /// The experiment template files and the shared template files of the study's workflow.
        /// </summary>
        Tuple<string[], string[]> GetExperimentTemplates(string experimentFolderPath, string sharedFolderPath, string studyName, string workflowTemplateName);
    }
}
