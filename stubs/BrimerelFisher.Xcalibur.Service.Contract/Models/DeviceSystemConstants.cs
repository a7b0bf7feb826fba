// Stand-in for the device constants of the acquisition service (not available here); see
// README.md.
namespace Brimerel.Xcalibur.Common.Models.DeviceSystem.Constants
{
    /// <summary>
    /// The operating mode a device is put in.
    /// </summary>
    public enum DeviceOperatingModeEnum
    {
        On,
        StandBy,
        Off
    }

    /// <summary>
    /// The kind of a message an instrument sends.
    /// </summary>
    public enum DisplayMessageType
    {
        Information,
        Warning,
        Action,
        Trigger
    }
}
