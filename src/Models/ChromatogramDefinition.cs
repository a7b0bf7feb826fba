using System;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// One trace of the real time display: what is read from the raw file, how it is smoothed and
    /// how it is titled.
    /// </summary>
    [Serializable]
    public class ChromatogramDefinition : ICloneable
    {
        public PeakChromatogramSettings ComponentChroSettings { get; set; }

        public SmoothingSettings SmoothSettings { get; set; }

        public string Title { get; set; }

        public bool DrawChromatogram { get; set; }

        /// <summary>
        /// Tells apart detectors of one type; numbers start at 1.
        /// </summary>
        public int TraceDetectorNumber { get; set; } = 1;

        /// <summary>
        /// The status-log label of a metrics trace; empty for other traces.
        /// </summary>
        public string MetricType { get; set; }

        /// <summary>
        /// A deep copy, so that editing the copy leaves the original as it was.
        /// </summary>
        public object Clone()
        {
            return new ChromatogramDefinition
            {
                ComponentChroSettings = ComponentChroSettings == null ? null : new PeakChromatogramSettings(ComponentChroSettings),
                SmoothSettings = SmoothSettings == null ? null : new SmoothingSettings(SmoothSettings),
                Title = Title,
                DrawChromatogram = DrawChromatogram,
                TraceDetectorNumber = TraceDetectorNumber,
                MetricType = MetricType
            };
        }
    }
}
