/*
 * Three folder kinds; each Description holds spaced display text that differs from the member
 * name, such as "Data Folders".
 */
using System.ComponentModel;

namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    internal enum DefaultFoldersKey
    {
        [Description("Data Folders")]
        DataFolders,

        [Description("Methods Folders")]
        MethodsFolders,

        [Description("Report Templates Folders")]
        ReportTemplatesFolders
    }
}
