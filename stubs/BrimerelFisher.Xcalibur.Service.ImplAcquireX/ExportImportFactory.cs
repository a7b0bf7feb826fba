// Stand-in for the AcquireX experiment export service (not available here); see README.md. The
// CSV file of an experiment is left to the issue that defines that file.
using Brimerel.Xcalibur.Common.Models.Experiment;
using System;
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.AcquireX.Contracts;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    /// <summary>
    /// Gives the exporter and importer of AcquireX experiments for a file format.
    /// </summary>
    [Export(typeof(IExportImportFactory))]
    public class ExportImportFactory : IExportImportFactory
    {
        /// <inheritdoc />
        public IAcquireXExportManager GetAcquireXExportManager(ExportFormat format)
        {
            switch (format)
            {
                case ExportFormat.Excel:
                    return new CsvExportManager();
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, "No exporter for this format.");
            }
        }

        /// <summary>
        /// Exports experiments to CSV files and imports them back.
        /// </summary>
        private sealed class CsvExportManager : IAcquireXExportManager
        {
            public string ExportExperiment(string fileName, AcquireXExperiment experiment)
            {
                throw new NotImplementedException("file format written with the AcquireX/home page issue");
            }

            public AcquireXExperiment ImportExperiment(AcquireXExperimentType experimentType, string fileName, out string message)
            {
                throw new NotImplementedException("file format written with the AcquireX/home page issue");
            }
        }
    }
}
