// Stand-in for the launch information of the application library (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.AppLibrary
{
    /// <summary>
    /// How to start an application of the library.
    /// </summary>
    public class AppInfo
    {
        public string DisplayName { get; set; }

        /// <summary>
        /// The name of the application this entry belongs to; empty for a stand-alone application.
        /// </summary>
        public string ParentName { get; set; }

        /// <summary>
        /// The program to start, or the address of a web link.
        /// </summary>
        public string ProgramPath { get; set; }

        /// <summary>
        /// The command line of the program; empty for none.
        /// </summary>
        public string ProgramParameter { get; set; }

        /// <summary>
        /// True for an installed program, false for a web link.
        /// </summary>
        public bool IsInstalledApp { get; set; }

        /// <summary>
        /// True when the program must not start without its parameter.
        /// </summary>
        public bool IsParameterRequired { get; set; }
    }
}
