/*
 * Checks, end to end, that the sample information view model shows a sample taken from the
 * acquisition queue together with the user labels of the sequence file it came from. The test
 * builds a sequence in the test files' folder, saves it, reads it back and submits it through the
 * acquisition manager. It then reads the queued copy back from the acquisition service and hands
 * that copy's first sample and working file name to the view model. The manager is connected
 * before the sequence is submitted.
 */
using System;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.AcquisitionQueue;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using HomePage.Tests.Sequence;
using Xunit;

namespace HomePage.Tests.Acquisition
{
    public class SampleInfoViewModelTests
    {
        [Fact]
        public void SamplePropertiesShowTheQueuedSampleWithTheUserLabelsOfItsSequenceFile()
        {
            using (var files = new SequenceTestFiles())
            {
                // The cast gives the test the concrete AcquisitionManager, on which it calls
                // ConnectToAcquisitionService and SubmitSequence.
                var acquisition = (AcquisitionManager)files.Get<IAcquisitionManager>();
                var service = files.Get<AcquisitionService>();
                var fileName = Path.Combine(files.Folder, "seq.sld");
                var sequence = SequenceFactory.Instance.CreateSequenceData();
                ((SequenceInfo)sequence.Info).UserLabel[0] = "Study";
                sequence.Samples.Add(new SampleInformation { RawFileName = "run01", SampleName = "caffeine", Vial = "A1" });
                var sequenceManager = files.Get<ISequenceManager>();
                sequenceManager.SaveSequence(fileName, sequence, false);
                acquisition.ConnectToAcquisitionService(TimeSpan.Zero);
                Assert.True(acquisition.SubmitSequence(new ExperimentSettingsModel(), sequenceManager.ReadSequenceFile(fileName), "Tray1"));
                // Single throws unless the service holds exactly one sequence id for the empty
                // filter, which ties this id to the sequence just submitted.
                var sequenceId = service.GetSequenceIds(string.Empty).Single();
                var queued = service.GetSequence(sequenceId);

                var viewModel = files.Get<SampleInfoViewModel>();
                viewModel.LoadSampleInformation(new RunSequenceItemsViewModel("Sequence Row #1")
                {
                    SequenceId = sequenceId,
                    Sample = queued.AcquisitionSamples[0],
                    WorkingSequenceFullFileName = queued.WorkingSequenceFileName
                });

                // The expected name is the path the sequence was saved under, while the item
                // handed in carried the queued copy's working file name.
                Assert.Equal(fileName, viewModel.SequenceFileName);
                Assert.Equal("caffeine", viewModel.SampleInformation.SampleName);
                Assert.Equal("Study", viewModel.UserLabels[0]);
            }
        }
    }
}
