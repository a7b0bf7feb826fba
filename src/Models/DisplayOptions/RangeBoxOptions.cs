/*
 * Immutable flags, fixed at construction, that tell a plot-type entry whether its first and second
 * range boxes are used and whether the first box takes a double value.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions
{
    internal class RangeBoxOptions
    {
        public RangeBoxOptions(bool useFirstRangeBox, bool useSecondRangeBox, bool useDoubleForFirstRangeBox)
        {
            UseFirstRangeBox = useFirstRangeBox;
            UseSecondRangeBox = useSecondRangeBox;
            UseDoubleForFirstRangeBox = useDoubleForFirstRangeBox;
        }

        public bool UseFirstRangeBox { get; }

        public bool UseSecondRangeBox { get; }

        public bool UseDoubleForFirstRangeBox { get; }
    }
}
