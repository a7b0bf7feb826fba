/*
 * Drives the real time display controller from outside and checks what it reports. Notifications
 * from the container's AcquisitionService move it into and out of acquiring. Its zoom, scan,
 * spectrum and lock commands are checked through the events they raise and the command items they
 * update. The first test builds its own container so that service and controller share it. The
 * last test runs Heartbeat alone, with counting delegates, to check when it reads, refreshes and
 * stops.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Constants;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using Xunit;

namespace HomePage.Tests.Realtime
{
    /// <summary>
    /// The real time display's controller, composed as the program composes it, driven by the
    /// acquisition stand-in and by its toolbar and menu commands; and the display's heartbeat.
    /// </summary>
    public class RealTimeDisplayControllerTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets a fresh controller with no
        /// items assigned yet.
        /// </summary>
        private readonly IRealTimeDisplayController _controller = Composition.Create().GetExportedValue<IRealTimeDisplayController>();

        [Fact]
        public void TheInjectionsOfTheServiceStartAndEndTheDisplay()
        {
            var container = Composition.Create();
            var controller = container.GetExportedValue<IRealTimeDisplayController>();
            // Taken from the same container, so its notifications reach this controller.
            var service = container.GetExportedValue<AcquisitionService>();
            var sample = new SampleInformationModel { Id = Guid.NewGuid(), RawFileNameFull = "run.raw" };
            // A sequence with one sample; the returned id is what the run state must echo.
            var sequenceId = service.AddSequence("LC-MS", new AcquisitionSequenceInfo { AcquisitionSamples = new List<SampleInformationModel> { sample } });
            RunStateModelInfo started = null;
            var completed = 0;
            controller.Acquiring += (s, e) => started = e;
            controller.SampleCompleted += (s, e) => completed++;
            // Zoom is disabled until a sample starts.
            Assert.False(controller.ZoomInYCommand.CanExecute(null));

            service.SimulateSampleStarted(sequenceId, sample.Id);
            service.Flush();
            // The event reports the sequence and sample just started, in the AcquiringData state.
            Assert.Equal((sequenceId, sample.Id, AcqusitionRunState.AcquiringData), (started.SequenceId, started.SampleId, started.AcqRunState));
            Assert.True(controller.IsInAcquisitionState() && controller.ZoomInYCommand.CanExecute(null));

            service.SimulateSampleCompleted(sequenceId, sample.Id);
            service.Flush();
            Assert.Equal(1, completed);
            // After completion, both the acquisition state and scan stepping are off.
            Assert.False(controller.IsInAcquisitionState() || controller.ShowNextScanCommand.CanExecute(null));
        }

        [Fact]
        public void ZoomingReleasesALockedOrDisabledLockAndEndsWithNone()
        {
            // The lock starts checked on both the toolbar and the menu.
            var lockItem = new ToolBarTriStateCommandItem { IsChecked = true };
            var lockMenu = new MenuCommandItem { IsChecked = true };
            _controller.ToolBarLockedRealtimeCommandItem = lockItem;
            _controller.MenuLockedRealtimeCommandItem = lockMenu;
            var lockToggles = 0;
            var zooms = new List<ZoomAction>();
            _controller.LockRealTimeDisplayStateChanged += (s, item) => lockToggles++;
            _controller.ZoomActionOccurred += (s, e) => zooms.Add(e.Action);

            // Zooming while locked releases the lock once, and every zoom action is followed by a
            // None action.
            _controller.ZoomInXCommand.Execute(null);
            Assert.Equal(1, lockToggles);
            Assert.Equal(new[] { ZoomAction.ZoomInX, ZoomAction.None }, zooms.ToArray());

            lockItem.IsChecked = false;
            // With the lock unchecked, zooming leaves the lock alone.
            _controller.NormalizeYCommand.Execute(null);
            Assert.Equal(1, lockToggles);

            lockItem.State = TriStateButtonState.LockDisabled;
            // In the LockDisabled state the reset toggles twice, raising the count from 1 to 3.
            _controller.ResetXCommand.Execute(null);
            Assert.Equal(3, lockToggles);

            // The menu drives the toolbar lock; start and stop toggle only when the state differs.
            lockMenu.IsChecked = true;
            // The menu command copies its checked state onto the toolbar item and toggles once.
            _controller.MenuLockRealtimeCommand.Execute(lockMenu);
            Assert.Equal((4, true), (lockToggles, lockItem.IsChecked));
            // The lock is on after the menu step, so start keeps the count at 4 and stop raises it
            // to 5.
            _controller.StartAutoDisplay();
            Assert.Equal(4, lockToggles);
            _controller.StopAutoDisplay();
            Assert.Equal(5, lockToggles);
        }

        [Fact]
        public void ScansStepByOneAndTheSpectrumFollowsToolbarAndMenu()
        {
            var spectrumItem = new ToolBarToggleCommandItem { IsChecked = true };
            var spectrumMenu = new MenuCommandItem { IsChecked = true };
            _controller.ToolBarShowSpectrumTraceCommandItem = spectrumItem;
            _controller.MenuShowSpectrumTraceCommandItem = spectrumMenu;
            var steps = new List<int>();
            var shown = new List<bool>();
            // Scan steps arrive as signed offsets.
            _controller.ShowScanOccurred += (s, offset) => steps.Add(offset);
            _controller.ShowSpectrumOccurred += (s, show) => shown.Add(show);

            _controller.ShowNextScanCommand.Execute(null);
            _controller.ShowPreviousScanCommand.Execute(null);
            // Next and previous each step by exactly one scan.
            Assert.Equal(new[] { 1, -1 }, steps);

            spectrumItem.IsChecked = false;
            // The toolbar's new state is copied to the menu item and reported as false.
            _controller.ToggleShowSpectrumCommand.Execute(spectrumItem);
            Assert.False(spectrumMenu.IsChecked);
            spectrumMenu.IsChecked = true;
            // The menu's state is copied back to the toolbar and reported as true.
            _controller.MenuShowSpectrumCommand.Execute(spectrumMenu);
            Assert.True(spectrumItem.IsChecked);
            Assert.Equal(new[] { false, true }, shown);
        }

        [Fact]
        public void HeartbeatRefreshesAfterGoodReadsUntilStoppedOrRefused()
        {
            var reads = 0;
            var refreshes = 0;
            var readOk = true;
            var refreshOk = true;
            // Each delegate counts its call and returns its flag. Increment always yields a
            // positive count, so the result is the flag alone. The spans are zero and 5 ms, which
            // keeps the beats quick.
            var heartbeat = new Heartbeat(() => Interlocked.Increment(ref reads) > 0 && readOk,
                () => Interlocked.Increment(ref refreshes) > 0 && refreshOk, TimeSpan.Zero, TimeSpan.FromMilliseconds(5));

            heartbeat.StartHeartbeats();
            // The second start comes while the heartbeat is already beating, and beats must still
            // run.
            heartbeat.StartHeartbeats();
            // Three refreshes within 5 s show that good reads lead to refreshes.
            Assert.True(SpinWait.SpinUntil(() => refreshes >= 3, 5000));
            heartbeat.StopHeartbeats();
            Assert.False(heartbeat.IsBeating);
            // The first sleep lets any beat already under way finish; after it, the read count
            // must hold still for 50 ms.
            Thread.Sleep(30);
            var stoppedAt = reads;
            Thread.Sleep(50);
            Assert.Equal(stoppedAt, reads);

            readOk = false;
            var refreshed = refreshes;
            heartbeat.StartHeartbeats();
            // With reads failing, the heartbeat keeps reading but never refreshes.
            Assert.True(SpinWait.SpinUntil(() => reads >= stoppedAt + 3, 5000));
            heartbeat.StopHeartbeats();
            Assert.Equal(refreshed, refreshes);

            readOk = true;
            refreshOk = false;
            heartbeat.StartHeartbeats();
            // A refused refresh stops the heartbeat by itself, after exactly one more refresh.
            Assert.True(SpinWait.SpinUntil(() => !heartbeat.IsBeating, 5000));
            Assert.Equal(refreshed + 1, refreshes);
        }
    }
}
