using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// The study (data set) names entered before, and the selected one.
    /// </summary>
    internal class DataSetList
    {
        public int TotalCount { get; set; }

        public List<string> ItemList { get; } = new List<string>();

        public string SelectedName { get; set; }
    }
}
