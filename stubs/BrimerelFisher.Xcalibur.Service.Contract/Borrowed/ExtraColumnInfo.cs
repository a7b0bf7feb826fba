// Borrowed declaration; the owning area completes it.
namespace Brimerel.Xcalibur.Common.Models.Experiment.Capabilities
{
    /// <summary>
    /// An extra column of the sequence grid that a capability adds.
    /// </summary>
    public class ExtraColumnInfo
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The position of the column in the grid.
        /// </summary>
        public int TypeToColumnPosition { get; set; }

        public int Width { get; set; }

        public bool Visible { get; set; }
    }
}
