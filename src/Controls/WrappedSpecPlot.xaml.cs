/*
 * A WPF control that wraps a spectrum plot and drives it entirely from bindable dependency
 * properties. Setting SpecData redraws the plot, choosing the axes, the normalization and a
 * heading from the model, and a null SpecData clears the plot. ClearSpecPlot is a one-shot
 * trigger, ShowSpecPlot toggles visibility and ZoomSpectrumPlot forwards zoom commands to the
 * plot. InteractiveMode, set by a region selection or by InteractiveSpectrumPlot, makes the
 * control drop timed data updates so the user's view stays in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.PlotCore;
using BrimerelFisher.CommonCore.WpfPlot.Controls;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Services;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.RealtimeDisplay;
using TextBlock = BrimerelFisher.CommonCore.PlotCore.TextBlock;

namespace BrimerelFisher.Xcalibur.HomePage.Controls
{
	/// <summary>
	/// Interaction logic for WrappedSpecPlot.xaml
	/// </summary>
	public partial class WrappedSpecPlot : UserControl
	{
		#region Binding Dependancy Properties
		/// <summary>
		/// Identifies the SpecData dependency property.
		/// </summary>
		public static readonly DependencyProperty SpecDataProperty = DependencyProperty.Register("SpecData",
			typeof(SpectrumDisplayModel), typeof(WrappedSpecPlot), new PropertyMetadata(SpecDataCallback));

		/// <summary>
		/// Show the specplot at a point in time.
		/// </summary>
		public static readonly DependencyProperty ShowSpecPlotProperty = DependencyProperty.Register("ShowSpecPlot",
			typeof(bool), typeof(WrappedSpecPlot), new UIPropertyMetadata(false, ShowSpecPlotCallback));

		/// <summary>
		/// Clear the plot when set to true.
		/// </summary>
		public static readonly DependencyProperty ClearSpecPlotProperty = DependencyProperty.Register("ClearSpecPlot",
			typeof(bool), typeof(WrappedSpecPlot), new PropertyMetadata(ClearSpecPlotCallback));

		/// <summary>
		/// Identifies the ZoomSpectrumPlot dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomSpectrumPlotProperty = DependencyProperty.Register(
			"ZoomSpectrumPlot",
			typeof(ZoomAction), typeof(WrappedSpecPlot), new PropertyMetadata(ZoomAction.None, ZoomSpectrumPlotCallback));

		public static readonly DependencyProperty InteractiveSpectrumPlotProperty = DependencyProperty.Register(
			"InteractiveSpectrumPlot", typeof(bool), typeof(WrappedSpecPlot),
			new UIPropertyMetadata(false, InteractiveSpectrumPlotCallback));

		public bool InteractiveSpectrumPlot
		{
			get => (bool) GetValue(InteractiveSpectrumPlotProperty);

			set => SetValue(InteractiveSpectrumPlotProperty, value);
		}

		/// <summary>
		/// Copies the bound value into InteractiveMode, which UpdateSpectrumPlot reads. A true
		/// value set here behaves like a region selection, and a false value turns timed updates
		/// back on.
		/// </summary>
		private static void InteractiveSpectrumPlotCallback(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			var plotControl = d as WrappedSpecPlot;
			if (plotControl == null || e.NewValue == null) return;

			plotControl.InteractiveMode = (bool) e.NewValue;
		}

		public WrappedSpecPlot()
		{
			InitializeComponent();
		}

		public bool ClearSpecPlot
		{
			get => (bool) GetValue(ClearSpecPlotProperty);
			set => SetValue(ClearSpecPlotProperty, value);
		}

		public bool ShowSpecPlot
		{
			get => (bool) GetValue(ShowSpecPlotProperty);
			set => SetValue(ShowSpecPlotProperty, value);
		}

		public SpectrumDisplayModel SpecData
		{
			get => (SpectrumDisplayModel) GetValue(SpecDataProperty);
			set => SetValue(SpecDataProperty, value);
		}

		public ZoomAction ZoomSpectrumPlot
		{
			get => (ZoomAction) GetValue(ZoomSpectrumPlotProperty);
			set => SetValue(ZoomSpectrumPlotProperty, value);
		}
		#endregion

		#region Callback processing methods
		private static void ClearSpecPlotCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var plotControl = d as WrappedSpecPlot;
			// Only a change to true acts, so the false value written below ends here.
			if (plotControl == null || (bool) e.NewValue == false)
				return;

			plotControl.ClearSpectrumPlot();
			// Resetting to false lets the next true be a real value change. Property callbacks
			// fire only on changes, so without this reset a second clear request would be lost.
			plotControl.ClearSpecPlot = false;
		}


		private static void ShowSpecPlotCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var plotControl = d as WrappedSpecPlot;
			if (plotControl == null || e.NewValue == null)
				return;

			// Hidden rather than Collapsed, so the plot keeps its layout space while it is not
			// shown.
			plotControl.SpectrumPlot.Visibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Hidden;
		}


		private static void SpecDataCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var plotControl = d as WrappedSpecPlot;
			if (plotControl == null)
				return;

			// The property already holds e.NewValue here. A null model clears the plot instead of
			// drawing it.
			var specData = plotControl.SpecData;
			if (specData != null)
				plotControl.UpdateSpectrumPlot(specData);
			else
				plotControl.ClearSpectrumPlot();
		}


		private static void ZoomSpectrumPlotCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var plotControl = d as WrappedSpecPlot;
			if (plotControl == null)
				return;

			var zoom = (ZoomAction) e.NewValue;
			var specPlot = plotControl.SpectrumPlot;
			// Zoom commands apply only while the plot has an active selection and are otherwise
			// ignored. Because the callback fires only on a change, repeating the same action
			// needs the bound value to change in between, for example back to None.
			if (specPlot.ActiveSelection)
				switch (zoom)
				{
					case ZoomAction.None:
						//nothing to do here
						break;
					case ZoomAction.ZoomInX:
						specPlot.ZoomInX();
						break;
					case ZoomAction.ZoomOutX:
						specPlot.ZoomOutX();
						break;
					case ZoomAction.ZoomAllX:
						specPlot.ZoomAllX();
						break;
					case ZoomAction.ZoomInY:
						specPlot.ZoomInY();
						break;
					case ZoomAction.ZoomOutY:
						specPlot.ZoomOutY();
						break;
					case ZoomAction.ZoomAllY:
						specPlot.ZoomAllY();
						break;
					default:
						// Any ZoomAction value not listed above throws.
						throw new ArgumentOutOfRangeException();
				}
		}
		#endregion

		#region Private plot manipulation methods
		private void ClearSpectrumPlot()
		{
			SpectrumPlot.ClearHeaders();
			SpectrumPlot.RemoveAllTraces();
			SpectrumPlot.InvalidateVisual();
		}

		private void UpdateSpectrumPlot(SpectrumDisplayModel data)
		{
			// While the user is interacting, updates flagged as timed are skipped so the current
			// zoom and selection stay. Updates without that flag still redraw the plot.
			if (InteractiveMode && data.TimedDataUpdate)
				return;

			ClearSpectrumPlot();

			// A model without precision data falls back to default PrecisionSettings. Its
			// MassPrecision sets the number of decimals on peak labels.
			var precisionSettings =
				data.PrecisionData != null ? data.PrecisionData : new PrecisionSettings();
			SpectrumPlot.LabelDecimals = precisionSettings.MassPrecision;

			//extend to modest use of UV - plot vals rather than abundance
			//======================================================
			if (data.DeviceType == Device.Pda)
			{
				// PDA data is plotted as raw absorbance against wavelength. Every other device
				// type is normalized and shown as percent relative abundance against m/z.
				SpectrumPlot.NormalMode = NormalMode.None;
				SpectrumPlot.PercentYScale = false;
				SpectrumPlot.YAxisName = "µAU";
				SpectrumPlot.XAxisName = "Wavelength (nm)";
			}
			else
			{
				SpectrumPlot.NormalMode = NormalMode.Normalize;
				SpectrumPlot.PercentYScale = true;
				SpectrumPlot.YAxisName = "Relative Abundance";
				SpectrumPlot.XAxisName = "m/z";
			}

			SpectrumPlot.CreateSpectrum(data.Scan);

			// The heading is built after CreateSpectrum because CreateHeading reads the base peak
			// of trace 0 from the newly created spectrum.
			var newHead = CreateHeading(data);
			SpectrumPlot.ClearHeaders();
			SpectrumPlot.SetHeading(HeadingManager.HeaderPosition.HpTop, newHead, false, false);
			SpectrumPlot.InvalidateVisual();
		}

		private TextBlock CreateHeading(SpectrumDisplayModel data)
		{
			// The heading is one line tall when no filter style is shown and two lines otherwise.
			// For example, FilterMode.None gives a height of 1.1 and any other mode gives 2.1.
			var lineNum = data.FilterStyle == FilterMode.None ? 1 : 2;
			var head = new TextBlock(60.0f, lineNum + 0.1f, new PlotFont("Arial", 8.0));
			// Without a path, the heading stays empty and no scan, RT, NL or filter text is added.
			if (string.IsNullOrEmpty(data.PathForHeading))
				return head;

			head.Append(data.PathForHeading, 0.5, PlotColor.Blue, true);
			// A scan number of -1 or less leaves out the "#" segment.
			if (data.ScanNumber > -1)
			{
				head.Append("#", 0.5, PlotColor.Black, true);
				head.Append(data.ScanNumber.ToString(), 0.1, PlotColor.Blue, true);
			}

			head.Append("RT:", 0.5, PlotColor.Black, true);
			var numberFormatInfo = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
			// The RT value uses two decimals in the current culture, so 12.3456 becomes "12.35"
			// under en-US.
			head.Append(data.RtForHeading.ToString("F2", numberFormatInfo), 0.5, PlotColor.Blue, false);

			head.Append("NL:", 0.5, PlotColor.Black, true);
			var peakFormatter = new BaseFormat(SpectrumPlot.Spectrum.BaseForTrace(0));
			head.Append(peakFormatter.ValueAsString(), 0.5, PlotColor.Blue, true);

			switch (data.FilterStyle)
			{
				case FilterMode.ScanType:
					// Each filter mode adds its text only when FilterForHeading is non-null. Scan
					// type text is drawn in blue and filter text in dark red.
					if (data.FilterForHeading != null)
					{
						head.Add($"T:", 0, 1, PlotColor.Black, true);
						head.Append(data.FilterForHeading, 0.5, PlotColor.Blue, true);
					}

					break;
				case FilterMode.Filter:
					if (data.FilterForHeading != null)
					{
						head.Add("F:", 0, 1, PlotColor.Black, true);
						head.Append(data.FilterForHeading, 0.5, PlotColor.DarkRed, true);
					}

					break;
				default:
					// Nothing to do here
					break;
			}

			return head;
		}
		#endregion


		#region Events

		private void SpecPlot_OnGraphRegionSelected(object sender, GraphRegionSelectedEventArgs e)
		{
			// Marking the control interactive first makes any timed update still arriving be
			// ignored by UpdateSpectrumPlot.
			InteractiveMode = true;

			// Stop automatic updates when region selected
			if (DataContext is RealtimeDisplayViewModel viewModel &&
				viewModel.StopAutomaticSpectrumUpdateCommand.CanExecute(null))
				viewModel.StopAutomaticSpectrumUpdateCommand.Execute(null);
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Region selection only ever sets this to true. In this class, only the
		/// InteractiveSpectrumPlot callback can set it back to false.
		/// </summary>
		public bool InteractiveMode { get; set; }

		#endregion
	}
}
