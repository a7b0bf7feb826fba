// Stand-in for the capability manager contract of the instrument software (not available here);
// see README.md. The program implements it (CapabilityManager).
using System.Collections.Generic;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.Data;

namespace BrimerelFisher.Xcalibur.Service.Contract.Experiment
{
    /// <summary>
    /// Creates the default capabilities of a sequence and their per-row data.
    /// </summary>
    public interface ICapabilityManager
    {
        IDictionary<CapabilityTypes, BaseCapability> CreateCapabilitiesDefaults(IEnumerable<CapabilityTypes> capabilityTypes);

        /// <summary>
        /// The defaults of each single type set in a combined value.
        /// </summary>
        IDictionary<CapabilityTypes, BaseCapability> CreateCapabilitiesDefaults(CapabilityTypes capabilityTypes);

        IDictionary<CapabilityTypes, BaseCapabilityData> CreateCapabilityDataDefaults(IEnumerable<CapabilityTypes> capabilityTypes);
    }
}
