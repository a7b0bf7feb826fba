using System;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.DisplayOptions
{
    /// <summary>
    /// A row of the user-defined trace grid: its trace and the texts the grid shows for it. A row
    /// is new until it holds a trace; a selected row is a trace in use, and only those are saved.
    /// </summary>
    internal class TraceDataViewModel
    {
        private bool _isSelected;

        public TraceDataViewModel(int rowNumber)
        {
            RowNumber = rowNumber;
            IsNew = true;
        }

        /// <summary>
        /// Raised when the row is unselected and has been emptied.
        /// </summary>
        public event EventHandler ResetUserDefinedTrace;

        /// <summary>
        /// Raised when a new row is selected; the row then holds an empty trace to fill.
        /// </summary>
        public event EventHandler SelectedNewUserDefinedTrace;

        /// <summary>
        /// Raised when a row that holds a trace is selected.
        /// </summary>
        public event EventHandler SelectedUsedUserDefinedTrace;

        /// <summary>
        /// The row's place in the grid, from 0.
        /// </summary>
        public int RowNumber { get; }

        public ChromatogramDefinition Trace { get; set; }

        public bool IsNew { get; set; }

        public string DeviceNameDisplay { get; set; }

        public string TraceTypeDisplay { get; set; }

        public string MassRangeDisplay { get; set; }

        public string SmoothingMethodDisplay { get; set; }

        /// <summary>
        /// Selecting a new row gives it an empty trace; unselecting a row empties it.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                if (!value)
                {
                    Trace = null;
                    IsNew = true;
                    DeviceNameDisplay = TraceTypeDisplay = MassRangeDisplay = SmoothingMethodDisplay = null;
                    ResetUserDefinedTrace?.Invoke(this, EventArgs.Empty);
                }
                else if (IsNew)
                {
                    Trace = new ChromatogramDefinition();
                    IsNew = false;
                    SelectedNewUserDefinedTrace?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    SelectedUsedUserDefinedTrace?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Puts a saved trace into the row, in use, with the texts the grid shows for it. The trace
        /// type text is the one saved with the trace.
        /// </summary>
        public void LoadTrace(ChromatogramDefinition trace, string massRangeFormat, Func<int, Range[], string> getMassRangeString)
        {
            var settings = trace.ComponentChroSettings;
            var chroSettings = settings.ChroSettings;

            Trace = trace;
            IsNew = false;
            _isSelected = true;
            DeviceNameDisplay = settings.Instrument.ToDisplayName(trace.TraceDetectorNumber, (int)chroSettings.Trace > 1001 && (int)chroSettings.Trace < 2000);
            TraceTypeDisplay = trace.MetricType;
            MassRangeDisplay = (ChromTraceType)chroSettings.Trace == ChromTraceType.Fragment
                ? chroSettings.FragmentMass.ToString(massRangeFormat)
                : getMassRangeString(chroSettings.MassRangeCount, chroSettings.MassRanges);
            SmoothingMethodDisplay = trace.SmoothSettings == null ? null : ((SmoothMethodType)trace.SmoothSettings.SmoothMethod).ToDisplayName();
        }
    }
}
