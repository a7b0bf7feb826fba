// Stand-in for the AcquireX algorithm choice (not available here); see README.md.
using System;
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers
{
    /// <summary>
    /// Remembers, per experiment type, whether the new (pyco) algorithm was chosen last.
    /// </summary>
    public class PycoAlgoHelper
    {
        private readonly Dictionary<string, bool> _status = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Records the choice made for the experiment type.
        /// </summary>
        public void UpdateStatus(bool selectPycoTemplate, string experimentType)
        {
            _status[experimentType ?? string.Empty] = selectPycoTemplate;
        }

        /// <summary>
        /// The choice recorded for the experiment type; false (the legacy algorithm) when none was.
        /// </summary>
        public bool GetStatus(string experimentType) => _status.TryGetValue(experimentType ?? string.Empty, out var status) && status;
    }
}
