/*
 * Checks how AcqXMethodValidator judges instrument method files that each test writes into its own
 * temp folder. Every file starts with a pump section that already holds the AcquireX flag,
 * followed by the device's section. Because the pump's flag never makes a check pass, the
 * assertions show that only the device section is read. The facts cover the full method check, the
 * need for a data-dependent scan event, where the global flag must sit, and the bound on the
 * exclusion window.
 */
using System;
using System.IO;
using BrimerelFisher.Xcalibur.HomePage.Services.XcalService;
using Xunit;

namespace HomePage.Tests.AcquireX
{
    /// <summary>
    /// The page's method checks on instrument method files the tests write (one "[device]"
    /// section per device), for the device AcquireX supports.
    /// </summary>
    public class AcqXMethodValidatorTests : IDisposable
    {
        /// <summary>
        /// Write puts this name in the section header; the assertions expect any other device name
        /// to fail.
        /// </summary>
        private const string Device = "TNG-Calcium";
        private const string Flag = "Xcalibur AcquireX enabled for method modifications = True";
        private const string Columns = "CompoundName|m/z|t start (min)|t stop (min)|";
        /// <summary>
        /// xUnit builds a new instance for each fact, so each fact gets a fresh, unique folder and
        /// files never clash.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public AcqXMethodValidatorTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes every file that Write created.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void MethodIsValidWhenItsListsCarryTheAcquireXLabelAndTheirStartTimes()
        {
            var lists = new[]
            {
                "TargetedInclusionMassList", "Filter Label = Xcalibur AcquireX", Columns,
                "TargetedExclusionMassList", "Filter Label = Xcalibur AcquireX", Columns
            };
            var method = Write(new[] { Flag, "Experiment 1" }, lists);
            // Argument order after the path: need the inclusion list, need the exclusion list,
            // need fragment injection, then the device.
            Assert.True(AcqXMethodValidator.IsMethodValid(method, true, true, false, Device));
            Assert.False(AcqXMethodValidator.IsMethodValid(method, true, true, false, "Other-Device"));
            Assert.False(AcqXMethodValidator.IsMethodValid(Path.Combine(_folder, "missing.meth"), false, false, false, Device));

            // Only the flag's value changes to False; the lists stay the same, and the method is
            // still rejected.
            var flagOff = Write(new[] { Flag.Replace("True", "False") }, lists);
            Assert.False(AcqXMethodValidator.IsMethodValid(flagOff, false, false, false, Device));

            // Without the flag the scan stops at the first experiment: only what is not needed passes.
            var noFlag = Write(new[] { "Experiment 1" }, lists);
            Assert.True(AcqXMethodValidator.IsMethodValid(noFlag, false, false, false, Device));
            Assert.False(AcqXMethodValidator.IsMethodValid(noFlag, true, false, false, Device));

            // Only an inclusion list with a foreign label, so the check passes only when inclusion
            // is not required.
            var otherLabel = Write(new[] { Flag, "TargetedInclusionMassList", "Filter Label = Other", Columns });
            Assert.False(AcqXMethodValidator.IsMethodValid(otherLabel, true, false, false, Device));
            Assert.True(AcqXMethodValidator.IsMethodValid(otherLabel, false, false, false, Device));

            // The columns lack "t start (min)", so requiring the exclusion list fails.
            var noStartTime = Write(new[] { Flag, "TargetedExclusionMassList", "Filter Label = Xcalibur AcquireX", "CompoundName|m/z|" });
            Assert.False(AcqXMethodValidator.IsMethodValid(noStartTime, false, true, false, Device));
        }

        [Fact]
        public void FragmentInjectionNeedsADataDependentScanEvent()
        {
            var head = new[] { Flag, "TargetedExclusionMassList", "Filter Label = Xcalibur AcquireX", Columns };
            // A ddMSn scan event satisfies fragment injection.
            var ddMsn = Write(head, new[] { "Scan Event 1", "Scan FullScan", "Scan Event 2", "Scan ddMSnScan" });
            // An inclusion list that falls back to data-dependent scans when no targets are found
            // also satisfies it.
            var inclusionFallback = Write(head, new[] { "Scan Event 1", "TargetedInclusionMassList", "Do Data dependent if no targets are found = True" });
            var fullScansOnly = Write(head, new[] { "Scan Event 1", "Scan FullScan" });
            var noFallback = Write(head, new[] { "Scan Event 1", "TargetedInclusionMassList", "Do Data dependent if no targets are found = False" });

            Assert.True(AcqXMethodValidator.IsMethodValid(ddMsn, false, true, true, Device));
            Assert.True(AcqXMethodValidator.IsMethodValid(inclusionFallback, false, true, true, Device));
            Assert.False(AcqXMethodValidator.IsMethodValid(fullScansOnly, false, true, true, Device));
            Assert.False(AcqXMethodValidator.IsMethodValid(noFallback, false, true, true, Device));
        }

        [Fact]
        public void GlobalFlagCountsOnlyBeforeTheFirstExperiment()
        {
            // The flag counts when it comes before "Experiment 1", even after other lines.
            Assert.True(AcqXMethodValidator.IsGlobalAutoMsEnabled(Write(new[] { "Method", Flag, "Experiment 1" }), Device));
            Assert.False(AcqXMethodValidator.IsGlobalAutoMsEnabled(Write(new[] { "Experiment 1", Flag }), Device));
            Assert.False(AcqXMethodValidator.IsGlobalAutoMsEnabled(Write(new[] { Flag.Replace("True", "False") }), Device));
            Assert.False(AcqXMethodValidator.IsGlobalAutoMsEnabled(Write(new[] { Flag }), "Other-Device"));
        }

        [Fact]
        public void ExclusionWindowIsAtMost120TimesTheExperimentsEndTime()
        {
            // The bound is 120 × 2.5 = 300, so 300 passes and 301 fails.
            var method = Write(new[] { "Experiment 1", "Start Time (min) = 0", "End Time (min) = 2.5" });
            Assert.True(AcqXMethodValidator.IsExclusionWindowValid(300, method, Device));
            Assert.False(AcqXMethodValidator.IsExclusionWindowValid(301, method, Device));
            // Without a start time the method is rejected even for a window of 1; without an
            // experiment line it is rejected as well.
            Assert.False(AcqXMethodValidator.IsExclusionWindowValid(1, Write(new[] { "Experiment 1", "End Time (min) = 2.5" }), Device));
            Assert.False(AcqXMethodValidator.IsExclusionWindowValid(1, Write(new[] { "Start Time (min) = 0", "End Time (min) = 2.5" }), Device));
        }

        /// <summary>
        /// Writes a method file whose device section holds the lines, after a pump's section.
        /// </summary>
        private string Write(params string[][] lines)
        {
            var file = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".meth");
            // The header line is built from Device, which is why a call with another device name
            // does not find this section.
            File.WriteAllLines(file, new[] { "[Pump]", Flag, "[" + Device + "]" });
            foreach (var part in lines)
            {
                // Each array is appended in order, so a header part and a scan part follow one
                // another.
                File.AppendAllLines(file, part);
            }

            return file;
        }
    }
}
