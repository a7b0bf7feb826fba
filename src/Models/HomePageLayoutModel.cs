using System.Linq;

namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// The layout of the sequence grid kept in the registry: the column headers, their order and
    /// their widths.
    /// </summary>
    internal class HomePageLayoutModel
    {
        /// <summary>
        /// The number of columns the order and widths cover.
        /// </summary>
        public const int ColumnCount = 21;

        public string[] ColumnHeaders { get; set; } = new string[0];

        /// <summary>
        /// The position of each column; by default the columns keep their own order.
        /// </summary>
        public short[] Arrangement { get; set; } = Enumerable.Range(0, ColumnCount).Select(i => (short)i).ToArray();

        /// <summary>
        /// The width of each column; zero or less hides it. By default every column is shown.
        /// </summary>
        public short[] Grid { get; set; } = Enumerable.Repeat((short)100, ColumnCount).ToArray();
    }
}
