/*
 * Round-trips sequences through the sequence manager and the temporary-sequence provider, using
 * files in a scratch folder. Saving stamps the save count and the user on the sequence. Reading
 * restores the samples, the header info and the description, and records an open event in the
 * audit trail. A temporary sequence copies a 1-based row range of a saved file into another
 * folder. Failures are checked by exception type and message text.
 */
using System;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.ImplAuditing;
using Newtonsoft.Json;
using Xunit;

namespace HomePage.Tests.Sequence
{
    public class SequenceFileTests
    {
        /// <summary>
        /// Fills every kind of field so that comparing the JSON after a round trip covers them all:
        /// an overlapped bracket, a tray, user labels, a column position, a negative column width
        /// and per-row values. The format {i + 1:00} names rows run01, run02 and so on, with vials
        /// A1, A2 and so on.
        /// </summary>
        private static ISequenceData Sequence(int rows)
        {
            var sequence = SequenceFactory.Instance.CreateSequenceData();
            var info = (SequenceInfo)sequence.Info;
            info.Bracket = BracketType.Overlapped;
            info.TrayConfiguration = "Tray1";
            info.UserLabel[1] = "Study";
            info.UserPrivateLabel[14] = "{\"Mode\":1}";
            info.TypeToColumnPosition[0] = 4;
            info.ColumnWidth[2] = -40;
            sequence.Description = "first run";
            for (var i = 0; i < rows; i++)
            {
                var row = new SampleInformation
                {
                    SampleType = SampleType.StdBracket, Path = @"C:\Data", RawFileName = $"run{i + 1:00}", InstrumentMethodFile = "inst",
                    ProcessingMethodFile = "quan", CalibrationFile = "cal", CalibrationLevel = "L1", SampleId = "S1", SampleName = "caffeine",
                    Comment = "note", Vial = "A" + (i + 1), InjectionVolume = 2.5, SampleWeight = 1.5, SampleVolume = 3, IstdAmount = 0.25,
                    DilutionFactor = 2, RowNumber = i
                };
                row.UserText[4] = "batch 7";
                sequence.Samples.Add(row);
            }

            return sequence;
        }

        [Fact]
        public void SavedSequenceReadsBackWithItsRowsInfoAndHeader()
        {
            using (var files = new SequenceTestFiles())
            {
                var manager = files.Get<ISequenceManager>();
                var fileName = Path.Combine(files.Folder, "seq.sld");
                var sequence = Sequence(2);

                // Saving updates the sequence in memory: NumberofSaves becomes 1 and LastSavedby
                // takes the current user name.
                manager.SaveSequence(fileName, sequence, false);
                Assert.Equal(1, sequence.NumberofSaves);
                Assert.Equal(Environment.UserName, sequence.LastSavedby);

                var read = manager.ReadSequenceFile(fileName);
                Assert.Equal(fileName, read.SequenceFileName);
                // Samples and Info are compared as serialized JSON text, so every serialized
                // property has to survive the file.
                Assert.Equal(JsonConvert.SerializeObject(sequence.Samples), JsonConvert.SerializeObject(read.Samples));
                Assert.Equal(JsonConvert.SerializeObject(sequence.Info), JsonConvert.SerializeObject(read.Info));
                Assert.Equal("first run", read.Description);
                Assert.Equal(1, read.NumberofSaves);
                Assert.Equal(sequence.CreatedDate, read.CreatedDate);
                Assert.Equal(sequence.ModifiedDate, read.ModifiedDate);
                Assert.Equal(Environment.UserName, read.LastSavedby);
                // The cast gives access to Events. CommitEvent runs first, and the last event is
                // then the open of fileName, whose comment names the file.
                var auditTrail = (AuditTrailManager)files.Get<IAuditTrailManager>();
                auditTrail.CommitEvent();
                var opened = auditTrail.Events.Last();
                Assert.Equal(AuditTrailStrings.OpenSeqFileEventName, opened.EventName);
                Assert.Equal(string.Format(AuditTrailStrings.FileNameComment, fileName), opened.Comment);

                // The one-argument save writes back to the file that was read. The row left over
                // is renumbered to 0, the save count rises to 2, and the creation date is kept.
                read.Samples.RemoveAt(0);
                read.Description = "second run";
                manager.SaveSequence(read);
                var again = manager.ReadSequenceFile(fileName);
                Assert.Equal(new[] { "run02" }, again.Samples.Select(s => s.RawFileName));
                Assert.Equal(0, again.Samples[0].RowNumber);
                Assert.Equal("second run", again.Description);
                Assert.Equal(2, again.NumberofSaves);
                Assert.Equal(sequence.CreatedDate, again.CreatedDate);
            }
        }

        [Fact]
        public void MissingOrDamagedSequenceFilesAndEmptyNamesAreRefused()
        {
            using (var files = new SequenceTestFiles())
            {
                var manager = files.Get<ISequenceManager>();
                var missing = Path.Combine(files.Folder, "missing.sld");
                var damaged = files.Write("damaged.sld", "{ \"Samples\": [");

                // Missing and unreadable files both throw a plain Exception and are told apart by
                // message text. Saving with true over a damaged file also reports that it cannot
                // be read.
                Assert.Contains("does not exist", Assert.Throws<Exception>(() => manager.ReadSequenceFile(missing)).Message);
                Assert.Contains("cannot be read", Assert.Throws<Exception>(() => manager.ReadSequenceFile(damaged)).Message);
                Assert.Contains("cannot be read", Assert.Throws<Exception>(() => manager.SaveSequence(damaged, Sequence(1), true)).Message);
                // A new sequence has no file name, so the one-argument save throws
                // ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => manager.SaveSequence(Sequence(1)));
            }
        }

        [Fact]
        public void TemporarySequenceHoldsTheChosenRowsOfTheSavedOne()
        {
            using (var files = new SequenceTestFiles())
            {
                var fileName = Path.Combine(files.Folder, "seq.sld");
                files.Get<ISequenceManager>().SaveSequence(fileName, Sequence(4), false);
                // FullName gives the absolute folder path, which is compared below with the
                // temporary file's directory.
                var tempFolder = Directory.CreateDirectory(Path.Combine(files.Folder, "temp")).FullName;
                var provider = files.Get<ITempSequenceProvider>();

                // Rows 2 to 3 are 1-based and inclusive. Out of run01 to run04, the copy holds
                // run02 and run03 and keeps the description and the tray.
                var temp = provider.Create(fileName, tempFolder, 2, 3);

                Assert.Equal(tempFolder, Path.GetDirectoryName(temp));
                var read = files.Get<ISequenceManager>().ReadSequenceFile(temp);
                Assert.Equal(new[] { "run02", "run03" }, read.Samples.Select(s => s.RawFileName));
                Assert.Equal("first run", read.Description);
                Assert.Equal("Tray1", read.Info.TrayConfiguration);

                // An end past the last row (5 of 4) throws ArgumentException, while the data
                // validator returns an empty message for such a range. A source file that is
                // missing is reported as not existing.
                Assert.Throws<ArgumentException>(() => provider.Create(fileName, tempFolder, 3, 5));
                Assert.Contains("does not exist", Assert.Throws<Exception>(() => provider.Create(Path.Combine(files.Folder, "missing.sld"), tempFolder, 1, 1)).Message);
                // Saving a sequence with zero rows over the same file makes the provider throw
                // with the exact no-sample message.
                files.Get<ISequenceManager>().SaveSequence(fileName, Sequence(0), false);
                Assert.Equal("There is no sample in this sequence.", Assert.Throws<Exception>(() => provider.Create(fileName, tempFolder, 1, 1)).Message);
            }
        }
    }
}
