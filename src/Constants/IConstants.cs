/*
 * Declares shared constants for the home page. Most of it is key enums whose members carry display
 * or key text in Description attributes, plus nested option enums and const strings and limits for
 * sequences, views, templates and windows. The Description text is separate from the member name,
 * so code that needs the exact text must read the attribute rather than call ToString(). None of
 * these types holds state or has behavior. Most enums number their members implicitly from zero,
 * so inserting or reordering members changes the integer of every later member.
 */
using System.ComponentModel;

namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    /// <summary>
    /// Keys of the new sequence settings.
    /// </summary>
    internal enum NewSequenceKeyName
    {
        /// <summary>
        /// Members have no explicit values, so they number from 0 in declaration order.
        /// BaseFileName is 0, and AllStdsfromSameVial, the 22nd member, is 21.
        /// </summary>
        [Description("Base File Name")]
        BaseFileName,
        [Description("Starting Number")]
        StartingNumber,
        [Description("Path")]
        Path,
        [Description("Experiment Method File")]
        ExperimentMethodFile,
        [Description("Process Method File")]
        ProcessMethodFile,
        [Description("Calibration File")]
        CalibrationFile,
        [Description("Tray Type")]
        TrayType,
        [Description("Bracket Type")]
        BracketType,
        [Description("Add Standards")]
        AddStandards,
        /// <summary>
        /// The description "Number of Calib Sets" differs in wording, casing and spacing from the
        /// member name NumberofCalibSets, so the two strings are not interchangeable.
        /// </summary>
        [Description("Number of Calib Sets")]
        NumberofCalibSets,
        [Description("Inj per Level")]
        InjPerLevel,
        [Description("Add Calib Blanks")]
        AddCalibBlanks,
        [Description("Fill In Calib IDs")]
        FillInCalibIDs,
        [Description("Add QCs")]
        AddQCs,
        [Description("After First Only")]
        AfterFirstOnly,
        [Description("Add QC Blanks")]
        AddQcBlanks,
        [Description("Fill In QC IDs")]
        FillInQcIDs,
        [Description("Number of Samples")]
        NumberofSamples,
        [Description("Inj per Sample")]
        InjPerSample,
        [Description("Initial Sample ID")]
        InitialSampleId,
        [Description("Initial Vial Number")]
        InitialVialNumber,
        [Description("All Stds from Same Vial")]
        AllStdsfromSameVial
    }

    /// <summary>
    /// Sequence print options.
    /// </summary>
    internal static class PrintSequenceEnum
    {
        /// <summary>
        /// Nested inside a static class, so callers name it PrintSequenceEnum.PrintOptions, as
        /// IPrintSequenceService.Print and PrintPreview do.
        /// </summary>
        public enum PrintOptions
        {
            /// <summary>
            /// First member, value 0, so a default or unassigned PrintOptions is VialPositionList.
            /// </summary>
            VialPositionList,
            AllColumns,
            DisplayedColumns
        }
    }

    /// <summary>
    /// Keys of the sequence processing settings.
    /// </summary>
    internal enum ProcessSequenceKeyName
    {
        /// <summary>
        /// The descriptions here are field-style names such as m_bQuan rather than readable labels,
        /// while the member names are reworded. Only the attribute holds the exact key text.
        /// </summary>
        [Description("m_bQuan")]
        UseQuanOptions,
        [Description("m_bQuanPeakDet")]
        UseQuanPeakDetection,
        [Description("m_bQuanCalibration")]
        UseQuanCalibration,
        [Description("m_bQuanQuantitation")]
        UseQuanQuantitation,
        [Description("m_bQual")]
        UseQualOptions,
        [Description("m_bQualDetection")]
        UseQualDetection,
        [Description("m_bSpectrumEnhancement")]
        UseSpectrumEnhancement,
        [Description("m_bQualLibrarySearch")]
        UseQualLibrarySearch,
        [Description("m_bReports")]
        UseReportOptions,
        [Description("m_bPrintSampReports")]
        UsePrintSampleReports,
        [Description("m_bPrintSumReports")]
        UsePrintSummaryReports,
        [Description("m_bPrograms")]
        UseProgramOptions,
        /// <summary>
        /// SubmitSequenceKeyName also has a UseCreateSummary member, but its description is
        /// bCreateSummary rather than m_bCreateSum. The same member name maps to different key text
        /// depending on which enum is used.
        /// </summary>
        [Description("m_bCreateSum")]
        UseCreateSummary,
        [Description("m_bReplaceSeqRow")]
        UseReplaceSequenceRow
    }

    /// <summary>
    /// Sequence related constants.
    /// </summary>
    internal static class SequenceConstants
    {
        /// <summary>
        /// Compile-time limits of 4000 sequence rows and 4 most-recently-used files. Being const,
        /// their values are copied into each referencing expression when it is compiled.
        /// </summary>
        public const int MaximumRowsAllowed = 4000;
        public const int MaximumMruFiles = 4;
        /// <summary>
        /// Includes the leading dot, the same form System.IO.Path.GetExtension returns, so the two
        /// can be compared directly.
        /// </summary>
        public const string CsvFileExtension = ".csv";
    }

    /// <summary>
    /// Smoothing methods.
    /// </summary>
    internal enum SmoothMethodType
    {
        /// <summary>
        /// None is explicitly -1 while MovingMean is 0. So default(SmoothMethodType), or an
        /// unassigned field of this type, is MovingMean, not None. "No smoothing" has to be set
        /// explicitly.
        /// </summary>
        [Description("None")]
        None = -1,
        [Description("Moving Mean")]
        MovingMean = 0,
        [Description("Gaussian")]
        Gaussian = 1
    }

    /// <summary>
    /// Keys of the sequence submission settings.
    /// </summary>
    internal enum SubmitSequenceKeyName
    {
        /// <summary>
        /// Members whose description starts with b are renamed with a Use prefix, for example
        /// bStartWhenReady to UseStartWhenReady. Others, such as ChangeDeviceMode and StartDevice,
        /// keep the description text as the member name.
        /// </summary>
        [Description("ConfiguredDeviceNames")]
        ConfiguredDeviceNames,
        [Description("bCreateSummary")]
        UseCreateSummary,
        [Description("bPrioritySample")]
        UsePrioritySample,
        [Description("bPrograms")]
        UsePrograms,
        [Description("bQualProcessThisSampList")]
        UseQualProcessThisSampList,
        [Description("bQuanProcessThisSampList")]
        UseQuanProcessThisSampList,
        [Description("bReports")]
        UseReports,
        [Description("bRunSynchronouslyPost")]
        UseRunSynchronouslyPost,
        [Description("bRunSynchronouslyPre")]
        UseRunSynchronouslyPre,
        [Description("bStartWhenReady")]
        UseStartWhenReady,
        [Description("ChangeDeviceMode")]
        ChangeDeviceMode,
        [Description("PostAcqExe")]
        PostAcqExe,
        [Description("PreAcqExe")]
        PreAcqExe,
        [Description("StartUpInletMethod")]
        StartUpInletMethod,
        [Description("ShutDownInletMethod")]
        ShutDownInletMethod,
        [Description("StartDevice")]
        StartDevice
    }

    /// <summary>
    /// System device states.
    /// </summary>
    public enum SystemOption
    {
        /// <summary>
        /// Public, unlike most types here. The three states parallel IAcquisitionController's
        /// TurnDevicesOnCommand, TurnDevicesStandbyCommand and TurnDevicesOffCommand. On is 0, so
        /// it is the default value.
        /// </summary>
        On,
        Standby,
        Off
    }

    /// <summary>
    /// Distinguishes the per-user hive from the machine-wide hive of the Windows registry.
    /// CurrentUser is 0 and therefore the default.
    /// </summary>
    internal enum TopLevelRegistryKey
    {
        CurrentUser,
        LocalMachine
    }

    /// <summary>
    /// Names of the views.
    /// </summary>
    internal static class ViewNames
    {
        /// <summary>
        /// The values are view-model names rather than view names; for example, RoadMapView holds
        /// RoadMapViewModel. As plain strings, a mismatch with a name elsewhere is not caught by
        /// the compiler.
        /// </summary>
        public const string RoadMapView = "RoadMapViewModel";
        public const string SequenceSetupView = "SequenceSetupViewModel";
        public const string SequenceSetupHtmlView = "SequenceSetupHtmlViewModel";
        public const string RealTimeDisplayView = "RealtimeDisplayViewModel";
        public const string QuanView = "QuanViewModel";
        public const string AcquireXView = "AcquireXViewModel";
        public const string AcquireXMonitorView = "AcquireXMonitorViewModel";
        public const string TunePageViewModel = "TunePageViewModel";
        public const string GhCardView = "GhCardViewModel";
    }

    /// <summary>
    /// Names of the view templates.
    /// </summary>
    internal static class ViewTemplates
    {
        public const string AcquireX = "AcquireX";
        public const string AcqxWfTemplate = "AcqxWFTemplate";
        public const string GatesHead = "GatesHead";
    }

    /// <summary>
    /// Warning states.
    /// </summary>
    internal static class WarningEnum
    {
        /// <summary>
        /// The only state. IApplicationController.WarningStates uses this enum as its dictionary
        /// key, so each warning is one entry mapped to a bool.
        /// </summary>
        public enum WarningState
        {
            WarnCalibrationFilesNotExist
        }
    }

    /// <summary>
    /// Names of the windows.
    /// </summary>
    internal static class WindowNames
    {
        /// <summary>
        /// The window name GhCard is distinct from GhCardViewModel in ViewNames, so the two
        /// constants cannot stand in for each other.
        /// </summary>
        public const string GhCard = "GhCard";
    }
}
