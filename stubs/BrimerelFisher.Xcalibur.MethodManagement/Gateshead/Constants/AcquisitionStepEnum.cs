// Stand-in for the Gateshead constants (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Gateshead.Constants
{
    /// <summary>
    /// The acquisition step the user asked for while an LC equilibration runs.
    /// </summary>
    public enum AcquisitionStepEnum
    {
        None,
        Start
    }
}
