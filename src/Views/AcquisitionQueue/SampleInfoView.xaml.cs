using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Xcalibur.HomePage.Views.AcquisitionQueue
{
    /// <summary>
    /// The sample-information window's view, which the modeless dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class SampleInfoView
    {
        public SampleInfoView()
        {
            InitializeComponent();
        }
    }
}
