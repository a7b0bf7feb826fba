using System.IO;

namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    /// <summary>
    /// The folders offered first for data, methods and report templates.
    /// </summary>
    internal class DefaultFoldersSettingsModel
    {
        /// <summary>
        /// Starts from the Data, Methods and Templates folders under the given root.
        /// </summary>
        public DefaultFoldersSettingsModel(string rootPath)
        {
            rootPath = rootPath ?? string.Empty;
            DataFolders = Path.Combine(rootPath, "Data");
            MethodsFolders = Path.Combine(rootPath, "Methods");
            ReportTemplatesFolders = Path.Combine(rootPath, "Templates");
        }

        public string DataFolders { get; set; }

        public string MethodsFolders { get; set; }

        public string ReportTemplatesFolders { get; set; }
    }
}
