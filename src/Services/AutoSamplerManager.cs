/*
 * Opens vial selection for the configured autosampler through a host proxy and logs the outcome.
 * The autosampler name is fetched from the acquisition manager on first use and cached in a field,
 * so later calls reuse it without another query. SelectVials returns false without calling the
 * proxy when no name can be obtained.
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.InstrumentControlHost;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IAutoSamplerManager))]
    internal class AutoSamplerManager : IAutoSamplerManager
    {
        private readonly IAcquisitionManager _acquisitionManager;
        private readonly IAutoSamplerHostProxy _autoSamplerHostProxy;
        private readonly ILogger _logger;
        /// <summary>
        /// Empty until GetSelectedAutosampler finds a name; once set it is never cleared.
        /// </summary>
        private string _configuredAutosamplerName;

        [ImportingConstructor]
        public AutoSamplerManager(IAcquisitionManager acquisitionManager, IAutoSamplerHostProxy autoSamplerHostProxy,
            ILogger logger)
        {
            _acquisitionManager = acquisitionManager;
            _autoSamplerHostProxy = autoSamplerHostProxy;
            _logger = logger;
        }

        public bool SelectVials(int options, ref string[] vialPositions, ref int[] vialTypes, ref string trayName)
        {
            // Kept so the final log line can show the tray name before and after the proxy call;
            // "Null" replaces a null input in that message.
            var initialTrayName = trayName ?? "Null";
            var winPositionOnScreen = Control.MousePosition;
            var vialsSelected = false;
            if (GetSelectedAutosampler())
            {
                // The arrays and tray name go by ref, so the proxy's changes reach the caller.
                vialsSelected = _autoSamplerHostProxy.VialSelection(ref vialPositions, ref vialTypes, ref trayName,
                    _configuredAutosamplerName, winPositionOnScreen);

                if (!string.IsNullOrWhiteSpace(_autoSamplerHostProxy.ErrorMessage))
                    _logger
                        ?.LogError(
                            $"AutoSamplerManager.SelectVials : {_autoSamplerHostProxy.ErrorMessage}");
            }
            else
            {
                _logger?.LogError(
                    $"AutoSamplerManager.SelectVials : not able to get the selected auto sampler info {_configuredAutosamplerName}");
            }

            _logger?.LogInformation(
                $"AutoSamplerManager.SelectVials : tray name - prev [{initialTrayName}], cur [{trayName}]");
            return vialsSelected;
        }

        private bool GetSelectedAutosampler()
        {
            if (!string.IsNullOrEmpty(_configuredAutosamplerName))
                return true;

            // Blocks on the task's Result; a null or empty name leaves the field empty, so the
            // next call asks again.
            _configuredAutosamplerName = _acquisitionManager.GetConfiguredAutosamplerDevice().Result;
            return !string.IsNullOrEmpty(_configuredAutosamplerName);
        }
    }
}
