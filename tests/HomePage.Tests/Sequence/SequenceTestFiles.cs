using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.Vial;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;

namespace HomePage.Tests.Sequence
{
    /// <summary>
    /// A temporary folder for the files a test makes, and the program's parts composed with an
    /// autosampler of one 2 x 5 tray ("Tray1", A1..B5; injection volume 5, limits 1 to 100).
    /// </summary>
    internal sealed class SequenceTestFiles : IDisposable
    {
        /// <summary>
        /// A processing method whose first component is not calibrated and whose second has the
        /// levels L2 (10), L1 (1) and QcHigh (50), QcLow (5).
        /// </summary>
        public const string Method = @"{ ""Components"": [
            { ""Name"": ""Internal"", ""Location"": { ""UserEnteredRT"": 3.5 } },
            { ""Name"": ""Caffeine"", ""Location"": { ""UserEnteredRT"": 2.5 },
              ""AllChromatogramSettings"": { ""Instrument"": ""MS"", ""Filter"": ""ms"",
                ""ChroSettings"": { ""Trace"": ""MassRange"", ""MassRanges"": [ { ""Low"": 195.0, ""High"": 195.0 }, { ""Low"": 100, ""High"": 110 } ], ""MassRangeCount"": 2 } },
              ""SmoothingSettings"": { ""SmoothMethod"": ""Gaussian"", ""SmoothingPoints"": 7, ""SmoothRepeat"": 2 },
              ""CalibrationSettings"": { ""ComponentType"": ""TargetCompound"", ""TargetCompoundSettings"": {
                ""CalibrationLevels"": [ { ""Name"": ""L2"", ""BaseAmount"": 10 }, { ""Name"": ""L1"", ""BaseAmount"": 1 } ],
                ""QcLevels"": [ { ""Name"": ""QcHigh"", ""BaseAmount"": 50 }, { ""Name"": ""QcLow"", ""BaseAmount"": 5 } ] } } } ] }";

        public SequenceTestFiles()
        {
            Folder = Path.Combine(Path.GetTempPath(), "HomePageTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Container = Composition.Create();
            ((AutosamplerProvider)Container.GetExportedValue<IAutosamplerProvider>())
                .Configure(VirtualAutosamplerType.None, 5, 1, 100, new TrayLayout("Tray1", 2, 5));
        }

        public string Folder { get; }

        public CompositionContainer Container { get; }

        public T Get<T>()
        {
            return Container.GetExportedValue<T>();
        }

        /// <summary>
        /// Writes the file under the folder and returns its full name.
        /// </summary>
        public string Write(string name, string text)
        {
            var fileName = Path.Combine(Folder, name);
            File.WriteAllText(fileName, text);
            return fileName;
        }

        public void Dispose()
        {
            Container.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
