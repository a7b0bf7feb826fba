// Stand-in for the registry locations of the instrument software (not available here); see
// README.md.
namespace BrimerelFisher.Xcalibur.Service.Contract.LegacyRegistry
{
    /// <summary>
    /// The registry keys the instrument software keeps its settings under.
    /// </summary>
    public static class LegacyRegistryKeys
    {
        /// <summary>
        /// The key of the software's settings of the user.
        /// </summary>
        public const string XcaliburRoot = @"Software\Daltelix\Xcalibur";
    }
}
