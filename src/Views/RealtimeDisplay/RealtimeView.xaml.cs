/*
 * Code-behind that keeps one of three plots (chromatogram, mass spectrum and PDA spectrum)
 * highlighted at a time and mirrors that choice into the lower panel's view model. It also sizes
 * the lower panel's grid row and the two spectrum plots inside it. On resize, the panel height is
 * written back to the view model, and the row is restored from that value when the panel becomes
 * visible again. This lets the user's chosen height survive hiding the panel.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using BrimerelFisher.CommonCore.WpfPlot;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.RealtimeDisplay;

namespace BrimerelFisher.Xcalibur.HomePage.Views.RealtimeDisplay
{
    /// <summary>
    ///     Interaction logic for RealtimeView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class RealtimeView : UserControl
    {
        /// <summary>
        /// Shared zero-height value used to collapse the lower panel's row while the panel is
        /// hidden.
        /// </summary>
        private static readonly GridLength ZeroLength = new GridLength(0.0);

        /// <summary>Realtime view constructor</summary>
        public RealtimeView()
        {
            this.InitializeComponent();

            //Clear chromatogram highlight if user mouse clicks on spectrum plot area.
            var chroPlot = this.ChromatogramPlot.ChroPlot;
            this.SpectrumPlot.SpectrumPlot.ControlSelected += this.SpectrumSelected;

            // Clear spectrum plot highlight if user mouse clicks on chromatogram plot area.
            chroPlot.ControlSelected += this.ChromatogramSelected;
            this.SpectrumPlotPda.SpectrumPlot.ControlSelected += this.SpectrumPdaSelected;

            // Setting default selected plot.
            this.ChromatogramPlot.ChroPlot.SelectPlot(true);
        }

        /// <summary>
        /// Each selection handler deselects the other two plots before selecting its own, so only
        /// one plot stays highlighted. The view model is told only when the lower panel's data
        /// context is a RealtimeDisplayViewModel.
        /// </summary>
        private void SpectrumSelected(object sender, ControlSelectedEventArgs e)
        {
            this.ChromatogramPlot.ChroPlot.SelectPlot(false);
            this.SpectrumPlotPda.SpectrumPlot.SelectPlot(false);
            this.SpectrumPlot.SpectrumPlot.SelectPlot(true);
            if (this.LowerPanel.DataContext is RealtimeDisplayViewModel vm)
            {
                vm.SelectedPlot = LastSelectedPlot.MassSpectrumSelected;
            }
        }

        private void SpectrumPdaSelected(object sender, ControlSelectedEventArgs e)
        {
            this.ChromatogramPlot.ChroPlot.SelectPlot(false);
            this.SpectrumPlot.SpectrumPlot.SelectPlot(false);
            this.SpectrumPlotPda.SpectrumPlot.SelectPlot(true);
            if (this.LowerPanel.DataContext is RealtimeDisplayViewModel vm)
            {
                vm.SelectedPlot = LastSelectedPlot.PdaSpectrumSelected;
            }
        }

        private void ChromatogramSelected(object sender, ControlSelectedEventArgs e)
        {
            this.SpectrumPlot.SpectrumPlot.SelectPlot(false);
            this.SpectrumPlotPda.SpectrumPlot.SelectPlot(false);
            this.ChromatogramPlot.ChroPlot.SelectPlot(true);
            if (this.LowerPanel.DataContext is RealtimeDisplayViewModel vm)
            {
                vm.SelectedPlot = LastSelectedPlot.ChromatogramSelected;
            }
        }

        private void LowerPanelVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.LowerPanel.Visibility == Visibility.Visible)
            {
                // A value of -1 means no stored height. Without a view model, or with a stored
                // height of zero or less, the row keeps whatever height it has.
                var lowerPanelHeight = -1d;
                if (this.LowerPanel.DataContext is RealtimeDisplayViewModel viewModel)
                {
                    lowerPanelHeight = viewModel.LowerPanelGridHeight;
                }

                if (lowerPanelHeight > 0)
                {
                    // Restores the row that the hidden branch collapses to zero, using the
                    // remembered height.
                    this.PlotGrid.RowDefinitions[3].Height = new GridLength(lowerPanelHeight);
                }
            }
            else
            {
                this.PlotGrid.RowDefinitions[3].Height = ZeroLength;
            }
        }

        private void LowerPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width-only resizes are ignored, so the stored height and the plot heights change
            // only when the height does.
            if (!e.HeightChanged)
            {
                return;
            }

            if (this.LowerPanel.DataContext is RealtimeDisplayViewModel viewModel)
            {
                // Remembered so that LowerPanelVisibleChanged can restore this height when the
                // panel is shown again.
                viewModel.LowerPanelGridHeight = e.NewSize.Height;
            }

            this.AdjustSpecPdaPlotHeights(e.NewSize.Height);
        }

        private void SpectrumPlotIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Showing or hiding either spectrum plot re-splits the panel's current height between
            // the plots that are visible.
            this.AdjustSpecPdaPlotHeights(this.LowerPanel.ActualHeight);
        }

        private void PdaPlotIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.AdjustSpecPdaPlotHeights(this.LowerPanel.ActualHeight);
        }

        private void AdjustSpecPdaPlotHeights(double height)
        {
            // Example: a 300-high panel with both plots visible gives each plot 150, and with one
            // visible that plot gets 300. A height of zero or less gives 0.
            var specPdaHeight = height <= 0 ? 0 : this.SpectrumPlot.IsVisible && this.SpectrumPlotPda.IsVisible ? height / 2.0 : height;
            // Hidden plots get height 0, so they take no space in the panel.
            this.SpectrumPlot.Height = this.SpectrumPlot.IsVisible ? specPdaHeight : 0;
            this.SpectrumPlotPda.Height = this.SpectrumPlotPda.IsVisible ? specPdaHeight : 0;
        }
    }
}
