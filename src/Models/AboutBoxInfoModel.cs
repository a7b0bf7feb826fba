using System;

namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// The version and build date shown in the About box.
    /// </summary>
    internal class AboutBoxInfoModel
    {
        public string Version { get; set; }

        public DateTime BuildDate { get; set; }
    }
}
