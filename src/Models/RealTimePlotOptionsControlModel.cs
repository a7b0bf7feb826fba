/*
 * Holds the options for real-time plotting: which trace sources to use, overlay and spectrum
 * display, and an optional retention-time window.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    using System;

    [Serializable]
    public class RealTimePlotOptionsControlModel : ICloneable
    {
        #region Public Properties

        public bool UseMethodDefinedTraces { get; set; }

        public bool UseUserDefinedTraces { get; set; }

        public bool ShowOverlay { get; set; }

        public int MaximumNumberOfComponentTracesToAdd { get; set; }

        public bool ShowSpectrumTrace { get; set; }

        public bool AutoUpdateSpectrum { get; set; }

        public bool UseUserDefinedTimeRange { get; set; }

        public double MinRetentionTime { get; set; }

        public double MaxRetentionTime { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// A shallow copy is complete here because every property is a bool, int or double.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
