/*
 * String constants for executable file names, command and pipe names, application display names,
 * registry paths and access-control IDs; nothing here has behaviour.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    //Summary: This is a constants class and should not have any methods defined.
    internal static class HomePageConstants
    {
        /// <summary>
        /// The file names differ in letter case, which Windows ignores when resolving a file name.
        /// </summary>
        public const string AuditViewerAppName = "Audit_Viewer.exe";
        public const string QueueManagerAppName = @"QueMan.exe";
        public const string XcaliburConfig = "XCALIBURCONFIG.EXE";
        public const string FileConverter = "FileConverter.EXE";
        public const string LibraryManager = "LibraryManager.exe";
        /// <summary>
        /// ApplicationController passes this to its named-pipe manager's Initialize, so changing it
        /// changes the name the pipe server is set up under.
        /// </summary>
        public const string ModuleCommands = "ModuleCommands";
        /// <summary>
        /// Sent as the command name when text arrives over that pipe, with the received text as the
        /// command's parameter.
        /// </summary>
        public const string OpenSequenceCommand = "OpenSequenceCommand";
        public const string NewSequenceForGhCommand = "NewSequenceForGhCommand";
        public const string OpenGhCardTargetApplication = "OpenGhCardTargetApplication";
        public const string ReloadAcquireXHomeCommand = "ReloadAcquireXHomeCommand";
        public const string InstrumentSetupAppName = "Instrument Setup";
        public const string ProcessingSetupAppName = "Processing Setup";
        /// <summary>
        /// These paths start at Software with no hive, so the hive is chosen by whatever code opens
        /// them.
        /// </summary>
        public const string MostRecentIaExperimentsRegistryKey = @"Software\Daltelix\Xcalibur\Home Page\Recent IA Experiments";
        public const string DefaultMostRecentSldsRegistryKey = @"Software\Daltelix\Xcalibur\Home Page\Recent File List";
        public const string DefaultPycoRegistryKey = @"Software\Daltelix\Xcalibur\Home Page\PycoTemplate";
        public const string MsTuneApplication = "MS Tune";
        public const string LcDirectControl = "LC Direct Control";

        // AccessControl Ids of the apps
        public const string SequenceSetupId = "32839";
        /// <summary>
        /// The IDs are strings, not numbers, so they compare as text; "7331" and "07331" would not
        /// match.
        /// </summary>
        public const string GhWorkflowId = "32840";
        public const string MsTuneId = "34002";
        public const string InstrumentSetupId = "7331";
        public const string LcDirectControlId = "340003";
    }
}
