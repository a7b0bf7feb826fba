using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    /// <summary>
    /// The values of the Gateshead card position column of the sequence grid: the ids of the card
    /// reader's two positions, "1" for the first and "2" for the second.
    /// </summary>
    [Export(typeof(IExtraColumnValueProvider))]
    internal class ExtraColumnValueProvider : IExtraColumnValueProvider
    {
        private static readonly string[] CardPositions = { "1", "2" };

        public string[] GetAvailableOptions() => (string[])CardPositions.Clone();
    }
}
