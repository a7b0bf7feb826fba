// Stand-in for the Gateshead contracts (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Gateshead.Contracts.InvokeSpecification
{
    /// <summary>
    /// How the LC runs the rows of a Gateshead method configuration.
    /// </summary>
    public enum LcMode
    {
        Standard,
        Tandem
    }
}
