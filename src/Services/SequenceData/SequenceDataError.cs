/*
 * Enumerates sequence data results: None, one warning value and one error value.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    public enum SequenceDataError
    {
        None,
        MaximumVialWarning,
        MaximumRowError
    }
}
