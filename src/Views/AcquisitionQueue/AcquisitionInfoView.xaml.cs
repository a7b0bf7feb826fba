/*
 * Code-behind for a user control that disposes its data context when the owning dispatcher starts
 * shutting down.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace BrimerelFisher.Xcalibur.HomePage.Views.AcquisitionQueue
{
    /// <summary>
    ///     Interaction logic for AcquisitionInfoView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class AcquisitionInfoView : UserControl
    {
        /// <summary>The Constructor</summary>
        public AcquisitionInfoView()
        {
            this.InitializeComponent();

            this.Dispatcher.ShutdownStarted += this.OnDispatcherShutDownStarted;
        }

        #region Private Methods

        private void OnDispatcherShutDownStarted(object sender, EventArgs e)
        {
            // A null or non-disposable data context fails this pattern match, so nothing is
            // disposed.
            if (this.DataContext is IDisposable viewModel)
            {
                viewModel.Dispose();
            }
        }
        #endregion
    }
}
