// Borrowed declaration; the owning area completes it.
using System;

namespace Brimerel.Xcalibur.Common.Models.GhCard.Events
{
    /// <summary>
    /// A Gateshead card was inserted.
    /// </summary>
    public class GhCardInsertedEventArgs : EventArgs
    {
    }
}
