namespace BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation
{
    /// <summary>
    /// Helper class to show status from instruments.
    /// There is only 1 instance of this per (configured) instrument.
    /// </summary>
    internal class ConfigDeviceStatus
    {
        #region Public Properties

        /// <summary>
        /// Status text shown for this instrument.
        /// </summary>
        public string Status { get; set; }

        public string Name { get; set; }

        #endregion
    }
}
