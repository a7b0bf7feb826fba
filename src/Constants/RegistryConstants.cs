/*
 * Gathers registry section names, key paths and value names as constants, plus two helpers that
 * read an EnumMember value off an enum member by reflection. The paths come in two forms: relative
 * section paths with no Software root, and full paths from Software down. A second static class in
 * the same file holds three fixed arrays of eight chromatogram trace types each. Only the two
 * helpers run code; the rest is data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;

namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    internal static class RegistryConstants
    {
        /// <summary>
        /// The relative sections nest: the layout, save, new-file, process and submit sections all
        /// sit beneath this one.
        /// </summary>
        public const string DevicesAutomaticOnSection = @"Home Page\Configuration";
        public const string DevicesAutomaticOnKey = "PreferenceControl";

        public const string DefaultFoldersSection = "DefaultFolders";

        public const string LayoutSection = @"Home Page\Configuration\Layout";

        public const string SaveSequenceSection = @"Home Page\Configuration\Save Sequence";
        public const string NewSequenceSettingsSection = @"Home Page\Configuration\New File Template";
        public const string ProcessSequenceSection = @"Home Page\Configuration\Process Sequence";
        public const string SubmitSequenceSection = @"Home Page\Configuration\Submit Sequence";

        public const string XcaliburRootSection = @"Software\Daltelix\Xcalibur";
        /// <summary>
        /// Keys under Wow6432Node address the 32-bit registry view when opened directly on 64-bit
        /// Windows. Registry key names ignore case, so the WOW6432Node and Wow6432Node spellings
        /// used below reach the same key.
        /// </summary>
        public const string XCaliburVersionLocation = @"SOFTWARE\Wow6432Node\Brimerel Scientific\Installed Version Info\Xcalibur";
        public const string StudyDisplayNameLocation = @"SOFTWARE\Wow6432Node\Daltelix\XCalibur\DataSetList\DataSetVals";
        public const string StudyDisplayListLocation = @"SOFTWARE\Wow6432Node\Daltelix\XCalibur\DataSetList\DataSetListDlg";
        public const string RegTopLevelTngCalciumKey = @"Software\Wow6432Node\Daltelix\Xcalibur\Devices\TNG-Calcium";
        /// <summary>
        /// This is the parent of the device keys beside it; DevicesKey names the same key with
        /// different casing.
        /// </summary>
        public const string RegTopLevelTngKey = @"Software\Wow6432Node\Daltelix\Xcalibur\Devices";
        public const string RegTopLevelSiiKey = @"Software\Wow6432Node\Daltelix\Xcalibur\Devices\SiiXcalibur";
        public const string RegTopLevelExactiveKey = @"Software\Wow6432Node\Daltelix\Xcalibur\Devices\Brimerel Exactive";
        public const string RegTopLevelInstEditorKey = @"Instrument Setup\Recent File List";

        //Component keys
        public const string CompoundDiscovererInstallLocation = @"Software\Wow6432Node\Daltelix\XCalibur\Installed Version Info\Compound Discoverer";
        public const string FoundationInstallLocation = @"SOFTWARE\WOW6432Node\Brimerel Scientific\Global";
        public const string XcaliburInstallLocation = @"SOFTWARE\WOW6432Node\Daltelix\XCalibur\Global";
        /// <summary>
        /// Holds the same path as XCaliburVersionLocation.
        /// </summary>
        public const string HomePageAppPath = @"SOFTWARE\Wow6432Node\Brimerel Scientific\Installed Version Info\Xcalibur";
        public const string AlmanacPath = @"SOFTWARE\WOW6432Node\Brimerel Scientific\Installed Version Info\Almanac";
        public const string FoundationAcquisitionQueueKey = @"SOFTWARE\Wow6432Node\Brimerel Scientific\Foundation\AcqServer\Acquisition\Queue";
        public const string FoundationClientsOthersKey = @"SOFTWARE\Wow6432Node\Brimerel Scientific\Foundation\AcqServer\Clients\Others";
        public const string FoundationClientsXCaliburKey = @"SOFTWARE\Wow6432Node\Brimerel Scientific\Foundation\AcqServer\Clients\XCalibur";
        /// <summary>
        /// Count is the value name; the empty count is held as the text "0", so comparing against
        /// it compares strings, and a stored "00" would not match it.
        /// </summary>
        public const string FoundationCountKey = "Count";
        public const string FoundationEmptyCountValue = "0";

        // Keys for accessing data from registry
        public const string DevicesKey = @"SOFTWARE\WOW6432Node\Daltelix\Xcalibur\Devices";
        public const string SaveWithValidationErrorsOnKey = "SaveWithValidationErrorsOn";

        /// <summary>
        /// Looks up the DisplayName field of DataSetNameKey by the name ToString gives, takes its
        /// attributes without inheritance and returns the first EnumMember value. Traced:
        /// GetMember("DisplayName")[0] finds the field, the filter keeps the one
        /// EnumMemberAttribute, and the result is "Display Name". If that attribute is removed,
        /// FirstOrDefault yields null and the method returns null; the Description attribute with
        /// the same text is never read.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static string GetDataSetDisplayNameKey()
        {
            return typeof(DataSetNameKey).GetMember(DataSetNameKey.DisplayName.ToString())[0].GetCustomAttributes(false)
                .OfType<EnumMemberAttribute>()
                .FirstOrDefault()?.Value;
        }

        /// <summary>
        /// Same lookup for SelectedName in DataSetDisplayListKey, returning "Selected Name";
        /// without the EnumMember value it returns null.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static string GetDataSetSelectedNameKey()
        {
            return typeof(DataSetDisplayListKey).GetMember(DataSetDisplayListKey.SelectedName.ToString())[0].GetCustomAttributes(false)
                .OfType<EnumMemberAttribute>()
                .FirstOrDefault()?.Value;
        }
    }

    /// <summary>
    /// Holds three groups of trace types, eight members each, listed in channel order 1 to 8 or A
    /// to H.
    /// </summary>
    internal static class DetectorTraceTypes
    {
        /// <summary>
        /// Static readonly fixes only the array reference; all callers share these arrays, so
        /// writing an element would change it for every user.
        /// </summary>
        public static readonly Models.DisplayOptions.ChromTraceType[] AnalogChannels = {
                                                                                           Models.DisplayOptions.ChromTraceType.Analog1,
                                                                                           Models.DisplayOptions.ChromTraceType.Analog2,
                                                                                           Models.DisplayOptions.ChromTraceType.Analog3,
                                                                                           Models.DisplayOptions.ChromTraceType.Analog4,
                                                                                           Models.DisplayOptions.ChromTraceType.Analog5,
                                                                                           Models.DisplayOptions.ChromTraceType.Analog6,
                                                                                           Models.DisplayOptions.ChromTraceType.Analog7,
                                                                                           Models.DisplayOptions.ChromTraceType.Analog8
                                                                                       };

        public static readonly Models.DisplayOptions.ChromTraceType[] A2DCardChannels = {
                                                                                            Models.DisplayOptions.ChromTraceType.A2DChannel1,
                                                                                            Models.DisplayOptions.ChromTraceType.A2DChannel2,
                                                                                            Models.DisplayOptions.ChromTraceType.A2DChannel3,
                                                                                            Models.DisplayOptions.ChromTraceType.A2DChannel4,
                                                                                            Models.DisplayOptions.ChromTraceType.A2DChannel5,
                                                                                            Models.DisplayOptions.ChromTraceType.A2DChannel6,
                                                                                            Models.DisplayOptions.ChromTraceType.A2DChannel7,
                                                                                            Models.DisplayOptions.ChromTraceType.A2DChannel8
                                                                                        };

        public static readonly Models.DisplayOptions.ChromTraceType[] UvChannels = {
                                                                                       Models.DisplayOptions.ChromTraceType.ChannelA,
                                                                                       Models.DisplayOptions.ChromTraceType.ChannelB,
                                                                                       Models.DisplayOptions.ChromTraceType.ChannelC,
                                                                                       Models.DisplayOptions.ChromTraceType.ChannelD,
                                                                                       Models.DisplayOptions.ChromTraceType.ChannelE,
                                                                                       Models.DisplayOptions.ChromTraceType.ChannelF,
                                                                                       Models.DisplayOptions.ChromTraceType.ChannelG,
                                                                                       Models.DisplayOptions.ChromTraceType.ChannelH
                                                                                   };
    }
}
