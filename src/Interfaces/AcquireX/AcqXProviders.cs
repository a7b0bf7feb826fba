using Brimerel.Xcalibur.Common.Models.Experiment;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces.AcquireX
{
    /// <summary>
    /// Sets the action names of an injection.
    /// </summary>
    internal interface IAcqXActionsProvider
    {
        /// <summary>
        /// Fills in the action names of the injection for the given experiment type.
        /// </summary>
        void SetActionNames(string experimentType, IInjection injection);
    }

    /// <summary>
    /// Tells whether a sample is appended.
    /// </summary>
    internal interface IAcqXAppendProvider
    {
        /// <summary>
        /// Tells from the id number, sample type and experiment type whether a sample is appended.
        /// </summary>
        bool IsAppend(int idNumber, string sampleType, string experimentType);
    }

    /// <summary>
    /// Provides the block id of a sample.
    /// </summary>
    internal interface IAcqXBlockProvider
    {
        int GetId(string sampleType, string experimentType);
    }

    /// <summary>
    /// Provides the MS2 template method.
    /// </summary>
    internal interface IAcqXMs2TemplateMethodProvider
    {
        string GetMethod();
    }

    /// <summary>
    /// Provides the sample id name.
    /// </summary>
    internal interface IAcqXSampleIdProvider
    {
        string GetIdName(int idNumber, string sampleType, string experimentType);
    }
}
