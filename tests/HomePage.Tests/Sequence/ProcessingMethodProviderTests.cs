/*
 * Exercises the processing-method provider and PrecisionSettings. The provider reads a JSON .pmd
 * file to give calibration and QC level names, and a component list with retention time,
 * chromatogram trace and smoothing settings. Damaged, missing or level-less methods must give
 * empty results, not exceptions. PrecisionSettings maps each mass analyzer type to a display
 * precision and a default mass tolerance.
 */
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.FilterEnums;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Services;
using Xunit;

namespace HomePage.Tests.Sequence
{
    public class ProcessingMethodProviderTests
    {
        [Fact]
        public void LevelsAndComponentsComeFromTheMethodFile()
        {
            using (var files = new SequenceTestFiles())
            {
                var provider = files.Get<IProcessingMethodProvider>();
                var method = files.Write("quan.pmd", SequenceTestFiles.Method);

                // GetLevels returns two lists: index 0 holds the calibration levels and index 1
                // the QC levels.
                var levels = provider.GetLevels(Path.Combine(files.Folder, "quan"));
                Assert.Equal(new[] { "L1", "L2" }, levels[0]);
                Assert.Equal(new[] { "QcLow", "QcHigh" }, levels[1]);

                // With a 10 ppm tolerance, a single mass of 195 becomes 195 ± 195 × 10 /
                // 1,000,000, which is 195 ± 0.00195. The second range stays exactly 100 to 110.
                var components = provider.GetComponents(method, new MassOptions { Tolerance = 10, ToleranceUnits = ToleranceUnits.ppm });
                Assert.Equal(new[] { "Internal", "Caffeine" }, components.Select(c => c.Name));
                Assert.Equal(new[] { 3.5, 2.5 }, components.Select(c => c.Location.UserEnteredRT));
                // Components keep the method's order. Internal comes first and has no calibration
                // settings.
                Assert.Null(components[0].CalibrationSettings);
                var trace = components[1].AllChromatogramSettings;
                Assert.Equal(Device.MS, trace.Instrument);
                Assert.Equal("ms", trace.Filter);
                Assert.Equal(TraceType.MassRange, trace.ChroSettings.Trace);
                Assert.Equal(2, trace.ChroSettings.MassRangeCount);
                // The precision argument of 9 compares to nine decimal places. That catches a
                // wrong ppm scale while allowing floating-point rounding.
                Assert.Equal(195 - 0.00195, trace.ChroSettings.MassRanges[0].Low, 9);
                Assert.Equal(195 + 0.00195, trace.ChroSettings.MassRanges[0].High, 9);
                Assert.Equal(new[] { 100.0, 110.0 }, new[] { trace.ChroSettings.MassRanges[1].Low, trace.ChroSettings.MassRanges[1].High });
                Assert.Equal(SmoothMethod.Gaussian, components[1].SmoothingSettings.SmoothMethod);
                Assert.Equal(7, components[1].SmoothingSettings.SmoothingPoints);
                Assert.Equal(2, components[1].SmoothingSettings.SmoothRepeat);
                Assert.True(provider.IsFileValid(method));
            }
        }

        [Fact]
        public void UnreadableMethodsGiveNoLevelsNorComponents()
        {
            using (var files = new SequenceTestFiles())
            {
                var provider = files.Get<IProcessingMethodProvider>();
                // A JSON array cut off mid-way is invalid. A method with one bare component is
                // valid but has no levels.
                var damaged = files.Write("damaged.pmd", "{ \"Components\": [");
                var uncalibrated = files.Write("plain.pmd", "{ \"Components\": [ { \"Name\": \"Internal\" } ] }");

                Assert.False(provider.IsFileValid(damaged));
                // The mass options may be null here, and an unreadable file yields an empty
                // component list.
                Assert.Empty(provider.GetComponents(damaged, null));
                // A file that does not exist, or one without levels, gives an empty level result
                // instead of throwing.
                Assert.Empty(provider.GetLevels(Path.Combine(files.Folder, "missing.pmd")));
                Assert.True(provider.IsFileValid(uncalibrated));
                Assert.Empty(provider.GetLevels(uncalibrated));
            }
        }

        [Fact]
        public void MassPrecisionFollowsTheAnalyzer()
        {
            // Ion trap and TOF both map to 2 decimals and 0.5 amu. Single quadrupole maps to 1
            // decimal and 1 amu, and FTMS to 4 decimals and 5 ppm.
            var trap = PrecisionSettings.FromAnalyzer(MassAnalyzerType.MassAnalyzerITMS);
            var singleQuad = PrecisionSettings.FromAnalyzer(MassAnalyzerType.MassAnalyzerSQMS);
            var orbitrap = PrecisionSettings.FromAnalyzer(MassAnalyzerType.MassAnalyzerFTMS);
            var tof = PrecisionSettings.FromAnalyzer(MassAnalyzerType.MassAnalyzerTOFMS);

            Assert.Equal(new object[] { 2, 0.5, ToleranceUnits.amu }, new object[] { trap.MassPrecision, trap.MassTolerance, trap.MassToleranceUnit });
            Assert.Equal(new object[] { 1, 1.0, ToleranceUnits.amu }, new object[] { singleQuad.MassPrecision, singleQuad.MassTolerance, singleQuad.MassToleranceUnit });
            Assert.Equal(new object[] { 4, 5.0, ToleranceUnits.ppm }, new object[] { orbitrap.MassPrecision, orbitrap.MassTolerance, orbitrap.MassToleranceUnit });
            Assert.Equal(new object[] { 2, 0.5, ToleranceUnits.amu }, new object[] { tof.MassPrecision, tof.MassTolerance, tof.MassToleranceUnit });
        }
    }
}
