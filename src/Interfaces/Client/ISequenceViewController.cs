/*
 * Declares a controller with two actions, showing an error message and submitting
 * DataProcessSettings, and a request event for each.
 */
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using System;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces.Client
{
    interface ISequenceViewController
    {
        event EventHandler<string> RequestShowErrorMessage;
        event EventHandler<DataProcessSettings> RequestSubmitProcessing;

        void ShowErrorMessage(string message);

        void SubmitProcessing(DataProcessSettings settings);
    }
}
