/*
 * Maps integer bracket modes to BracketType and back: 0, 2 and 3 map to None, NonOverlapped and
 * Overlapped.
 */
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    internal static class BracketTypeExtensions
    {
        public static BracketType ToBracketType(this int bracketMode)
        {
            switch (bracketMode)
            {
                case 0: return BracketType.None;
                case 2: return BracketType.NonOverlapped;
                case 3: return BracketType.Overlapped;
            }

            // Any other integer, such as 1 or 7, becomes Open, so a mode of 7 comes back as 1.
            return BracketType.Open;
        }

        public static int ToBracketTypeRegistryValue(this BracketType bracketType)
        {
            switch (bracketType)
            {
                case BracketType.None: return 0;
                case BracketType.NonOverlapped: return 2;
                case BracketType.Overlapped: return 3;
            }

            // Open and any unlisted enum value give 1.
            return 1;
        }
    }
}
