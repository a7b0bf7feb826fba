using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.DisplayOptions;

namespace BrimerelFisher.Xcalibur.HomePage.Views.RealtimeDisplay
{
    /// <summary>
    /// The display options dialog of the real time display.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class RealtimeDisplayOptionsView
    {
        public RealtimeDisplayOptionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The row the user picks becomes the trace the editor shows.
        /// </summary>
        private void OnTraceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Traces.DataContext is UserDefinedTraceViewModel viewModel && viewModel.SelectedRowTrace?.FirstOrDefault() != Traces.SelectedItem)
            {
                viewModel.SelectedRowTrace = new[] { Traces.SelectedItem };
            }
        }
    }
}
