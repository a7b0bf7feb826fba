// Stand-in for the instrument plot controls (not available here); see README.md. The controls draw
// nothing: they keep the traces, headings, zoom and selection they are given, and raise their
// events when a test or simulator calls the Raise methods.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using BrimerelFisher.CommonCore.PlotCore;
using TextBlock = BrimerelFisher.CommonCore.PlotCore.TextBlock;

namespace BrimerelFisher.CommonCore.WpfPlot.Controls
{
    /// <summary>
    /// What the chromatogram and spectrum plot controls share: headings, axis names, zoom and
    /// selection.
    /// </summary>
    public abstract class WpfPlotControlBase : Control
    {
        private readonly Dictionary<HeadingManager.HeaderPosition, TextBlock> _headings =
            new Dictionary<HeadingManager.HeaderPosition, TextBlock>();

        private readonly Stack<Tuple<double, double>> _zoomHistory = new Stack<Tuple<double, double>>();

        protected WpfPlotControlBase()
        {
            ZoomFactorX = 1;
            ZoomFactorY = 1;
        }

        /// <summary>
        /// Raised when the user clicks into the plot.
        /// </summary>
        public event EventHandler<ControlSelectedEventArgs> ControlSelected;

        /// <summary>
        /// Raised when the user drags out a region of the plot.
        /// </summary>
        public event EventHandler<GraphRegionSelectedEventArgs> GraphRegionSelected;

        /// <summary>
        /// True while the plot is the selected one; zoom commands apply only then.
        /// </summary>
        public bool ActiveSelection { get; private set; }

        public string XAxisName { get; set; }

        /// <summary>
        /// How far the time or mass axis is zoomed in: 1 shows everything, 2 half, and so on.
        /// </summary>
        public double ZoomFactorX { get; private set; }

        /// <summary>
        /// How far the intensity axis is zoomed in: 1 shows everything, 2 half, and so on.
        /// </summary>
        public double ZoomFactorY { get; private set; }

        /// <summary>
        /// The number of zoom steps that can be undone.
        /// </summary>
        public int UndoCount => _zoomHistory.Count;

        /// <summary>
        /// The headings by position.
        /// </summary>
        public IReadOnlyDictionary<HeadingManager.HeaderPosition, TextBlock> Headings => _headings;

        /// <summary>
        /// Sets the heading at a position, replacing the one there. The two flags are kept with
        /// nothing drawn from them.
        /// </summary>
        public void SetHeading(HeadingManager.HeaderPosition position, TextBlock heading, bool fitToWidth = false, bool frame = false)
        {
            _headings[position] = heading;
        }

        public void ClearHeaders()
        {
            _headings.Clear();
        }

        /// <summary>
        /// Marks the plot as the selected one, or not.
        /// </summary>
        public void SelectPlot(bool select)
        {
            ActiveSelection = select;
        }

        public void ZoomInX()
        {
            Zoom(ZoomFactorX * 2, ZoomFactorY);
        }

        public void ZoomOutX()
        {
            Zoom(Math.Max(1, ZoomFactorX / 2), ZoomFactorY);
        }

        public void ZoomAllX()
        {
            Zoom(1, ZoomFactorY);
        }

        public void ZoomInY()
        {
            Zoom(ZoomFactorX, ZoomFactorY * 2);
        }

        public void ZoomOutY()
        {
            Zoom(ZoomFactorX, Math.Max(1, ZoomFactorY / 2));
        }

        public void ZoomAllY()
        {
            Zoom(ZoomFactorX, 1);
        }

        /// <summary>
        /// Forgets the zoom steps that could be undone.
        /// </summary>
        public void ClearUnDoRedo()
        {
            _zoomHistory.Clear();
        }

        /// <summary>
        /// Removes all traces from the plot.
        /// </summary>
        public abstract void RemoveAllTraces();

        /// <summary>
        /// Raises <see cref="ControlSelected"/> as a click into the plot would, after selecting it.
        /// </summary>
        public void RaiseControlSelected()
        {
            SelectPlot(true);
            ControlSelected?.Invoke(this, new ControlSelectedEventArgs());
        }

        /// <summary>
        /// Raises <see cref="GraphRegionSelected"/> as a drag over the plot would.
        /// </summary>
        public void RaiseGraphRegionSelected(bool isPixelRangeXSignificant, bool isPixelRangeYSignificant)
        {
            GraphRegionSelected?.Invoke(this, new GraphRegionSelectedEventArgs(isPixelRangeXSignificant, isPixelRangeYSignificant));
        }

        private void Zoom(double factorX, double factorY)
        {
            _zoomHistory.Push(Tuple.Create(ZoomFactorX, ZoomFactorY));
            ZoomFactorX = factorX;
            ZoomFactorY = factorY;
        }
    }
}
