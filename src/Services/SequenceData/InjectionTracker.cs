/*
 * Splits a per-level injection count into two brackets, and the first bracket takes the odd extra:
 * 5 gives 3 and 2.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Services.SequenceData
{
    internal class InjectionTracker
    {
        public InjectionTracker(int injectionsPerLevel)
        {
            InjectionsBracket1 = (injectionsPerLevel + 1) / 2;
            InjectionsBracket2 = injectionsPerLevel / 2;
        }

        public bool HasInjectionsBracket2
        {
            // False for counts of 0 or 1.
            get { return InjectionsBracket2 > 0; }
        }

        public int InjectionsBracket1 { get; }

        public int InjectionsBracket2 { get; }
    }
}
