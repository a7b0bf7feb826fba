// Stand-in for the AcquireX experiment model (not available here); see README.md. It is the model
// of an experiment (.xsld) file; the file itself is read and written by XsldHelper.
using System;
using System.Collections.Generic;

using Brimerel.Xcalibur.Common.Models.Experiment;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    /// <summary>
    /// An AcquireX experiment as the AcquireX page edits it and an experiment file stores it.
    /// </summary>
    public class AcquireXExperiment
    {
        public string ExperimentName { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public AcquireXExperimentType ExperimentType { get; set; }

        /// <summary>
        /// The folder the experiment's folder is created in.
        /// </summary>
        public string StorageFolder { get; set; }

        public string SelectedTrayName { get; set; }

        /// <summary>
        /// True when the experiment uses the new (pyco) algorithm template rather than the legacy one.
        /// </summary>
        public bool SelectPycoTemplate { get; set; }

        /// <summary>
        /// The methods of each injection group, by group id (in any case: the page's JSON may
        /// camel-case the ids).
        /// </summary>
        public Dictionary<string, AcquireXGroupParameters> GroupParametersDictionary { get; set; } = new Dictionary<string, AcquireXGroupParameters>(StringComparer.OrdinalIgnoreCase);

        public List<AcquireXInjection> Injections { get; set; } = new List<AcquireXInjection>();
    }

    /// <summary>
    /// The methods an injection group of an AcquireX experiment runs.
    /// </summary>
    public class AcquireXGroupParameters
    {
        /// <summary>
        /// The instrument method of the full-scan injections.
        /// </summary>
        public string FullScanMethod { get; set; }

        /// <summary>
        /// The instrument method template of the MSn injections.
        /// </summary>
        public string MsnTemplateMethod { get; set; }
    }

    /// <summary>
    /// An injection of an AcquireX experiment.
    /// </summary>
    public class AcquireXInjection
    {
        /// <summary>
        /// The name of the injection's raw file, without folder and extension.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The sample type, e.g. Blank or Sample; the action configuration tells which method of
        /// the group each sample type runs.
        /// </summary>
        public string SampleType { get; set; }

        /// <summary>
        /// The id of the injection group whose methods the injection runs.
        /// </summary>
        public string GroupId { get; set; }

        public string VialPosition { get; set; }

        public double InjectionVolume { get; set; }
    }

    /// <summary>
    /// An error sent back to the AcquireX page.
    /// </summary>
    public class AcquireXErrorModel
    {
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The file formats an experiment is exported to and imported from.
    /// </summary>
    public enum ExportFormat
    {
        /// <summary>
        /// A CSV file that spreadsheet programs open.
        /// </summary>
        Excel
    }
}
