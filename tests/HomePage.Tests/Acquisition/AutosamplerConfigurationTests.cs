/*
 * Loads a small pipe-separated instrument configuration into the autosampler provider, then checks
 * the tray names, the vial position check and the injection volume limits that come from it.
 */
using System.IO;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using Xunit;

namespace HomePage.Tests.Acquisition
{
    public class AutosamplerConfigurationTests
    {
        [Fact]
        public void TheAutosamplerIsSetUpFromTheInstrumentConfiguration()
        {
            var path = Path.GetTempFileName();
            try
            {
                // The autosampler line's three numbers are read back as the default, low and high
                // injection volume.
                File.WriteAllText(path, "# comment\nconfiguration|LC-MS\ndevice|AS|Autosampler\nautosampler|None|10|0.5|50\ntray|Rack|2|3\ntray|Plate|8|12\n");
                using (var container = Composition.Create())
                {
                    var autosampler = (AutosamplerProvider)container.GetExportedValue<IAutosamplerProvider>();
                    autosampler.LoadConfiguration(path);

                    // Tray names come back in file order.
                    Assert.Equal(new[] { "Rack", "Plate" }, autosampler.GetAutosamplerTrayNames());
                    Assert.Contains(string.Format(ErrorStrings.SequenceDataVialPositionError, "C1", "A1"),
                        container.GetExportedValue<ISequenceDataValidator>().ValidateVialPosition("C1", null));
                    Assert.Equal((10.0, 0.5, 50.0), (autosampler.GetInjectionVolumeDefault(), autosampler.GetInjectionVolumeLowLimit(), autosampler.GetInjectionVolumeHighLimit()));
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the temporary file does not remain.
                File.Delete(path);
            }
        }
    }
}
