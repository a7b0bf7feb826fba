using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    /// <summary>
    /// The add-on control of the sequence file dialogs, placed below the file list; it adds
    /// nothing to the standard dialog.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class HeaderControl : UserControl
    {
    }
}
