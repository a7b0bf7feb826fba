/*
 * Checks how the current experiment controller follows the job the acquisition service runs. Init
 * picks up the running job, and its commands depend on that job and on security checks. Injection
 * events raised through the experiment client change the statuses and raw file names of that job's
 * injections.
 */
using System.Linq;
using System.Threading.Tasks;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using BrimerelFisher.Xcalibur.Service.ImplAuditing;
using Xunit;

namespace HomePage.Tests.Acquisition
{
    public class CurrentExperimentControllerTests
    {
        [Fact]
        public async Task ARunningJobTakesTheAnalysisCommandsAndKeepsItsInjectionsProgress()
        {
            using (var container = Composition.Create())
            {
                var service = container.GetExportedValue<AcquisitionService>();
                var client = (ExperimentClient)container.GetExportedValue<IServiceClientFactory>().GetExperimentClient();
                var controller = container.GetExportedValue<ICurrentExperimentController>();
                // Init succeeds with no job running; then there is no job id and Stop cannot
                // execute.
                Assert.True(await controller.Init());
                Assert.Null(controller.CurrentExperimentJobId);
                Assert.False(controller.StopCommand.CanExecute(null));

                var experiment = new AcqXExperiment { ExperimentName = "Caffeine" };
                for (var i = 0; i < 5; i++)
                {
                    experiment.Injections.Add(new Injection());
                }

                var jobId = service.AddJob("CommonWorkflow", experiment);
                // Init runs again after the job is added, and then reports it as current.
                await controller.Init();
                Assert.Equal(jobId, controller.CurrentExperimentJobId);
                // The controller holds the same experiment object, so status changes below show up
                // on the test's injections.
                Assert.Same(experiment, controller.CurrentExperiment);
                Assert.True(controller.StopCommand.CanExecute(null));
                Assert.True(controller.TogglePauseCommand.CanExecute(null));
                Assert.False(controller.StartCommand.CanExecute(null));
                ((SecurityCheckProvider)container.GetExportedValue<ISecurityCheckProvider>()).Forbid(32860);
                // With the security provider forbidding that id, Stop cannot execute even though a
                // job runs.
                Assert.False(controller.StopCommand.CanExecute(null));

                InjectionEventArgsBase changed = null;
                controller.CurrentInjectionChanged += (sender, e) => changed = e;
                client.RaiseInjectionStarted(jobId, 1);
                // The started index 1 is mapped to that injection's Id.
                Assert.Equal(experiment.Injections[1].Id, changed.InjectionId);
                client.RaiseInjectionSkipped(jobId, 4);
                // With injection 1 running, skipping at index 4 marks injections 2 and 3 Skipped
                // while 4 stays Pending.
                Assert.Equal("Pending Running Skipped Skipped Pending", string.Join(" ", experiment.Injections.Select(injection => injection.Status)));
                client.RaiseInjectionEnded(jobId, 1);
                // Ending an injection raises CurrentInjectionChanged with InjectionEndEventArgs.
                Assert.IsType<InjectionEndEventArgs>(changed);
            }
        }

        [Fact]
        public async Task ARunningInjectionTakesTheRawFileNameTheServiceReports()
        {
            using (var container = Composition.Create())
            {
                var client = (ExperimentClient)container.GetExportedValue<IServiceClientFactory>().GetExperimentClient();
                var controller = container.GetExportedValue<ICurrentExperimentController>();
                var experiment = new AcqXExperiment();
                experiment.Injections.Add(new Injection());
                var jobId = container.GetExportedValue<AcquisitionService>().AddJob("CommonWorkflow", experiment);
                await controller.Init();

                client.RaiseInjectionFileNameChanged(jobId, 0, "run01_02.raw");
                // The service reports the name with its extension; the name without it drops .raw.
                Assert.Equal(("run01_02.raw", "run01_02"), (experiment.Injections[0].RawFileNameWithExtension, experiment.Injections[0].RawFileNameWithoutExtension));
            }
        }
    }
}
