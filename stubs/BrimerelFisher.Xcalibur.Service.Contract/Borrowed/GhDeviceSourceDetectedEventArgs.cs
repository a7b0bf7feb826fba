// Borrowed declaration; the owning area completes it.
using System;

namespace Brimerel.Xcalibur.Common.Models.GhCard.Events
{
    /// <summary>
    /// A Gateshead device source was detected.
    /// </summary>
    public class GhDeviceSourceDetectedEventArgs : EventArgs
    {
    }
}
