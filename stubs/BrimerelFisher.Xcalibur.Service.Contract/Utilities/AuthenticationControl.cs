// Stand-in for the permission ids of the service utilities (not available here); see README.md.
namespace Brimerel.Xcalibur.Service.Utilities.Common
{
    /// <summary>
    /// The permission (control) ids the security checks know.
    /// </summary>
    public static class AuthenticationControl
    {
        /// <summary>
        /// Permission ids, passed to the checks as numbers. The numbers are those of the program's
        /// AccessPermissionTypes.
        /// </summary>
        public enum ControlID : uint
        {
            ImportSequence = 7067,
            ExportSequence = 7068,

            /// <summary>
            /// Running the selected sample.
            /// </summary>
            RunSample = 7073,
            RunSequence = 7074,
            BatchReprocessSetUp = 7075,
            SaveSequence = 57603
        }
    }
}
