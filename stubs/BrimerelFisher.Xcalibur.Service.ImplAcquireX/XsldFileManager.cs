// Stand-in for the AcquireX experiment file service (not available here); see README.md. Building
// the submitted experiment needs the AcquireX action configuration and experiment template files,
// which are left to the issue that defines those files.
using System;
using System.ComponentModel.Composition;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    /// <summary>
    /// Builds the experiments the acquisition service runs from AcquireX experiments.
    /// </summary>
    [Export(typeof(IXsldFileManager))]
    public class XsldFileManager : IXsldFileManager
    {
        /// <inheritdoc />
        public AcqXExperiment BuildExperimentForSubmit(AcquireXExperiment experiment, AcquireXSubmissionSettings submissionSettings,
            string supportedFamily, string supportedDevice, string supportedModel, string actionConfiguration)
        {
            throw new NotImplementedException("file format written with the AcquireX/home page issue");
        }

        /// <inheritdoc />
        public Tuple<string[], string[]> GetExperimentTemplates(string experimentFolderPath, string sharedFolderPath, string studyName, string workflowTemplateName)
        {
            throw new NotImplementedException("file format written with the AcquireX/home page issue");
        }
    }
}
