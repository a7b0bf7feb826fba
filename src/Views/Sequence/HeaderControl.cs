namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    internal class HeaderControl : System.Windows.Controls.UserControl
    {
    }
}
