/*
 * Wraps a chromatogram plot control and drives it through dependency properties that bindings set.
 * A change to ChroData reaches ChroDataCallback, which redraws every trace through
 * UpdateChromatogram when at least one trace exists and otherwise calls ClearAndHide. The private
 * _hasData flag is shared state: UpdateChromatogram sets it and ClearAndHide resets it, and
 * ShowChroPlot can show the plot only while it is true. Zoom, marker and clear requests arrive as
 * property changes, and trace and retention-time selections flow back out through SelectedTraceId
 * and SelectedRetentionTime. InteractiveMode, switched on by any zoom change, makes
 * UpdateChromatogram skip timed data updates.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Controls
{
    using System;
    using System.Globalization;
    using System.Windows;

    using BrimerelFisher.CommonCore.Data.Business;
    using BrimerelFisher.CommonCore.PlotCore;
    using BrimerelFisher.CommonCore.WpfPlot;
    using BrimerelFisher.CommonCore.WpfPlot.Controls;
    using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
    using BrimerelFisher.Xcalibur.HomePage.Models;
    using BrimerelFisher.Xcalibur.HomePage.ViewModels.RealtimeDisplay;

    /// <summary>
    /// Interaction logic for WrappedChroPlot.xaml
    /// </summary>
    public partial class WrappedChroPlot
    {
        #region Constructors and Destructors

        /// <summary>
        /// The plot starts Hidden, so nothing shows until UpdateChromatogram has drawn data.
        /// InitializeChromatogram must run after InitializeComponent, because ChroPlot is the named
        /// element that InitializeComponent creates.
        /// </summary>
        public WrappedChroPlot()
        {
            this.InitializeComponent();
            this.ChroPlot.InitializeChromatogram();
            this.ChroPlot.Chromatogram.TitleAtRight = true;
            this.ChroPlot.Chromatogram.ShowScalingRight = true;
            this.ChroPlot.Chromatogram.SpaceAtRight = -9;
            this.ChroPlot.Chromatogram.TraceTopTitleLines = 1;
            this.ChroPlot.Visibility = System.Windows.Visibility.Hidden;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The callback fires only when the stored reference changes, so setting the same model
        /// instance again does not redraw. A new or different instance is needed to force an
        /// update.
        /// </summary>
        public ChroDisplayModel ChroData
        {
            set { this.SetValue(ChroDataProperty, value); }
            get { return (ChroDisplayModel)this.GetValue(ChroDataProperty); }
        }

        /// <summary>
        /// Only a change to true clears the plot. Because the callback fires only on a change, the
        /// value must go back to false before a second clear can take effect.
        /// </summary>
        public bool ClearChroPlot
        {
            get
            {
                return (bool)this.GetValue(ClearChroPlotProperty);
            }
            set
            {
                this.SetValue(ClearChroPlotProperty, value);
            }
        }

        /// <summary>
        /// Its callback copies each new value into InteractiveMode, which is the only place in this
        /// control that can set InteractiveMode back to false.
        /// </summary>
        public bool InteractiveChromatogramPlot
        {
            get { return (bool)this.GetValue(InteractiveChromatogramPlotProperty); }
            set { this.SetValue(InteractiveChromatogramPlotProperty, value); }
        }

        /// <summary>
        /// Plain CLR property with no change notification. A zoom change sets it to true, and it
        /// stays true until InteractiveChromatogramPlot or an outside caller resets it.
        /// </summary>
        public bool InteractiveMode { get; set; }

        /// <summary>
        /// Get or Set the retention time marker settings.
        /// </summary>
        public RetentionTimeMarkerSettings RetentionTimeMarker
        {
            get { return (RetentionTimeMarkerSettings)this.GetValue(RetentionTimeMarkerProperty); }
            set { this.SetValue(RetentionTimeMarkerProperty, value); }
        }

        /// <summary>
        /// Written by RetentionTimeSelected when the user picks a time on the plot. It has no
        /// callback, so setting it from outside does not move anything in the plot.
        /// </summary>
        public double SelectedRetentionTime
        {
            get { return (double)this.GetValue(SelectedRetentionTimeProperty); }
            set { this.SetValue(SelectedRetentionTimeProperty, value); }
        }

        /// <summary>
        /// Defaults to -1, and TraceSelected updates it when the user selects a trace on the plot.
        /// </summary>
        public int SelectedTraceId
        {
            get { return (int)this.GetValue(SelectedTraceIdProperty); }
            set { this.SetValue(SelectedTraceIdProperty, value); }
        }

        /// <summary>
        /// Being true is not enough to show the plot: ShowChroPlotCallback also requires _hasData.
        /// </summary>
        public bool ShowChroPlot
        {
            get
            {
                return (bool)this.GetValue(ShowChroPlotProperty);
            }
            set
            {
                this.SetValue(ShowChroPlotProperty, value);
            }
        }

        /// <summary>
        /// Each change applies one zoom step. Setting the same action twice in a row does not fire
        /// the callback, so the value has to pass through another value, such as None, before the
        /// step can repeat.
        /// </summary>
        public ZoomAction ZoomChroPlot
        {
            set
            {
                this.SetValue(ZoomChroPlotProperty, value);
            }
            get { return (ZoomAction)this.GetValue(ZoomChroPlotProperty); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This is called when ChroData is changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The e.</param>
        private static void ChroDataCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as WrappedChroPlot;
            if (control != null)
            {
                var chroData = control.ChroData;
                // A null model or a null Traces array falls through to ClearAndHide.
                if (chroData?.Traces != null)
                {
                    var numberOfChromatograms = chroData.NumberOfChromatograms;

                    if (numberOfChromatograms > 0)
                    {
                        // Scans the first NumberOfChromatograms entries for any non-null trace.
                        // The first one found triggers a full redraw of all traces and returns.
                        // ClearAndHide therefore runs only when the count is zero or every scanned
                        // entry is null; for example, Traces [null, t1] with count 2 still
                        // redraws.
                        for (var ncIndex = 0; ncIndex < numberOfChromatograms; ++ncIndex)
                        {
                            if (chroData.Traces[ncIndex] != null)
                            {
                                control.UpdateChromatogram(chroData);
                                return;
                            }
                        }
                    }
                }

                control.ClearAndHide();
            }
        }

        /// <summary>
        /// This is Called when Chroplot is clear.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The e.</param>
        private static void ClearChroPlotCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as WrappedChroPlot;
            if (control == null)
            {
                return;
            }

            // A change to false is ignored, so clearing never redraws or shows anything.
            var clear = (bool)e.NewValue;

            if (clear == false)
            {
                return;
            }

            control.ClearAndHide();
        }

        private static void InteractiveChromatogramPlotCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = d as WrappedChroPlot;
            if (host == null || e.NewValue == null)
            {
                return;
            }

            host.InteractiveMode = (bool)e.NewValue;
        }

        /// <summary>
        /// This is called when ShowChroPlot is changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The e.</param>
        private static void ShowChroPlotCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as WrappedChroPlot;
            if (control == null || e.NewValue == null)
            {
                return;
            }

            // Example: ShowChroPlot becomes true while _hasData is false, so the plot stays
            // Hidden. Hidden, unlike Collapsed, keeps the plot's layout space.
            control.ChroPlot.Visibility = (bool)e.NewValue && control._hasData ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        private static void UpdateMarkerCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = d as WrappedChroPlot;
            if (host == null || e.NewValue == null)
            {
                return;
            }

            // WPF does not call this callback for the registered default (marker off, time 0.0),
            // so the plot keeps its own marker state until a value is set.
            host.ApplyMarker((RetentionTimeMarkerSettings)e.NewValue);
        }

        private static void ZoomChroPlotCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = d as WrappedChroPlot;
            if (host == null)
            {
                return;
            }

            // Set before any check, so even None, or a zoom that is ignored because nothing is
            // selected, turns on InteractiveMode. From then on, UpdateChromatogram skips timed
            // updates.
            host.InteractiveMode = true;

            var action = (ZoomAction)e.NewValue;

            var chroPlot = host.ChroPlot;
            // The zoom is applied only while the plot has an active selection; otherwise the
            // action is dropped without effect.
            if (chroPlot.ActiveSelection)
            {
                switch (action)
                {
                    case ZoomAction.None:
                        break;
                    case ZoomAction.ZoomInX:
                        chroPlot.ZoomInX();
                        break;
                    case ZoomAction.ZoomOutX:
                        chroPlot.ZoomOutX();
                        break;
                    case ZoomAction.ZoomAllX:
                        chroPlot.ZoomAllX();
                        break;
                    case ZoomAction.ZoomInY:
                        chroPlot.ZoomInY();
                        break;
                    case ZoomAction.ZoomOutY:
                        chroPlot.ZoomOutY();
                        break;
                    case ZoomAction.ZoomAllY:
                        chroPlot.ZoomAllY();
                        break;
                    default:
                        // Reached only by a value outside the enum members listed above.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The marker time is pushed only when the marker is shown. Hiding it leaves the last time
        /// in the plot, and the next show replaces it.
        /// </summary>
        private void ApplyMarker(RetentionTimeMarkerSettings settings)
        {
            if (settings.ShowMarker)
            {
                this.ChroPlot.DisplayRetentionTimeMarker = true;
                this.ChroPlot.UpdateRetentionTimeMarker(settings.MarkerTime);
            }
            else
            {
                this.ChroPlot.DisplayRetentionTimeMarker = false;
            }
        }

        /// <summary>
        /// User drags on the chromatogram and zooms. Determine if we're auto-updating and prompt them to stop if we are.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The </param>
        private void ChroPlot_OnGraphRegionSelected(object sender, GraphRegionSelectedEventArgs e)
        {
            if (!(sender is WpfChromatogramControl) || e == null)
            {
                return;
            }

            // Only a drag with a significant pixel range on either axis counts as a zoom. The view
            // model's command then runs only if CanExecute allows it, and nothing happens when the
            // DataContext is a different type.
            if (e.IsPixelRangeXSignificant || e.IsPixelRangeYSignificant)
            {
                var viewModel = this.DataContext as RealtimeDisplayViewModel;
                if (viewModel != null && viewModel.StopAutomaticUpdateCommand.CanExecute(null))
                {
                    viewModel.StopAutomaticUpdateCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// This is called to clear the graphed data and hide it.
        /// </summary>
        private void ClearAndHide()
        {
            // Resetting _hasData here keeps a later ShowChroPlot=true from revealing the emptied
            // plot.
            this.ClearChromatogramGraph();
            this._hasData = false;
            this.ChroPlot.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Clears the chromatogram graph.
        /// </summary>
        private void ClearChromatogramGraph()
        {
            // Traces are removed before the chromatogram is reinitialised. The undo/redo history
            // and headers are then cleared, and InvalidateVisual forces a repaint with the emptied
            // state.
            this.ChroPlot.RemoveAllTraces();
            this.ChroPlot.InitializeChromatogram();
            this.ChroPlot.ClearUnDoRedo();
            this.ChroPlot.ClearHeaders();
            this.ChroPlot.InvalidateVisual();
        }

        private void RetentionTimeSelected(object sender, RetentionTimeEventArgs e)
        {
            if (!(sender is WpfChromatogramControl) || e == null)
            {
                return;
            }

            this.SelectedRetentionTime = e.RetentionTime;
        }

        private void TraceSelected(object sender, TraceSelectedEventArgs e)
        {
            if (!(sender is WpfChromatogramControl) || e == null)
            {
                return;
            }

            // Compares first, so SetValue runs only when the selected trace actually differs.
            if (this.SelectedTraceId != e.Trace)
            {
                this.SelectedTraceId = e.Trace;
            }
        }

        /// <summary>
        /// This is called to update the graph.
        /// </summary>
        /// <param name="chroData">chromatogram DTO</param>
        private void UpdateChromatogram(ChroDisplayModel chroData)
        {
            if (chroData == null)
            {
                return;
            }

            // don't update if the graph is interactive and time base is specified.
            if (chroData.TimedDataUpdate && this.InteractiveMode)
            {
                return;
            }

            // This plot object is kept and reused after ClearChromatogramGraph below.
            var chromatogram = this.ChroPlot.Chromatogram;

            // The selection state and selected trace are captured before the clear below resets
            // the plot. They are used later to re-mark the trace and restore the selection.
            var selectActivated = this.ChroPlot.ActiveSelection;

            var previouslySelectedTraceId = chromatogram.SelectedTraceId();

            this.ClearChromatogramGraph();

            chromatogram.ClearTraceList();

            // Defaults used when NumberOfChromatograms is zero: an empty file name, a 0 to 1
            // display range and a single mode slot.
            var rawfile = string.Empty;

            var headerText = new CommonCore.PlotCore.TextBlock(60.0f, 2.0f, new PlotFont("Arial", 8));

            var displayRange = new DoubleRange(0.0, 1.0);
            var mode = new NormalMode[1];

            // Unlike _hasData, which becomes true whenever the count is positive, this local is
            // true only if some trace has points, and it chooses the header text. With two traces
            // whose arrays are both empty, the plot becomes visible but shows "No Data".
            var hasData = false;

            string timeRangeText;

            if (chroData.NumberOfChromatograms > 0)
            {
                this._hasData = true;
                rawfile = chroData.RawFileName;

                var numberOfChromatograms = chroData.NumberOfChromatograms;
                displayRange = chroData.DisplayTimeRange;

                var modes = chroData.Modes;

                // Compact index over the non-null traces. The mode array is sized to the full
                // count, so slots past the last used index keep their default value. Example:
                // Traces [t0, null, t2] puts t0 in slot 0 and t2 in slot 1, leaving mode[2] at its
                // default.
                var usedIdx = 0;
                mode = new NormalMode[numberOfChromatograms];

                chromatogram.SharedPercentYScale = false;
                // Stays true only if every non-null trace is an MS trace; any other device
                // switches off the shared Y axis label.
                var global = true;

                for (var idx = 0; idx < numberOfChromatograms; idx++)
                {
                    var trace = chroData.Traces[idx];
                    if (trace != null)
                    {
                        if (trace.TraceArray?.Length > 0)
                        {
                            hasData = true;
                        }

                        // A trace is marked selected when its position in Traces equals the
                        // previously selected id, not when its TraceNumber does.
                        chromatogram.AddChromatogramTrace(trace.TraceArray, trace.TraceNumber, idx == previouslySelectedTraceId, trace.Title, trace.TopTitle);

                        // Modes are read by the original index but stored at the compact index, so
                        // that they line up with the axis slots.
                        mode[usedIdx] = modes[idx];

                        var isMsTrace = trace.Device == Device.MS;

                        // MS traces get a fixed axis name and a percent Y scale. Other traces use
                        // their own units, falling back to µAU for PDA or UV devices and to Counts
                        // otherwise.
                        if (isMsTrace)
                        {
                            chromatogram.SetCustomAxisName(usedIdx, "Realtive Abundance");
                        }
                        else
                        {
                            global = false;
                            var units = trace.DataUnits;
                            if (string.IsNullOrWhiteSpace(units))
                            {
                                units = trace.Device == Device.Pda || trace.Device == Device.UV ? "µAU" : "Counts";
                            }

                            chromatogram.SetCustomAxisName(usedIdx, units);
                        }

                        // The post-increment passes the current slot and then advances the index
                        // for the next non-null trace.
                        chromatogram.SetPercentYScale(isMsTrace, usedIdx++);
                    }
                }

                chromatogram.GlobalYAxisLabel = global;
            }
            else
            {
                // Adds one empty trace with id -1, so the plot still holds a trace when there are
                // no chromatograms.
                chromatogram.AddTrace(PeaksPointArray.FromArrays(new double[0], new double[0], new int[0]), -1, false, string.Empty, string.Empty);
            }

            headerText.Append(rawfile, 0.0, PlotColor.Blue, true);

            if (hasData)
            {
                // Reads Range before displayRange is assigned further down, so the header shows
                // the range the chromatogram held at this point. Each bound is formatted to two
                // decimals in the current culture; for example, 0.5 and 12.345 become "0.50-12.35"
                // with a period separator.
                timeRangeText = chromatogram.Range.Low.ToString("F2", CultureInfo.CurrentCulture.NumberFormat) + "-"
                              + chromatogram.Range.High.ToString("F2", CultureInfo.CurrentCulture.NumberFormat);
            }
            else
            {
                timeRangeText = "No Data";
            }

            headerText.Append(timeRangeText, 0.5, PlotColor.Blue, true);

            this.ChroPlot.SetHeading(HeadingManager.HeaderPosition.Top, headerText);

            // add x-axis name
            this.ChroPlot.XAxisName = "Time (min)";

            // Switches from one shared mode to the per-trace modes gathered in the loop.
            chromatogram.SharedNormalMode = false;
            chromatogram.SetTraceNormalModes(mode);
            chromatogram.Range = displayRange;

            // Overlay settings are applied before DataUpdateComplete, so the completed update
            // includes them.
            this.EnableOverlay(chromatogram, chroData.ShowOverlay);
            this.ChroPlot.DataUpdateComplete();

            // This only ever shows the plot and never hides it; hiding is left to ClearAndHide and
            // ShowChroPlotCallback.
            if (this._hasData)
            {
                this.ChroPlot.Visibility = System.Windows.Visibility.Visible;
            }

            // Restores the selection that the earlier clear removed.
            if (selectActivated)
            {
                this.ChroPlot.SelectPlot(true);
            }
        }

        /// <summary>
        /// Overlay mode turns off the time labels and the Y axis, and elevation is reset to 0 in
        /// both modes.
        /// </summary>
        private void EnableOverlay(ChromatogramPlot plot, bool showOverlay)
        {
            plot.Overlay = showOverlay;
            plot.Elevation = 0;
            plot.LabelTime = !showOverlay;
            plot.ShowYAxis = !showOverlay;
        }
        #endregion

        #region Fields

        /// <summary>
        /// Registered without metadata, so it defaults to 0.0 and has no callback.
        /// </summary>
        public static readonly DependencyProperty SelectedRetentionTimeProperty = DependencyProperty.Register("SelectedRetentionTime", typeof(double), typeof(WrappedChroPlot));

        public static readonly DependencyProperty RetentionTimeMarkerProperty = DependencyProperty.Register(
            "RetentionTimeMarker",
            typeof(RetentionTimeMarkerSettings),
            typeof(WrappedChroPlot),
            new UIPropertyMetadata(new RetentionTimeMarkerSettings(false, 0.0), UpdateMarkerCallback));

        /// <summary>
        /// The default of -1 matches the id given to the placeholder empty trace in
        /// UpdateChromatogram.
        /// </summary>
        public static readonly DependencyProperty SelectedTraceIdProperty = DependencyProperty.Register(
            "SelectedTraceId",
            typeof(int),
            typeof(WrappedChroPlot),
            new UIPropertyMetadata(-1));

        public static readonly DependencyProperty ShowChroPlotProperty = DependencyProperty.Register(
            "ShowChroPlot",
            typeof(bool),
            typeof(WrappedChroPlot),
            new UIPropertyMetadata(false, ShowChroPlotCallback));

        public static readonly DependencyProperty InteractiveChromatogramPlotProperty =
            DependencyProperty.Register(
            "InteractiveChromatogramPlot",
            typeof(bool),
            typeof(WrappedChroPlot),
            new UIPropertyMetadata(false, InteractiveChromatogramPlotCallback));

        public static readonly DependencyProperty ZoomChroPlotProperty = DependencyProperty.Register(
            "ZoomChroPlot",
            typeof(ZoomAction),
            typeof(WrappedChroPlot),
            new PropertyMetadata(ZoomAction.None, ZoomChroPlotCallback));

        public static readonly DependencyProperty ClearChroPlotProperty = DependencyProperty.Register(
            "ClearChroPlot",
            typeof(bool),
            typeof(WrappedChroPlot),
            new PropertyMetadata(false, ClearChroPlotCallback));

        /// <summary>
        /// No default is given, so the value starts as null, which ChroDataCallback handles by
        /// clearing and hiding.
        /// </summary>
        public static readonly DependencyProperty ChroDataProperty = DependencyProperty.Register("ChroData", typeof(ChroDisplayModel),
            typeof(WrappedChroPlot), new PropertyMetadata(ChroDataCallback));

        // True if we have data. If we don't then we should never display. This is not a dependency property
        private bool _hasData;
        #endregion
    }
}
