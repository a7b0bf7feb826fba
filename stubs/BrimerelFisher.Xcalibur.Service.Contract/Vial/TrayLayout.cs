// Stand-in for the vial position model of the autosampler contracts (not available here); see
// README.md. A tray is a grid of rows (A, B, ...) and columns (1, 2, ...); a vial position is
// the row letter followed by the column number, e.g. "B3".
using System;

namespace BrimerelFisher.Xcalibur.Service.Contract.Vial
{
    /// <summary>
    /// The vial positions of an autosampler tray, in injection order (row by row).
    /// </summary>
    public class TrayLayout
    {
        /// <summary>
        /// Creates a tray of the given size; rows are lettered from A.
        /// </summary>
        public TrayLayout(string name, int rows, int columns)
        {
            if (rows < 1 || rows > 26 || columns < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(rows), "A tray has 1 to 26 rows and at least one column.");
            }

            Name = name;
            Rows = rows;
            Columns = columns;
        }

        public string Name { get; }

        public int Rows { get; }

        public int Columns { get; }

        /// <summary>
        /// True when the position is on the tray (letters in any case).
        /// </summary>
        public bool Contains(string position)
        {
            return TryParse(position, out _, out _);
        }

        /// <summary>
        /// The position after the given one; the first position when it is empty; empty after the
        /// last position or for a position that is not on the tray.
        /// </summary>
        public string Next(string position)
        {
            if (string.IsNullOrWhiteSpace(position))
            {
                return PositionName(0, 1);
            }

            if (!TryParse(position, out var row, out var column))
            {
                return string.Empty;
            }

            if (column < Columns)
            {
                return PositionName(row, column + 1);
            }

            return row + 1 < Rows ? PositionName(row + 1, 1) : string.Empty;
        }

        private static string PositionName(int row, int column)
        {
            return ((char)('A' + row)).ToString() + column;
        }

        private bool TryParse(string position, out int row, out int column)
        {
            row = -1;
            column = 0;
            var text = position?.Trim();
            if (string.IsNullOrEmpty(text) || text.Length < 2 || !char.IsLetter(text[0]))
            {
                return false;
            }

            row = char.ToUpperInvariant(text[0]) - 'A';
            return row >= 0 && row < Rows
                && int.TryParse(text.Substring(1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out column)
                && column >= 1 && column <= Columns;
        }
    }
}
