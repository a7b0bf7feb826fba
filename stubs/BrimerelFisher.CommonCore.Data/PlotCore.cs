// Stand-in for the plot models of the instrument plotting library (not available here); see
// README.md. They hold the traces, headings and settings a plot control is given; they draw
// nothing. They are plain data, so they sit with the data library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrimerelFisher.CommonCore.PlotCore.Models;

namespace BrimerelFisher.CommonCore.PlotCore
{
    /// <summary>
    /// The colours of heading text.
    /// </summary>
    public enum PlotColor
    {
        Black,
        Blue,
        DarkRed
    }

    /// <summary>
    /// A font by family name and size in points.
    /// </summary>
    public class PlotFont
    {
        public PlotFont(string name, double size)
        {
            Name = name;
            Size = size;
        }

        public string Name { get; }

        public double Size { get; }
    }

    /// <summary>
    /// The places headings go.
    /// </summary>
    public static class HeadingManager
    {
        /// <summary>
        /// Where a heading is placed; HpTop is another name of Top.
        /// </summary>
        public enum HeaderPosition
        {
            Top,
            HpTop = Top
        }
    }

    /// <summary>
    /// One piece of text of a <see cref="TextBlock"/>.
    /// </summary>
    public class TextBlockItem
    {
        public TextBlockItem(string text, double offset, int line, PlotColor color, bool bold)
        {
            Text = text;
            Offset = offset;
            Line = line;
            Color = color;
            Bold = bold;
        }

        public string Text { get; }

        /// <summary>
        /// The gap before the text, in character widths.
        /// </summary>
        public double Offset { get; }

        /// <summary>
        /// The 0-based line the text is on.
        /// </summary>
        public int Line { get; }

        public PlotColor Color { get; }

        public bool Bold { get; }
    }

    /// <summary>
    /// A heading: pieces of coloured text on one or more lines.
    /// </summary>
    public class TextBlock
    {
        private readonly List<TextBlockItem> _items = new List<TextBlockItem>();

        /// <summary>
        /// Creates an empty block <paramref name="width"/> characters wide and
        /// <paramref name="lines"/> lines high.
        /// </summary>
        public TextBlock(float width, float lines, PlotFont font)
        {
            Width = width;
            Lines = lines;
            Font = font;
        }

        public float Width { get; }

        public float Lines { get; }

        public PlotFont Font { get; }

        /// <summary>
        /// The pieces of text, in the order they were added.
        /// </summary>
        public IReadOnlyList<TextBlockItem> Items => _items;

        /// <summary>
        /// Adds text after the last piece, on the same line.
        /// </summary>
        public void Append(string text, double offset, PlotColor color, bool bold)
        {
            int line = _items.Count == 0 ? 0 : _items[_items.Count - 1].Line;
            _items.Add(new TextBlockItem(text, offset, line, color, bold));
        }

        /// <summary>
        /// Adds text at the start of the given line.
        /// </summary>
        public void Add(string text, double offset, int line, PlotColor color, bool bold)
        {
            _items.Add(new TextBlockItem(text, offset, line, color, bold));
        }

        /// <summary>
        /// The text of all pieces, lines separated by new lines.
        /// </summary>
        public override string ToString()
        {
            return string.Join(Environment.NewLine, _items.GroupBy(i => i.Line).OrderBy(g => g.Key)
                .Select(g => string.Join(" ", g.Select(i => i.Text))));
        }
    }

    /// <summary>
    /// Formats an intensity for a heading, e.g. 1.23E6.
    /// </summary>
    public class BaseFormat
    {
        private readonly double _value;

        public BaseFormat(double value)
        {
            _value = value;
        }

        public string ValueAsString()
        {
            return _value.ToString("0.00E0", CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// The points of one trace: positions (times or masses), intensities and scan numbers.
    /// </summary>
    public class PeaksPointArray
    {
        private PeaksPointArray(double[] positions, double[] intensities, int[] scanNumbers)
        {
            Positions = positions;
            Intensities = intensities;
            ScanNumbers = scanNumbers;
        }

        public double[] Positions { get; }

        public double[] Intensities { get; }

        public int[] ScanNumbers { get; }

        public int Length => Positions.Length;

        /// <summary>
        /// Makes the points from three arrays of one length.
        /// </summary>
        public static PeaksPointArray FromArrays(double[] positions, double[] intensities, int[] scanNumbers)
        {
            if (positions.Length != intensities.Length || positions.Length != scanNumbers.Length)
            {
                throw new ArgumentException("The arrays of a trace must be of one length.");
            }

            return new PeaksPointArray(positions, intensities, scanNumbers);
        }
    }

    /// <summary>
    /// A trace of a plot with its titles and scaling.
    /// </summary>
    public class PlotTrace
    {
        public PlotTrace(PeaksPointArray points, int traceId, string title, string topTitle)
        {
            Points = points;
            TraceId = traceId;
            Title = title;
            TopTitle = topTitle;
        }

        public PeaksPointArray Points { get; }

        public int TraceId { get; }

        public string Title { get; }

        public string TopTitle { get; }

        /// <summary>
        /// The name of the trace's intensity axis, or null for the plot's own.
        /// </summary>
        public string AxisName { get; set; }

        /// <summary>
        /// True when the trace is drawn on a percent scale.
        /// </summary>
        public bool PercentYScale { get; set; }

        public NormalMode NormalMode { get; set; }

        /// <summary>
        /// The highest intensity of the trace, or 0 when it has no points.
        /// </summary>
        public double BaseIntensity => Points.Length == 0 ? 0 : Points.Intensities.Max();
    }

    /// <summary>
    /// The model of a chromatogram plot: its traces, the time range shown and the layout options.
    /// </summary>
    public class ChromatogramPlot
    {
        private readonly List<PlotTrace> _traces = new List<PlotTrace>();
        private int _selectedTraceId = -1;

        public ChromatogramPlot()
        {
            Range = new DoubleRange(0, 0);
        }

        /// <summary>
        /// The traces, in the order they were added.
        /// </summary>
        public IReadOnlyList<PlotTrace> Traces => _traces;

        /// <summary>
        /// The time range shown. Adding a trace widens it to cover the trace's times.
        /// </summary>
        public DoubleRange Range { get; set; }

        public bool TitleAtRight { get; set; }

        public bool ShowScalingRight { get; set; }

        /// <summary>
        /// Extra space at the right of the plot area, in pixels; may be negative.
        /// </summary>
        public int SpaceAtRight { get; set; }

        public int TraceTopTitleLines { get; set; }

        /// <summary>
        /// True when all traces share one percent setting rather than each having its own.
        /// </summary>
        public bool SharedPercentYScale { get; set; }

        /// <summary>
        /// True when all traces share one normalization mode rather than each having its own.
        /// </summary>
        public bool SharedNormalMode { get; set; }

        /// <summary>
        /// True when one intensity axis label is shown for all traces.
        /// </summary>
        public bool GlobalYAxisLabel { get; set; }

        /// <summary>
        /// True when the traces are drawn over each other in one area.
        /// </summary>
        public bool Overlay { get; set; }

        /// <summary>
        /// The offset between overlaid traces.
        /// </summary>
        public double Elevation { get; set; }

        public bool LabelTime { get; set; }

        public bool ShowYAxis { get; set; }

        /// <summary>
        /// The id of the trace added as selected, or -1.
        /// </summary>
        public int SelectedTraceId()
        {
            return _selectedTraceId;
        }

        /// <summary>
        /// Removes all traces and resets the time range and selection.
        /// </summary>
        public void ClearTraceList()
        {
            _traces.Clear();
            _selectedTraceId = -1;
            Range = new DoubleRange(0, 0);
        }

        public void AddChromatogramTrace(TraceWithThreeArrays trace, int traceId, bool selected, string title, string topTitle)
        {
            AddTrace(PeaksPointArray.FromArrays(trace.Times, trace.Intensities, trace.Scans), traceId, selected, title, topTitle);
        }

        public void AddTrace(PeaksPointArray points, int traceId, bool selected, string title, string topTitle)
        {
            _traces.Add(new PlotTrace(points, traceId, title, topTitle));
            if (selected)
            {
                _selectedTraceId = traceId;
            }

            if (points.Length > 0)
            {
                double low = points.Positions.Min();
                double high = points.Positions.Max();
                bool hadPoints = _traces.Take(_traces.Count - 1).Any(t => t.Points.Length > 0);
                Range = hadPoints
                    ? new DoubleRange(Math.Min(Range.Low, low), Math.Max(Range.High, high))
                    : new DoubleRange(low, high);
            }
        }

        /// <summary>
        /// Names the intensity axis of the trace at the given position.
        /// </summary>
        public void SetCustomAxisName(int index, string name)
        {
            _traces[index].AxisName = name;
        }

        /// <summary>
        /// Sets whether the trace at the given position is drawn on a percent scale.
        /// </summary>
        public void SetPercentYScale(bool percent, int index)
        {
            _traces[index].PercentYScale = percent;
        }

        /// <summary>
        /// Sets the normalization of each trace, by position.
        /// </summary>
        public void SetTraceNormalModes(NormalMode[] modes)
        {
            for (int i = 0; i < _traces.Count && i < modes.Length; i++)
            {
                _traces[i].NormalMode = modes[i];
            }
        }
    }

    /// <summary>
    /// The model of a spectrum plot: its spectra.
    /// </summary>
    public class SpectrumPlot
    {
        private readonly List<GraphicsScan> _scans = new List<GraphicsScan>();

        /// <summary>
        /// The spectra, in the order they were added.
        /// </summary>
        public IReadOnlyList<GraphicsScan> Scans => _scans;

        public void AddScan(GraphicsScan scan)
        {
            _scans.Add(scan);
        }

        public void Clear()
        {
            _scans.Clear();
        }

        /// <summary>
        /// The highest intensity of the spectrum at the given position, or 0 when it has no points.
        /// </summary>
        public double BaseForTrace(int index)
        {
            if (index < 0 || index >= _scans.Count || _scans[index].Intensities.Length == 0)
            {
                return 0;
            }

            return _scans[index].Intensities.Max();
        }
    }
}
