using System;
using System.Diagnostics.CodeAnalysis;
using BrimerelFisher.Xcalibur.HomePage.Constants;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Sequence
{
    /// <summary>
    /// The view of the run options dialog, which the dialog service finds by its name.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ExperimentSettingsView
    {
        public ExperimentSettingsView()
        {
            InitializeComponent();
            PowerSchemes.ItemsSource = Enum.GetValues(typeof(SystemOption));
        }
    }
}
