// Stand-in for namespaces of the instrument synchronisation and scenario libraries (not available
// here); see README.md.
// The program imports these namespaces but uses no type from them; each holds an internal
// anchor so that the namespace exists.
namespace BrimerelFisher.Xcalibur.InstrumentSync
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.InstrumentSync.Contracts
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.InstrumentSync.Enums
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.InstrumentSync.Tasks
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Scenario.Providers.Vanquish
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
