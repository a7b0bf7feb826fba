/*
 * Checks the run status list the controller builds: the Run Manager row comes first, then one row
 * per device of the active configuration, or a No Devices row when there are none. The rows change
 * when the manager connects to the service, when device state or mode changes, and when sample or
 * pause notifications arrive after Flush. The controller also passes device messages on and hosts
 * device status controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.InstrumentControlHost;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using Xunit;

namespace HomePage.Tests.Acquisition
{
    public class RunStatusControllerTests
    {
        /// <summary>
        /// Joins name and status with a bar, so a row with an empty status ends in a bare bar.
        /// </summary>
        private static string[] Rows(IRunStatusController controller)
        {
            return controller.RunningStatus.Select(item => item.Name + "|" + item.Status).ToArray();
        }

        [Fact]
        public void InstrumentsShowTheirStatusPassTheirMessagesOnAndLoadTheirStatusControls()
        {
            using (var container = Composition.Create())
            {
                var acquisition = (AcquisitionManager)container.GetExportedValue<IAcquisitionManager>();
                var host = (InstrumentControlHost32ViewModel)container.GetExportedValue<IInstrumentControlHost32ViewModel>();
                var controller = container.GetExportedValue<IRunStatusController>();
                acquisition.ActiveNamedInstrumentConfiguration = "LC-MS";
                controller.Initialization("Sequence: ", true, true);
                // Before connecting, only the Run Manager row exists, with an empty status.
                Assert.Equal(new[] { "Run Manager|" }, Rows(controller));

                acquisition.ConnectToAcquisitionService(TimeSpan.Zero);
                // Connected with no device yields the No Devices row.
                Assert.Equal(new[] { "Run Manager|", "No Devices|" }, Rows(controller));

                acquisition.AddDevice("LC", "Pump", false);
                acquisition.AddDevice("MS", string.Empty, false);
                // An empty string means the control was loaded; it is hosted under the device
                // name.
                Assert.Equal(string.Empty, controller.LoadDeviceStatusControl("MS"));
                Assert.Equal(new[] { "MS" }, host.HostedControls.Keys);
                acquisition.ConnectToAcquisitionService(TimeSpan.Zero);
                // Reconnecting removes the hosted controls and rebuilds the rows.
                Assert.Empty(host.HostedControls);
                // A row shows the device description when it has one and the device name
                // otherwise: LC shows Pump, MS shows MS.
                Assert.Equal(new[] { "Run Manager|", "Pump|On", "MS|On" }, Rows(controller));
                Assert.Equal(new[] { "LC", "MS" }, controller.RunningStatus.Skip(1).Select(item => item.DeviceName));

                acquisition.SetDeviceState("LC", "Busy", false, false);
                acquisition.SetDeviceOperatingMode("MS", DeviceOperatingModeEnum.StandBy);
                // A Busy state is put in front of the On status, while the StandBy mode replaces
                // it.
                Assert.Equal(new[] { "Run Manager|", "Pump|Busy - On", "MS|StandBy" }, Rows(controller));

                DeviceMessage shown = null;
                controller.DisplayMessageSendFromInstrumentHandler += (sender, message) => shown = message;
                var sent = new DeviceMessage { Title = "Pump", Message = "Low pressure", MessageType = DisplayMessageType.Warning };
                acquisition.RaiseDeviceMessage(sent);
                // The message reaches the handler as the same instance.
                Assert.Same(sent, shown);
            }
        }

        [Fact]
        public void RunManagerShowsTheSampleBeingAcquiredAndThePause()
        {
            using (var container = Composition.Create())
            {
                var acquisition = (AcquisitionManager)container.GetExportedValue<IAcquisitionManager>();
                var service = container.GetExportedValue<AcquisitionService>();
                var controller = container.GetExportedValue<IRunStatusController>();
                acquisition.ConnectToAcquisitionService(TimeSpan.Zero);
                controller.Initialization("Seq: ", false, false);
                var sample = new SampleInformationModel
                {
                    Id = Guid.NewGuid(), DisplayRowNumber = 2, SampleName = "caffeine", SampleId = "S7", Vial = "A2",
                    RawFileNameFull = "run02.raw", InstrumentMethodFile = "inst"
                };
                var sequenceId = service.AddSequence("LC-MS", new AcquisitionSequenceInfo
                {
                    WorkingSequenceFileName = Path.Combine("data", "seq.sld"),
                    OtherSequenceData = new OtherSequenceData { IsAcquireXSubmission = true },
                    AcquisitionSamples = new List<SampleInformationModel> { sample }
                });

                service.SimulateSampleStarted(sequenceId, sample.Id);
                // Flush delivers the service's notifications before the status is read.
                service.Flush();
                Assert.Equal("AcquiringData", controller.RunningStatus[0].Status);
                // The sequence row joins the prefix, an [AcquireX] marker for AcquireX submissions
                // and the file name without its folder: Seq: plus [AcquireX] plus seq.sld.
                Assert.Equal(new[] { "Seq: [AcquireX]seq.sld", "Sample ID: S7", "Working On: Sequence Row #2", "Position: A2", "Raw File: run02.raw", "Inst. Method: inst" },
                    controller.RunningStatus[0].RunStatusNodeModel.Select(row => row.Name));

                acquisition.Pause();
                service.Flush();
                // Pausing appends PAUSED to the Run Manager status, and it stays when the sample
                // completes.
                Assert.Equal("AcquiringData PAUSED", controller.RunningStatus[0].Status);
                service.SimulateSampleCompleted(sequenceId, sample.Id);
                service.Flush();
                Assert.Equal("Completed PAUSED", controller.RunningStatus[0].Status);
            }
        }
    }
}
