namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.RunStatus
{
    /// <summary>
    /// A row of the run status tree: an instrument with its status, or one of its details.
    /// </summary>
    internal class RunStatusNodeModel
    {
        public string Name { get; set; }

        /// <summary>
        /// The name the instrument is configured under; the key of its status control.
        /// </summary>
        public string DeviceName { get; set; }

        public string Status { get; set; }

        public bool IsInstrumentNode { get; set; }
    }

    /// <summary>
    /// An instrument row of the run status tree with the detail rows below it.
    /// </summary>
    internal class RunStatusItem : RunStatusNodeModel
    {
        public RunStatusNodeModel[] RunStatusNodeModel { get; set; } = new RunStatusNodeModel[0];
    }
}
