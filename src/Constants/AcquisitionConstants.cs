/*
 * Holds fixed text for acquisition status display and bitmap resource paths, plus one fully
 * qualified type name kept as a string; nothing here has behaviour.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    internal static class AcquisitionConstants
    {
        public const string NoDevicesConfigured = "No Devices";
        public const string RunManagerStatusLabel = "Run Manager";
        /// <summary>
        /// Each label ends in a colon and a space, so a caller can append the value directly; the
        /// sample ID label followed by 12 reads "Sample ID: 12".
        /// </summary>
        public const string SequenceLabel = "Sequence: ";
        public const string SampleIdLabel = "Sample ID: ";
        public const string SampleNameLabel = "Sample Name: ";
        public const string WorkingOnLabel = "Working On: ";
        public const string PositionLabel = "Position: ";
        public const string RawFileNameLabel = "Raw File: ";
        public const string InstMethodLabel = "Inst. Method: ";
        /// <summary>
        /// It starts with a space instead of ending with one, so when appended after text already
        /// shown it stays separated from that text.
        /// </summary>
        public const string SequencePausedLabel = " PAUSED";
        public const string AutoMsTag = "[AcquireX]";

        /// <summary>
        /// Each path names a bitmap under the Resources images folder; renaming a file there means
        /// changing the matching string here.
        /// </summary>
        public const string ImageSampleDoneEmpty = "/Resources/images/SampleDoneEmpty.bmp";
        public const string ImageSampleActive = "/Resources/images/SampleActive.bmp";
        public const string ImageSamplePending = "/Resources/images/SamplePending.bmp";
        public const string ImageSampleReady = "/Resources/images/SampleReady.bmp";
        public const string ImageSequenceNodeOpenActive = "/Resources/images/OpenActive.bmp";
        public const string ImageSequenceNodeCloseActive = "/Resources/images/CloseActive.bmp";
        public const string ImageSequenceNodeOpenReady = "/Resources/images/OpenReady.bmp";
        public const string ImageSequenceNodeCloseReady = "/Resources/images/CloseReady.bmp";

        //Foundation support types
        public const string AcqSupportTypeName = "BrimerelFisher.Foundation.AcqSupportTray";
    }
}
