/*
 * Declares how a RunStatusModel is given to an updater and then kept in step with device status,
 * either by pushed updates or by an asynchronous refresh.
 */
using System.Threading.Tasks;
using BrimerelFisher.Xcalibur.HomePage.Models.AcquisitionInformation;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces.Client
{
    interface IRunStatusModelUpdater
    {
        void Initialize(RunStatusModel model);

        void UpdateDeviceStatus(DeviceDetailStatus deviceStatus);

        Task RefreshDeviceStatus();
    }
}
