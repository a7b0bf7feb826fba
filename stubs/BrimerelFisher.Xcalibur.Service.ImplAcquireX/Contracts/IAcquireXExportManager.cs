// Stand-in for the AcquireX experiment export contract (not available here); see README.md.
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts
{
    /// <summary>
    /// Exports experiments to files of one format and imports them back.
    /// </summary>
    public interface IAcquireXExportManager
    {
        /// <summary>
        /// Writes the experiment to the file.
        /// </summary>
        /// <returns>"ExportSuccess" when the file was written, otherwise the error.</returns>
        string ExportExperiment(string fileName, AcquireXExperiment experiment);

        /// <summary>
        /// Reads an experiment of the given type from the file.
        /// </summary>
        /// <param name="message">Empty on success, otherwise the error.</param>
        /// <returns>The experiment; null when it could not be read.</returns>
        AcquireXExperiment ImportExperiment(AcquireXExperimentType experimentType, string fileName, out string message);
    }
}
