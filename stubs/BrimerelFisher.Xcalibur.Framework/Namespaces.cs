// Stand-in (see README.md): the program imports these namespaces of the instrument software but
// uses none of their types. Each gets one internal type so that the namespace exists.
namespace BrimerelFisher.Xcalibur.Framework
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.Xcalibur
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.Shell
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.Common.IoC
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.Common.Logging
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Commands
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.CommandEvents
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Resources
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.Qualitative
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Framework.UI.InstrumentApp
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.UXLibrary.Utilities.Win32
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.UXLibrary.Controls.Extensions
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Data
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Live
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Utilities.Utilities
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Utilities.Security
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace BrimerelFisher.Xcalibur.Utilities.TestLogger
{
    /// <summary>Makes the namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}
