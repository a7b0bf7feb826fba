using System;
using System.Collections.Generic;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using Brimerel.Xcalibur.Common.Models.SequenceData.Events;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using Xunit;

namespace HomePage.Tests.Acquisition
{
    public class AcquisitionQueueModelUpdaterTests
    {
        private static AcquisitionSequenceInfo Sequence(string fileName, Guid sampleId)
        {
            return new AcquisitionSequenceInfo
            {
                WorkingSequenceFileName = fileName,
                AcquisitionSamples = new List<SampleInformationModel> { new SampleInformationModel { Id = sampleId } }
            };
        }

        [Fact]
        public void TheModelKeepsTheServiceQueueInOrderAndReportsOnlyAGrowingList()
        {
            using (var container = Composition.Create())
            {
                var acquisition = (AcquisitionManager)container.GetExportedValue<IAcquisitionManager>();
                var service = container.GetExportedValue<AcquisitionService>();
                var updater = container.GetExportedValue<IAcquisitionQueueModelUpdater>();
                var model = new AcquisitionQueueModel();
                updater.SetAcquisitionQueueModel(model);
                SequenceListChangedEventArgs listChanged = null;
                container.GetExportedValue<IServiceClientFactory>().GetSequenceDataClient().SequenceListChangedEventRaised += (sender, e) => listChanged = e;
                var sampleId = Guid.NewGuid();
                var first = service.AddSequence("LC-MS", Sequence("a.sld", Guid.NewGuid()));
                var second = service.AddSequence("LC-MS", Sequence("b.sld", sampleId));

                updater.Initialize();
                Assert.Empty(model.SequenceQueueGuids);
                acquisition.ConnectToAcquisitionService(TimeSpan.Zero);
                updater.Initialize();
                Assert.Equal(new[] { first, second }, model.SequenceQueueGuids);
                Assert.Equal("b.sld", model.SequenceQueueStatus[second].WorkingSequenceFileName);

                var third = service.AddSequence("LC-MS", Sequence("c.sld", Guid.NewGuid()));
                Assert.True(updater.UpdateSequenceList("LC-MS", listChanged));
                Assert.Equal(new[] { first, second, third }, model.SequenceQueueGuids);
                Assert.False(updater.UpdateSequenceList("LC-MS", listChanged));

                service.RemoveSequence(first);
                Assert.False(updater.UpdateSequenceList("LC-MS", listChanged));
                Assert.Equal(new[] { second, third }, model.SequenceQueueGuids);
                Assert.False(model.SequenceQueueStatus.ContainsKey(first));

                service.SimulateSampleStarted(second, sampleId);
                updater.UpdateSequenceData(second, sampleId);
                Assert.Equal(SampleRunStatus.Running, model.SequenceQueueStatus[second].AcquisitionSamples[0].Status);

                service.RemoveSequence(second);
                service.RemoveSequence(third);
                Assert.False(updater.UpdateSequenceList("LC-MS", listChanged));
                Assert.Empty(model.SequenceQueueGuids);
                Assert.Empty(model.SequenceQueueStatus);
            }
        }
    }
}
