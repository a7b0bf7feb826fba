using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using Brimerel.Xcalibur.Common.Models.SequenceData.Events;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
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
                service.Flush();
                Assert.True(updater.UpdateSequenceList("LC-MS", listChanged));
                Assert.Equal(new[] { first, second, third }, model.SequenceQueueGuids);
                Assert.False(updater.UpdateSequenceList("LC-MS", listChanged));

                service.RemoveSequence(first);
                service.Flush();
                Assert.False(updater.UpdateSequenceList("LC-MS", listChanged));
                Assert.Equal(new[] { second, third }, model.SequenceQueueGuids);
                Assert.False(model.SequenceQueueStatus.ContainsKey(first));

                service.SimulateSampleStarted(second, sampleId);
                service.Flush();
                updater.UpdateSequenceData(second, sampleId);
                Assert.Equal(SampleRunStatus.Running, model.SequenceQueueStatus[second].AcquisitionSamples[0].Status);

                // A sequence replaced by another within one event keeps the count.
                service.RemoveSequence(third);
                var fourth = service.AddSequence("LC-MS", Sequence("d.sld", Guid.NewGuid()));
                service.Flush();
                Assert.False(updater.UpdateSequenceList("LC-MS", listChanged));
                Assert.Equal(new[] { second, fourth }, model.SequenceQueueGuids);

                service.RemoveSequence(second);
                service.RemoveSequence(fourth);
                service.Flush();
                Assert.False(updater.UpdateSequenceList("LC-MS", listChanged));
                Assert.Empty(model.SequenceQueueGuids);
                Assert.Empty(model.SequenceQueueStatus);
            }
        }

        /// <summary>
        /// The service reports a deleted row after the call that deletes it, so the queue's count of
        /// deleted rows does not hold it yet when the queue decides whether the whole sequence goes.
        /// A run AcquireX job is queued as its own sequence, which deleting the job removes.
        /// </summary>
        [Fact]
        public async Task ADeletedRowIsReportedAfterTheCallAndARunAcquireXJobIsItsOwnSequence()
        {
            using (var container = Composition.Create())
            {
                var acquisition = container.GetExportedValue<IAcquisitionManager>();
                var service = container.GetExportedValue<AcquisitionService>();
                var manager = container.GetExportedValue<IExperimentManager>();
                var client = container.GetExportedValue<IServiceClientFactory>().GetSequenceDataClient();
                var updater = container.GetExportedValue<IAcquisitionQueueModelUpdater>();
                var model = new AcquisitionQueueModel();
                updater.SetAcquisitionQueueModel(model);
                client.SequenceListChangedEventRaised += (sender, e) => updater.UpdateSequenceList(e.InstrumentName, e);
                var rows = Sequence("a.sld", Guid.NewGuid());
                rows.AcquisitionSamples.Add(new SampleInformationModel { Id = Guid.NewGuid() });
                var sequenceId = service.AddSequence(string.Empty, rows);
                var returned = new ManualResetEventSlim();
                var reportedAfterReturn = false;
                client.SampleChangedEventRaised += (sender, e) => reportedAfterReturn = returned.Wait(TimeSpan.FromSeconds(5));

                acquisition.RemoveSample(sequenceId, rows.AcquisitionSamples[0].Id);
                returned.Set();
                service.Flush();
                Assert.True(reportedAfterReturn);

                var experiment = new AcqXExperiment { ExperimentName = "Caffeine", Settings = new AcquisitionSettings { IsAcquireXSubmission = true } };
                experiment.Injections.Add(new Injection());
                experiment.Injections.Add(new Injection());
                var jobId = await manager.SubmitExperiment(experiment);
                service.Flush();
                var queued = model.SequenceQueueStatus[model.SequenceQueueGuids[1]];
                Assert.Equal((true, jobId, "Caffeine"), (queued.OtherSequenceData.IsAcquireXSubmission, queued.OtherSequenceData.ExperimentJobId, queued.WorkingSequenceFileName));
                Assert.Equal(experiment.Injections.Select(i => i.Id), queued.AcquisitionSamples.Select(s => s.InjectionId));

                Assert.True(await manager.Delete(jobId));
                service.Flush();
                Assert.Equal(new[] { sequenceId }, model.SequenceQueueGuids);
            }
        }
    }
}
