// Stand-in for the sample adapters of the service contracts (not available here); see README.md.
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.Xcalibur.Service.Contract.Adapters
{
    /// <summary>
    /// Copies sequence rows.
    /// </summary>
    public static class SampleAdapters
    {
        /// <summary>
        /// A copy of each row, with all its values; null gives null.
        /// </summary>
        public static List<SampleInformation> ToSampleInformationList(IEnumerable<SampleInformation> samples)
        {
            if (samples == null)
            {
                return null;
            }

            var properties = typeof(SampleInformation).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToArray();
            return samples.Select(sample =>
            {
                if (sample == null)
                {
                    return null;
                }

                var copy = new SampleInformation();
                foreach (var property in properties)
                {
                    property.SetValue(copy, property.GetValue(sample));
                }

                return copy;
            }).ToList();
        }
    }
}
