using BrimerelFisher.Xcalibur.Gateshead.Contracts.InvokeSpecification;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.GhCard
{
    /// <summary>
    /// What the user chose in the card dialog: the view or application to open, and the method
    /// configuration to open it with.
    /// </summary>
    internal class InvokeSpecification
    {
        /// <summary>
        /// Where the card dialog leads.
        /// </summary>
        public enum InvokeTarget
        {
            /// <summary>A new sequence in the sequence setup view.</summary>
            SetupAcquisition,

            /// <summary>The instrument setup application.</summary>
            AdvancedSetup
        }

        public InvokeTarget Target { get; set; }

        public MethodConfigSelections Selections { get; set; }
    }
}
