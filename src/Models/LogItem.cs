using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// A status-log value that can be drawn as a metric trace.
    /// </summary>
    internal class LogItem
    {
        /// <summary>
        /// The position of the value in the status-log record.
        /// </summary>
        public int Index { get; set; }

        public HeaderItem Header { get; set; }

        public bool IsTrailer { get; set; }

        public string DisplayName { get; set; }

        public Device DeviceType { get; set; }

        public int DeviceIndexNumber { get; set; }
    }
}
