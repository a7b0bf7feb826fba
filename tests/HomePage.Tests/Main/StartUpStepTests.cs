/*
 * Checks that the startup steps copy the sequence controller's configuration into a new system
 * model. The test configures the controller first. It then runs the critical phase of every
 * exported init step against one SystemModel, in ascending InitOrder. Finally it compares the
 * model's three configuration values with the three it set.
 */
using System.Linq;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.Gateshead.Parts;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using Xunit;

namespace HomePage.Tests.Main
{
    public class StartUpStepTests
    {
        [Fact]
        public void TheStartUpStepsFillInTheGatesheadConfiguration()
        {
            using (var container = Composition.Create())
            {
                ((GhSequenceController)container.GetExportedValue<IGhSequenceController>()).Configure(GhConfigurationType.TandemWorking, true, true);
                var model = new SystemModel();
                // Sorting by InitOrder follows the order the metadata declares. Steps with equal
                // values keep their export order, because OrderBy is stable.
                foreach (var init in container.GetExports<IApplicationInit, IApplicationInitAttribute>().OrderBy(i => i.Metadata.InitOrder))
                {
                    init.Value.InitCritical(model);
                }

                var configuration = model.GatesheadConfiguration;
                // The three values are compared as one tuple, so a failure shows all three at
                // once.
                Assert.Equal((GhConfigurationType.TandemWorking, true, true),
                    (configuration.GatesheadConfigurationType, configuration.IsFullGatesheadConfiguration, configuration.CanLcSupportTandemMode));
            }
        }
    }
}
