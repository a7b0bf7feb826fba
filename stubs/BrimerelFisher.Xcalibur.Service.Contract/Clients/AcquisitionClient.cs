// Stand-in for the acquisition notification contract of the acquisition service client (not
// available here); see README.md.
using System;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;

namespace BrimerelFisher.Xcalibur.Service.Contracts.Common.Client
{
    /// <summary>
    /// Reports when the acquisition of a queued sample starts and ends. The full experiment client
    /// (Brimerel.Xcalibur.Service.Contracts.Common.Client.IExperimentClient) extends it.
    /// </summary>
    public interface IExperimentClient
    {
        /// <summary>
        /// The acquisition of a queued sample started.
        /// </summary>
        event EventHandler<InjectionAcquireStartEventArgs> InjectionAcquireStartEventRaised;

        /// <summary>
        /// The acquisition of a queued sample ended.
        /// </summary>
        event EventHandler<InjectionAcquireEndEventArgs> InjectionAcquireEndEventRaised;
    }
}
