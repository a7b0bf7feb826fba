/*
 * Three layout keys whose Description text matches the member names apart from the space in
 * "Column Headers".
 */
using System.ComponentModel;

namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    internal enum HomePageLayoutKey
    {
        [Description("Column Headers")]
        ColumnHeaders,

        [Description("Arrangement")]
        Arrangement,

        [Description("Grid")]
        Grid,
    }
}
