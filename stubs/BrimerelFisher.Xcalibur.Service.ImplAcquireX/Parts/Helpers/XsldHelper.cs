// Stand-in for the AcquireX experiment file helper (not available here); see README.md. Reading,
// writing and upgrading the experiment (.xsld) files is left to the issue that defines that file.
using System;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers
{
    /// <summary>
    /// Reads, writes and upgrades AcquireX experiments (.xsld): every experiment read is brought to
    /// the latest schema.
    /// </summary>
    public class XsldHelper
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Creates the helper.
        /// </summary>
        public XsldHelper(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// The experiment in the given experiment text, upgraded to the latest schema.
        /// </summary>
        public AcquireXExperiment DeserializeLatestSchemaString(string experimentText)
        {
            throw new NotImplementedException("file format written with the AcquireX/home page issue");
        }

        /// <summary>
        /// The experiment in the given file, upgraded to the latest schema.
        /// </summary>
        public AcquireXExperiment OpenFileToLatestSchema(string fileName)
        {
            throw new NotImplementedException("file format written with the AcquireX/home page issue");
        }

        /// <summary>
        /// The experiment as experiment text (latest schema).
        /// </summary>
        public string Serialize(AcquireXExperiment experiment)
        {
            throw new NotImplementedException("file format written with the AcquireX/home page issue");
        }

        /// <summary>
        /// Writes the experiment to the file in the latest schema.
        /// </summary>
        public void Persist(AcquireXExperiment experiment, string fileName, bool overwrite)
        {
            throw new NotImplementedException("file format written with the AcquireX/home page issue");
        }

        /// <summary>
        /// The version of the latest experiment schema.
        /// </summary>
        public string GetLatestExperimentSchemaVersion()
        {
            throw new NotImplementedException("file format written with the AcquireX/home page issue");
        }
    }
}
