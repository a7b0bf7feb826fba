namespace BrimerelFisher.Xcalibur.HomePage.Controls
{
    /// <summary>
    /// Formats a range of double values as text.
    /// </summary>
    internal delegate string DoubleRangeFormat(DataRangeController<double> range);

    /// <summary>
    /// The way errors are shown.
    /// </summary>
    public enum ErrorStyle
    {
        /// <summary>
        /// IconStyle shows errors as an icon, PopupStyle as a popup, and Both uses both at once.
        /// </summary>
        IconStyle,
        PopupStyle,
        Both
    }
}
