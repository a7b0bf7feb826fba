// Stand-in for the instrument-control host (not available here); see README.md.
// Plain stand-in: it keeps which control each device has and answers from that; no control is
// really shown.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using BrimerelFisher.UXLibrary.Common;

namespace BrimerelFisher.Xcalibur.InstrumentControlHost
{
    /// <summary>
    /// The panel that hosts the status controls of the configured devices.
    /// </summary>
    [Export(typeof(IInstrumentControlHost32ViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class InstrumentControlHost32ViewModel : ViewModelBase, IInstrumentControlHost32ViewModel
    {
        private Dictionary<string, string> _hostedControls = new Dictionary<string, string>();

        /// <summary>
        /// The hosted control of each device, as "view type, assembly"; a new dictionary after each
        /// change, so that the view shows it again.
        /// </summary>
        public IReadOnlyDictionary<string, string> HostedControls => _hostedControls;

        /// <summary>
        /// Hosts the control in place of the one the device had; fails when a name is missing.
        /// </summary>
        public string Load(string deviceName, string assemblyName, string viewTypeName)
        {
            if (string.IsNullOrWhiteSpace(deviceName))
            {
                return "No device name was given.";
            }

            if (string.IsNullOrWhiteSpace(assemblyName) || string.IsNullOrWhiteSpace(viewTypeName))
            {
                return $"No status control was given for the device {deviceName}.";
            }

            _hostedControls = new Dictionary<string, string>(_hostedControls) { [deviceName] = $"{viewTypeName}, {assemblyName}" };
            OnPropertyChanged(nameof(HostedControls));
            return string.Empty;
        }

        /// <inheritdoc />
        public void UnloadAll()
        {
            _hostedControls = new Dictionary<string, string>();
            OnPropertyChanged(nameof(HostedControls));
        }
    }
}
