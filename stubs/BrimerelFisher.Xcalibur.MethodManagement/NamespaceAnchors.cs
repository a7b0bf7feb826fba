// Stand-in for namespaces of the Gateshead and method management libraries (not available
// here); see README.md.
// The program imports these namespaces but uses no type from them; each holds an internal
// anchor so that the namespace exists.
namespace BrimerelFisher.Xcalibur.Gateshead.Contracts.Controllers
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts.Models
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Gateshead.HamiltonHighVolumeDiluter.ViewModels
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Gateshead.Parts.Helpers
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Gateshead.Parts.ViewModels
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Gateshead.Parts.Views
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.MethodManagement.MethodManagerPart
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.MethodManagement.MethodManagerPart.Models
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.MethodManagement.MethodManagerPart.Parameters
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.MethodManagement.MethodManagerPart.ViewModels
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.MethodManagement.MethodManagerPart.Views
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.MethodManagement.ViewModels
{
    /// <summary>
    /// Keeps the namespace in the assembly.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
