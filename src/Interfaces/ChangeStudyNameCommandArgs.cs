/*
 * Holds two settable flags, startup and close application, passed with a command.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Interfaces {
    class ChangeStudyNameCommandArgs {
        public bool IsStartUp { get; set; }
        public bool CloseApplication { get; set; }
    }
}
