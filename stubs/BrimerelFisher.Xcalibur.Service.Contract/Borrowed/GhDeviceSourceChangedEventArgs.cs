// Borrowed declaration; the owning area completes it.
using System;

namespace Brimerel.Xcalibur.Common.Models.GhCard.Events
{
    /// <summary>
    /// The device source changed away from Gateshead.
    /// </summary>
    public class GhDeviceSourceChangedEventArgs : EventArgs
    {
    }
}
