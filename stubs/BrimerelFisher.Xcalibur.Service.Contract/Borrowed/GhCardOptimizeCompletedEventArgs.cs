// Borrowed declaration; the owning area completes it.
using System;

namespace Brimerel.Xcalibur.Common.Models.GhCard.Events
{
    /// <summary>
    /// The optimization of a Gateshead card ended.
    /// </summary>
    public class GhCardOptimizeCompletedEventArgs : EventArgs
    {
    }
}
