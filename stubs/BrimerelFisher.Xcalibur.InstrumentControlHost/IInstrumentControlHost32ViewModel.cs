// Stand-in for the instrument-control host (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.InstrumentControlHost
{
    /// <summary>
    /// The panel that hosts the status controls of the configured devices.
    /// </summary>
    public interface IInstrumentControlHost32ViewModel
    {
        /// <summary>
        /// Hosts the status control of a device: the view type in the named assembly.
        /// </summary>
        /// <returns>Empty when the control is hosted, otherwise why it is not.</returns>
        string Load(string deviceName, string assemblyName, string viewTypeName);

        /// <summary>
        /// Removes every hosted control.
        /// </summary>
        void UnloadAll();
    }
}
