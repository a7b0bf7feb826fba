/*
 * Enumerates filtering choices: none, by scan type, or by filter.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    public enum FilterMode
    {
        None,
        ScanType,
        Filter
    }
}
