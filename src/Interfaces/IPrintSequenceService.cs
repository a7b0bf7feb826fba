using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.Sequence.Data;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces
{
    /// <summary>
    /// Interface to provide sequence file print and print preview services.
    /// </summary>
    internal interface IPrintSequenceService
    {
        /// <summary>
        /// Show a page setup dialog for printing sequence file
        /// </summary>
        void ShowPageSetupDialog();

        /// <summary>
        /// Print the given sequence file
        /// </summary>
        /// <param name="sequence">Sequence file to be printed.</param>
        /// <param name="options">Print options of all columns, displayed columns or vial stack positions only.</param>
        void Print(ISequenceData sequence, PrintSequenceEnum.PrintOptions options);

        /// <summary>
        /// Preview the printing of a sequence file
        /// </summary>
        /// <param name="sequence">Sequence file to be print previewed.</param>
        /// <param name="options">Print options of all columns, displayed columns or vial stack positions only.</param>
        void PrintPreview(ISequenceData sequence, PrintSequenceEnum.PrintOptions options);
    }
}
