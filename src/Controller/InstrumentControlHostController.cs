/*
 * Passes instrument-status control requests through to a host view model: LoadInstrumentControl
 * hands it a device name plus a fixed assembly and view type name and returns the string the host
 * returns, and UnloadAllInstrumentControls asks it to unload everything.
 */
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.InstrumentControlHost;

namespace BrimerelFisher.Xcalibur.HomePage.Controller
{
    /// <summary>
    /// Shared creation gives every importer one instance and so the same host view model.
    /// </summary>
    [Export(typeof(IInstrumentControlHostController)), PartCreationPolicy(CreationPolicy.Shared)]
    internal class InstrumentControlHostController : IInstrumentControlHostController
    {
        private readonly IInstrumentControlHost32ViewModel _instrumentControlHost32ViewModel;
        [ImportingConstructor]
        public InstrumentControlHostController(IInstrumentControlHost32ViewModel instrumentControlHost32ViewModel)
        {
            _instrumentControlHost32ViewModel = instrumentControlHost32ViewModel;
        }
        public string LoadInstrumentControl(string deviceName)
        {
            // The assembly and type are named as text, so renaming either is not caught at compile
            // time.
            return _instrumentControlHost32ViewModel.Load(
                deviceName,
                "BrimerelFisher.Xcalibur.InstStatusControls32",
                "BrimerelFisher.Xcalibur.InstStatusControls32.ConfiguredDevicesView");
        }
        public void UnloadAllInstrumentControls()
        {
            _instrumentControlHost32ViewModel.UnloadAll();
        }
    }
}
