using System.Diagnostics.CodeAnalysis;
using BrimerelFisher.Xcalibur.HomePage.Interfaces.AcquireX;

namespace BrimerelFisher.Xcalibur.HomePage.Services.XcalService
{
    /// <summary>
    /// Fixed path to the MS2 template method. Nothing checks that the file exists.
    /// </summary>
    [ExcludeFromCodeCoverage]  // cannot test because the output file does not exist
    internal class AcqXms2TemplateMethodProvider : IAcqXMs2TemplateMethodProvider
    {
        public string GetMethod()
        {
            return @"c:\Brimerel\AcquireX\InstrumentMethods\sampleID-incExc.meth";
        }
    }
}
