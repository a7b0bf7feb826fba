// Stand-in for the processing-method component types of the quantitation library (not available
// here); see README.md.
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.CommonCore.XcaliburQuantitation
{
    /// <summary>
    /// Where a component is expected to elute.
    /// </summary>
    public interface IComponentLocation
    {
        /// <summary>
        /// The retention time the user entered, in minutes.
        /// </summary>
        double UserEnteredRT { get; }
    }

    /// <summary>
    /// A component (compound) of a processing method.
    /// </summary>
    public interface IQuanComponentAccess
    {
        string Name { get; }

        IComponentLocation Location { get; }

        /// <summary>
        /// The trace the component is detected on.
        /// </summary>
        PeakChromatogramSettings AllChromatogramSettings { get; }

        SmoothingSettings SmoothingSettings { get; }
    }
}
