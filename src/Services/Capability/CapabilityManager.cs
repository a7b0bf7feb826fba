/*
 * Builds default capability objects and default capability data for the requested capability
 * types. It is exported through MEF as ICapabilityManager and hands the construction to
 * CapabilityHelpers.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.Data;
using Brimerel.Xcalibur.Common.Models.Extensions;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;

namespace BrimerelFisher.Xcalibur.HomePage.Services.Capability
{
    [Export(typeof(ICapabilityManager))]
    internal class CapabilityManager : ICapabilityManager
    {
        public IDictionary<CapabilityTypes, BaseCapability> CreateCapabilitiesDefaults(
            IEnumerable<CapabilityTypes> capabilityTypes)
        {
            // ToDictionary copies the helper's pairs into a new dictionary and throws
            // ArgumentException if the same type appears twice.
            return CapabilityHelpers.CreateCapabilitiesDefaults(capabilityTypes).ToDictionary(x => x.Key, x => x.Value);
        }

        public IDictionary<CapabilityTypes, BaseCapability> CreateCapabilitiesDefaults(CapabilityTypes capabilityTypes)
        {
            // Converts the single value into a sequence with CapabilityFlagsToList and reuses the
            // sequence overload, so both overloads produce the same defaults.
            var values = capabilityTypes.CapabilityFlagsToList();
            return CreateCapabilitiesDefaults(values);
        }

        public IDictionary<CapabilityTypes, BaseCapabilityData> CreateCapabilityDataDefaults(
            IEnumerable<CapabilityTypes> capabilityTypes)
        {
            return CapabilityHelpers.CreateCapabilityDataDefaults(capabilityTypes).ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
