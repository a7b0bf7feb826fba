using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Framework.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.Models.Sequence;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    #region  Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using HomePage;
    using Microsoft.Win32;
    using UXLibrary.Common;
    using Xcalibur.HomePage.ViewModels.Sequence;
    using Xcalibur.Service.Contract;

    #endregion

    /// <summary>
    /// Every member reads or writes live registry keys, which is why it is left out of coverage.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Export(typeof(ILegacyRegistryProvider))]
    internal class LegacyRegistryProvider : ILegacyRegistryProvider
    {
        #region Constants

        /// <summary>
        /// Kept public so other code can reach the Almanac install key.
        /// </summary>
        public const string AlmanacRootSection = @"SOFTWARE\WOW6432Node\Brimerel Scientific\Installed Version Info\Almanac";
        private const string TngMethodXmlMinVersion = "TNGMethodXmlMinVersion";
        private const string SupportAcqX = "SupportAcqX";
        private const string VersionKey = "Version";
        /// <summary>
        /// String states for the save-with-validation-errors option, written and compared as text.
        /// </summary>
        private const string ErrorsOffState = "0";
        private const string ErrorsOnState = "1";

        #endregion

        #region Fields
        private readonly ILogger _logger;
        /// <summary>
        /// The minimum SiiXcalibur driver version accepted by IsSiiDriverInstalled.
        /// </summary>
        private readonly Version SiiSupportVersion = new Version(1, 6, 0, 61314);
        #endregion

        #region CTOR

        [ImportingConstructor]
        public LegacyRegistryProvider(ILogger logger)
        {
            _logger = logger;
        }
        #endregion

        #region Methods
        public string GetFoundationInstalledPath()
        {
            // Returns null when the Global key or PlatformPath value is missing.
            object foundationInstalledPath = Registry
                .LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Brimerel Scientific\Global")
                ?.GetValue("PlatformPath");
            return foundationInstalledPath?.ToString();
        }
        public string GetHomePageAppPath()
        {
            const string InstalledPathKeyName = "ApplicationPath";
            var path = string.Empty;

            const string KeyName = @"SOFTWARE\Wow6432Node\Brimerel Scientific\Installed Version Info\Xcalibur";
            var key = Registry.LocalMachine.OpenSubKey(KeyName, false);

            if (key != null)
            {
                // Make sure the value exists. If it does, we're done.
                if (key.GetValue(InstalledPathKeyName) is string pathValue && !string.IsNullOrEmpty(pathValue))
                {
                    // ApplicationPath holds the executable path, so only its folder is returned.
                    path = System.IO.Path.GetDirectoryName(pathValue);
                }
            }

            // The hard-coded folder is returned whenever the key or value is missing or empty, so
            // this method never returns null or an empty string.
            if (string.IsNullOrWhiteSpace(path))
            {
                // Try to get the previous framework location for backward compatibility
                // Xcalibur is always installed with default location if this registry key missing.
                path = @"C:\Xcalibur\system\programs";
            }

            return path;
        }

        public string GetXcaliburRootPath()
        {
            // Returns null when the key or value is missing. The default-folder model is built
            // from this result.
            object xcaliburPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Daltelix\XCalibur\Global")
                ?.GetValue("Xcalibur Path");
            return xcaliburPath?.ToString();
        }

        public string GetAlmanacRootPath()
        {
            object almanacPath = Registry.LocalMachine.OpenSubKey(AlmanacRootSection)
                ?.GetValue(@"ApplicationPath");

            // Surrounding quotes are removed before taking the folder. Path.GetDirectoryName would
            // otherwise keep a stray quote, or throw on characters that are not allowed in a path.
            string almanacAppPath = almanacPath?.ToString().Trim('"');
            // Returns null when the key or value is missing, because GetDirectoryName(null)
            // returns null.
            return Path.GetDirectoryName(almanacAppPath);
        }

        /// <summary>
        /// Returns the device subkey name and, through the out parameters, the model description
        /// and method-XML family. Both out parameters are always assigned.
        /// </summary>
        public string GetAcquireXSupportedInstalledDeviceModelAndFamily(out string instrumentModel, out string family)
        {
            RegistryKey devicesKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Daltelix\Xcalibur\Devices");
            instrumentModel = string.Empty;
            family = "Calcium";
            if (devicesKey != null)
            {
                var devList = devicesKey.GetSubKeyNames();

                foreach (var dev in devList)
                {
                    var device = devicesKey.OpenSubKey(dev);

                    // A device is chosen only if it has a SupportAcqX value equal to "1". The
                    // first matching subkey in registry enumeration order wins, and its name is
                    // returned as the device key.
                    if (device != null && device.GetValueNames().Contains(SupportAcqX))
                    {
                        if (device.GetValue(SupportAcqX)?.ToString() == "1")
                        {
                            // Description and TngMethodXmlFamily are dereferenced without null
                            // checks. A supported device missing either value throws out of this
                            // method.
                            instrumentModel = device.GetValue("Description").ToString();
                            family = device.GetValue("TngMethodXmlFamily").ToString();
                            return dev;
                        }
                    }
                }
            }

            // Fallback when no device advertises SupportAcqX: it reports the TNG-Calcium key. The
            // family stays "Calcium" and the model is null if that key has no Description.
            object description =
                Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Daltelix\Xcalibur\Devices\TNG-Calcium")
                    ?.GetValue("Description");
            instrumentModel = description != null ? description.ToString() : null;
            return "TNG-Calcium";
        }

        /// <summary>
        /// True if any device supports AcquireX with a compatible method-XML interface, or if the
        /// TNG-Calcium key passes its own version test.
        /// </summary>
        public bool IsAcquireXDriverInstalled()
        {
            var devicesKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Daltelix\Xcalibur\Devices");
            if (devicesKey != null)
            {
                var devList = devicesKey.GetSubKeyNames();

                foreach (var dev in devList)
                {
                    var device = devicesKey.OpenSubKey(dev);
                    var valueNames = device?.GetValueNames();
                    if (valueNames != null && valueNames.Contains(SupportAcqX))
                    {
                        // Support requires SupportAcqX = "1" and also a TNGMethodXmlMinVersion
                        // value. The minimum version is compared against the MethodXMLInterface
                        // assembly that sits beside the entry executable.
                        if (device.GetValue(SupportAcqX)?.ToString() == "1" && valueNames.Contains(TngMethodXmlMinVersion))
                        {
                            var minTngMethodXmlVersion = device.GetValue(TngMethodXmlMinVersion).ToString();
                            if (!string.IsNullOrEmpty(minTngMethodXmlVersion))
                            {
                                // Assembly.GetEntryAssembly can return null when hosted from
                                // unmanaged code, and the code would fail at that point.
                                var localAppPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                                if (localAppPath != null)
                                {
                                    // GetAssemblyName throws if that DLL is absent or not a
                                    // managed assembly. Nothing here catches it.
                                    var localFileVersion =
                                        AssemblyName.GetAssemblyName(Path.Combine(localAppPath, "Brimerel.TNG.MethodXMLInterface.dll")).Version;

                                    // The Version constructor throws on text that is not a
                                    // version. Only an empty string is screened out before it.
                                    Version minVersion = new Version(minTngMethodXmlVersion);

                                    if (localFileVersion.CompareTo(minVersion) >= 0)
                                    {
                                        return true;
                                    }

                                }
                            }
                        }
                    }
                }
            }

            // Reached when no device passes the version check. The TNG-Calcium Version value is
            // read as a second way to report the driver as installed.
            var tngCalciumVersion = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Daltelix\Xcalibur\Devices\TNG-Calcium")
                ?.GetValue(VersionKey);
            // Check for if legacy POC TNG Calcium is installed to bypass the Calcium version Check
            if (tngCalciumVersion != null)
            {
                // The cast assumes Version is stored as a string. A non-string value type makes
                // the cast throw.
                if (Version.TryParse((string)tngCalciumVersion, out var version) && version >= new Version(3, 1))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Retrieves Experiment Last settings from the registry.
        /// </summary>
        /// <returns> A list of strings from the registry.</returns>
        public ExperimentLastSettingsModel RetrieveExperimentLastSettingsFromRegistry(bool isLegacySettings = true)
        {
            var experimentSettings = new ExperimentLastSettingsModel();
            RegistryDataIo regdata = null;

            try
            {
                // Opened read-only, so a missing key leaves IsOpened false and the method returns
                // defaults.
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\Submit Sequence", false);

                if (regdata.IsOpened)
                {
                    // ConfiguredDeviceNames acts as the presence marker. An empty list leaves the
                    // whole model at its defaults, and every other value is ignored.
                    string[] keys = regdata.ReadMultiStrings("ConfiguredDeviceNames");

                    // keys.Length assumes ReadMultiStrings returns an array when the value is
                    // missing. A null return would be caught and logged as an information message.
                    if (keys.Length != 0)
                    {
                        experimentSettings.RegistryDevices = keys;

                        experimentSettings.SelectedStartInstrumentName = regdata.ReadString(SubmitSequenceKeyName.StartDevice.GetDescription());
                        experimentSettings.StartupInstrumentMethod = regdata.ReadString(SubmitSequenceKeyName.StartUpInletMethod.GetDescription());
                        experimentSettings.ShutdownInstrumentMethod = regdata.ReadString(SubmitSequenceKeyName.ShutDownInletMethod.GetDescription());
                        experimentSettings.PreAcquisitionProgram = regdata.ReadString(SubmitSequenceKeyName.PreAcqExe.GetDescription());
                        experimentSettings.PostAcquisitionProgram = regdata.ReadString(SubmitSequenceKeyName.PostAcqExe.GetDescription());

                        // Flags are stored as 32-bit binary values, and any positive value reads
                        // as true. A missing value, read as 0 or negative, gives false.
                        experimentSettings.StartWhenReady = regdata.ReadBinaryInt32(SubmitSequenceKeyName.UseStartWhenReady.GetDescription()) > 0;
                        experimentSettings.PreAcquisitionSynchronous = regdata.ReadBinaryInt32(SubmitSequenceKeyName.UseRunSynchronouslyPre.GetDescription()) > 0;
                        experimentSettings.PostAcquisitionSynchronous = regdata.ReadBinaryInt32(SubmitSequenceKeyName.UseRunSynchronouslyPost.GetDescription()) > 0;
                        // The stored integer is cast straight to the enum, so values with no
                        // SystemOption member pass through unchanged.
                        experimentSettings.SystemPowerScheme = (SystemOption)regdata.ReadBinaryInt32(SubmitSequenceKeyName.ChangeDeviceMode.GetDescription());

                        // Priority is read and written only in legacy mode, so new-mode callers
                        // keep the model default and leave the stored value untouched.
                        if (isLegacySettings)
                        {
                            experimentSettings.Priority = regdata.ReadBinaryInt32(SubmitSequenceKeyName.UsePrioritySample.GetDescription()) > 0;
                        }

                        experimentSettings.UseQuantitativeProcess = regdata.ReadBinaryInt32(SubmitSequenceKeyName.UseQuanProcessThisSampList.GetDescription()) > 0;
                        experimentSettings.UseQualitativeProcess = regdata.ReadBinaryInt32(SubmitSequenceKeyName.UseQualProcessThisSampList.GetDescription()) > 0;
                        experimentSettings.ReportsChecked = regdata.ReadBinaryInt32(SubmitSequenceKeyName.UseReports.GetDescription()) > 0;
                        experimentSettings.UsePrograms = regdata.ReadBinaryInt32(SubmitSequenceKeyName.UsePrograms.GetDescription()) > 0;
                        experimentSettings.CreateSummary = regdata.ReadBinaryInt32(SubmitSequenceKeyName.UseCreateSummary.GetDescription()) > 0;
                    }
                }
            }
            catch (Exception exception)
            {
                // Read failures are logged at information level, and whatever was filled in before
                // the failure is still returned.
                _logger.LogInformation($"{nameof(RetrieveExperimentLastSettingsFromRegistry)} cannot complete - {exception}");
            }
            finally
            {
                regdata?.Dispose();
            }

            return experimentSettings;
        }

        /// <summary>
        /// Sets and writes the last used experiment values to the registry.
        /// </summary>
        /// <param name="experimentLastSettingsModel"></param>
        public void WriteExperimentLastSettingsToRegistry(ExperimentLastSettingsModel experimentLastSettingsModel, bool isLegacySettings = true)
        {
            RegistryDataIo regdata = null;

            try
            {
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\Submit Sequence", true);

                if (regdata.IsOpened)
                {
                    // RegistryDevices must not be null. Writing an empty list would make the
                    // reader ignore every other value on the next load.
                    regdata.WriteMultiStrings(SubmitSequenceKeyName.ConfiguredDeviceNames.GetDescription(), experimentLastSettingsModel.RegistryDevices.ToArray());

                    regdata.WriteString(SubmitSequenceKeyName.StartDevice.GetDescription(), experimentLastSettingsModel.SelectedStartInstrumentName);
                    regdata.WriteString(SubmitSequenceKeyName.StartUpInletMethod.GetDescription(), experimentLastSettingsModel.StartupInstrumentMethod);
                    regdata.WriteString(SubmitSequenceKeyName.ShutDownInletMethod.GetDescription(), experimentLastSettingsModel.ShutdownInstrumentMethod);
                    regdata.WriteString(SubmitSequenceKeyName.PreAcqExe.GetDescription(), experimentLastSettingsModel.PreAcquisitionProgram);
                    regdata.WriteString(SubmitSequenceKeyName.PostAcqExe.GetDescription(), experimentLastSettingsModel.PostAcquisitionProgram);
                    regdata.WriteBinary(SubmitSequenceKeyName.UseRunSynchronouslyPre.GetDescription(), experimentLastSettingsModel.PreAcquisitionSynchronous);
                    regdata.WriteBinary(SubmitSequenceKeyName.UseRunSynchronouslyPost.GetDescription(), experimentLastSettingsModel.PostAcquisitionSynchronous);
                    regdata.WriteBinary(SubmitSequenceKeyName.ChangeDeviceMode.GetDescription(), (int)experimentLastSettingsModel.SystemPowerScheme);
                    regdata.WriteBinary(SubmitSequenceKeyName.UseStartWhenReady.GetDescription(), experimentLastSettingsModel.StartWhenReady);

                    if (isLegacySettings)
                    {
                        regdata.WriteBinary(SubmitSequenceKeyName.UsePrioritySample.GetDescription(), experimentLastSettingsModel.Priority);
                    }

                    regdata.WriteBinary(SubmitSequenceKeyName.UseQuanProcessThisSampList.GetDescription(), experimentLastSettingsModel.UseQuantitativeProcess);
                    regdata.WriteBinary(SubmitSequenceKeyName.UseQualProcessThisSampList.GetDescription(), experimentLastSettingsModel.UseQualitativeProcess);
                    regdata.WriteBinary(SubmitSequenceKeyName.UseReports.GetDescription(), experimentLastSettingsModel.ReportsChecked);
                    regdata.WriteBinary(SubmitSequenceKeyName.UsePrograms.GetDescription(), experimentLastSettingsModel.UsePrograms);
                    regdata.WriteBinary(SubmitSequenceKeyName.UseCreateSummary.GetDescription(), experimentLastSettingsModel.CreateSummary);
                }
            }
            catch (Exception exception)
            {
                // A failed write leaves earlier values already written, because each value is
                // stored separately.
                _logger.LogError($"{nameof(WriteExperimentLastSettingsToRegistry)} cannot complete - {exception}");
            }
            finally
            {
                regdata?.Dispose();
            }
        }

        /// <summary>
        /// No catch block here, so registry or read errors propagate to the caller, unlike the
        /// sequence-settings readers.
        /// </summary>
        public HomePageLayoutModel RetrieveHomePageLayoutFromRegistry()
        {
            HomePageLayoutModel layout = new HomePageLayoutModel();
            RegistryDataIo regdata = null;
            try
            {
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\Layout", false);

                if (regdata.IsOpened)
                {
                    var columnHeaders = regdata.ReadMultiStrings("ColumnHeaders");
                    // Returns null rather than an empty model when there are no column headers, so
                    // callers must handle null to mean "no saved layout". When the key itself
                    // cannot be opened, an empty model comes back instead.
                    if (columnHeaders == null || columnHeaders.Length == 0)
                    { return null; }
                    layout.ColumnHeaders = columnHeaders;
                }
            }
            finally
            {
                regdata?.Dispose();
            }
            return layout;
        }

        /// <summary>
        /// Save the column order and column widths to the registry.
        /// </summary>
        /// <param name="layout">The current Home Page layout configuration.</param>
        public void WriteSequenceEditorColumnsAndWidthsToRegistry(HomePageLayoutModel layout)
        {
            RegistryDataIo regdata = null;

            try
            {
                // Only Arrangement and Grid are written here. The column headers have their own
                // writer under the same key.
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\Layout", true);
                if (regdata.IsOpened)
                {
                    // The reader accepts each array only if it has 21 entries, so arrays of any
                    // other length are written but ignored on load.
                    regdata.WriteBinaryShort("Arrangement", layout.Arrangement);
                    regdata.WriteBinaryShort("Grid", layout.Grid);
                }
            }
            finally
            {
                regdata?.Dispose();
            }
        }

        /// <summary>
        /// Get the column order and column widths information from the registry.
        /// </summary>
        /// <returns>A list of HomePageLayout.</returns>
        public HomePageLayoutModel RetrieveSequenceEditorColumnsAndWidthsFromRegistry()
        {
            HomePageLayoutModel layout = new HomePageLayoutModel();
            RegistryDataIo regdata = null;

            try
            {
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\Layout", false);

                if (regdata.IsOpened)
                {
                    // ReadBinaryShort's result is used without a null check, so this relies on it
                    // returning an array even when the value is missing.
                    var arrangement = regdata.ReadBinaryShort("Arrangement");
                    var grid = regdata.ReadBinaryShort("Grid");
                    // Each layout array is accepted only when it holds exactly one short per
                    // column. Any other length, including an empty array, leaves the model's
                    // default in place.
                    if (arrangement.Length == HomePageLayoutModel.ColumnCount)
                    {
                        layout.Arrangement = arrangement;
                    }
                    if (grid.Length == HomePageLayoutModel.ColumnCount)
                    {
                        layout.Grid = grid;
                    }
                }
            }
            finally
            {
                regdata?.Dispose();
            }

            return layout;
        }

        public AboutBoxInfoModel RetrieveAboutBoxInfoFromRegistry()
        {
            AboutBoxInfoModel aboutBoxInfo = new AboutBoxInfoModel();

            try
            {
                var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(
                    @"SOFTWARE\Wow6432Node\Brimerel Scientific\Installed Version Info\Xcalibur");
                // Returns null when the product key is absent. A read that fails partway returns a
                // partly filled model instead.
                if (key == null)
                {
                    return null;
                }

                var subkeys = key.GetSubKeyNames();

                // Only the first subkey in enumeration order is used. If there are no subkeys, or
                // opening the subkey fails, the values are read from the parent key itself.
                var topKey = subkeys.FirstOrDefault();
                if (!string.IsNullOrEmpty(topKey))
                {
                    key = key.OpenSubKey(topKey) ?? key;
                }

                var releaseDate = key.GetValue("Release Date");

                // Release Date is parsed with the current culture, so the same text can parse
                // differently, or fail, on machines with different regional settings.
                if (releaseDate is string date && DateTime.TryParse(date, out var result))
                {
                    aboutBoxInfo.BuildDate = result;
                }

                var version = key.GetValue(VersionKey);
                if (version != null)
                {
                    aboutBoxInfo.Version = version.ToString();
                }
            }
            catch (Exception exception)
            {
                App.Logger.LogError(
                    "Error reading Registry for Xcalibur version and release date" + exception);
            }

            return aboutBoxInfo;
        }

        public void WriteHomePageLayoutToRegistry(HomePageLayoutModel layout)
        {
            RegistryDataIo regdata = null;

            try
            {
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\Layout", true);
                if (regdata.IsOpened)
                {
                    // Null entries are replaced with empty strings in the caller's own array
                    // before writing. REG_MULTI_SZ cannot store a null element. Note that this
                    // changes the layout object that was passed in.
                    for (int i = 0; i < layout.ColumnHeaders.Length; ++i)
                    {
                        if (layout.ColumnHeaders[i] == null)
                        {
                            layout.ColumnHeaders[i] = string.Empty;
                        }
                    }

                    regdata.WriteMultiStrings("ColumnHeaders", layout.ColumnHeaders);
                }
            }
            finally
            {
                regdata?.Dispose();
            }
        }

        /// <summary>
        /// Retrieves the DataSetVals: Display Name information from the registry.
        /// </summary>
        /// <returns>A list of DataSetValsDlg.</returns>
        public DataSetValsModel RetrieveStudyDisplayName()
        {
            DataSetValsModel dataSetVals = new DataSetValsModel();
            const string dataSetDisplayNameKey = @"SOFTWARE\Wow6432Node\Daltelix\XCalibur\DataSetList\DataSetVals";

            RegistryDataIo regdata = null;

            try
            {
                // Read from HKLM, so these list settings are shared by every user on the machine.
                regdata = new RegistryDataIo(TopLevelRegistryKey.LocalMachine, dataSetDisplayNameKey, false);

                if (regdata.IsOpened)
                {
                    string displayName = regdata.ReadString(RegistryConstants.GetDataSetDisplayNameKey());
                    if (!string.IsNullOrWhiteSpace(displayName))
                    {
                        dataSetVals.DisplayName = displayName;
                    }

                    // Only the exact string "1" counts as true. "true", a DWORD 1 or a missing
                    // value all give false.
                    dataSetVals.IsBlankJobValidSelection = regdata.ReadString("BlankJob") == "1";

                    string maximumNumberOfJobs = regdata.ReadString("NumberOfJobs");
                    if (!string.IsNullOrWhiteSpace(maximumNumberOfJobs))
                    {
                        // A non-numeric NumberOfJobs throws out of this method, because only a
                        // finally block surrounds the reads.
                        dataSetVals.MaximumNumberOfJobsToDisplay = Convert.ToInt32(maximumNumberOfJobs);
                    }

                    dataSetVals.RestrictSelectionToEnteredNames = regdata.ReadString("RestrictSel") == "1";
                }
            }
            finally
            {
                regdata?.Dispose();
            }

            return dataSetVals;
        }

        /// <summary>
        /// Retrieves the DataSetListDlg information from the registry.
        /// </summary>
        /// <returns>A list of DataSetListDlg.</returns>
        public DataSetList RetrieveDataSetList()
        {
            DataSetList dataSetList = new DataSetList();
            const string dataSetListKey = @"SOFTWARE\Wow6432Node\Daltelix\XCalibur\DataSetList\DataSetListDlg";

            RegistryDataIo regdata = null;

            try
            {
                // The data-set list lives under HKLM and is read-only here. Only the selected name
                // is written back, by UpdateSelectedDataSetName.
                regdata = new RegistryDataIo(TopLevelRegistryKey.LocalMachine, dataSetListKey, false);

                if (regdata.IsOpened)
                {
                    var totalCount = regdata.ReadString("TotalCount");

                    if (!string.IsNullOrWhiteSpace(totalCount))
                    {
                        // Convert.ToInt32 throws on non-numeric text. There is no catch here, so a
                        // bad TotalCount escapes to the caller.
                        dataSetList.TotalCount = Convert.ToInt32(totalCount);

                        // folder header names can be obtained from the registry
                        for (int i = 1; i <= dataSetList.TotalCount; i++)
                        {
                            if (i < 10)
                            {
                                var item = regdata.ReadString("DataSetName0" + i.ToString());
                                // Missing entries are skipped rather than added as null, so
                                // ItemList may end up shorter than TotalCount.
                                if (item != null)
                                {
                                    dataSetList.ItemList.Add(item);
                                }
                            }
                            else
                            {
                                var item = regdata.ReadString("DataSetName" + i.ToString());
                                if (item != null)
                                {
                                    dataSetList.ItemList.Add(item);
                                }
                            }
                        }
                    }

                    // The selected name is read even when TotalCount is blank, so a selection can
                    // exist with an empty list.
                    dataSetList.SelectedName = regdata.ReadString(RegistryConstants.GetDataSetSelectedNameKey());
                }
            }
            finally
            {
                regdata?.Dispose();
            }

            return dataSetList;
        }

        /// <summary>
        /// Writes under HKLM, so this needs write access to the machine hive. Failures are not
        /// caught.
        /// </summary>
        public void UpdateSelectedDataSetName(string selectedItem)
        {
            const string dataSetListKey = @"SOFTWARE\Wow6432Node\Daltelix\XCalibur\DataSetList\DataSetListDlg";
            RegistryDataIo regdata = null;

            try
            {
                regdata = new RegistryDataIo(TopLevelRegistryKey.LocalMachine, dataSetListKey, true);

                if (regdata.IsOpened)
                {
                    regdata.WriteString(RegistryConstants.GetDataSetSelectedNameKey(), selectedItem);
                }
            }
            finally
            {
                regdata?.Dispose();
            }
        }

        /// <summary>
        /// Retrieves Analyze Sequence settings from the registry.
        /// </summary>
        /// <returns> BatchReprocessSettings: Save and reuse the settings from the previous times.
        /// Default settings are used if registry settings are not available.</returns>
        public BatchReprocessSettings RetrieveBatchReprocessSettingsFromRegistry()
        {
            var batchReprocessSettings = new BatchReprocessSettings();
            RegistryDataIo registryData = null;

            try
            {
                // Opened read-only. If the key is missing, IsOpened is false and the defaults from
                // BatchReprocessSettings are returned.
                registryData = new RegistryDataIo(
                TopLevelRegistryKey.CurrentUser,
                @"Home Page\Configuration\Process Sequence",
                false);

                if (registryData.IsOpened)
                {
                    // Each reprocess option is a 32-bit binary flag, and any positive value means
                    // checked. Missing values leave the option false, matching the writer's keys
                    // one for one.
                    batchReprocessSettings.UseQuanChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseQuanOptions.GetDescription()) > 0;
                    batchReprocessSettings.IsQuanPeakDetectionIntegrationChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseQuanPeakDetection.GetDescription()) > 0;
                    batchReprocessSettings.IsQuanCalibrationChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseQuanCalibration.GetDescription()) > 0;
                    batchReprocessSettings.IsQuanQuantitation =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseQuanQuantitation.GetDescription()) > 0;

                    batchReprocessSettings.UseQualChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseQualOptions.GetDescription()) > 0;
                    batchReprocessSettings.IsQualPeakDetectionIntegrationChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseQualDetection.GetDescription()) > 0;
                    batchReprocessSettings.IsQualSpectrumEnhancementChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseSpectrumEnhancement.GetDescription()) > 0;
                    batchReprocessSettings.IsQualLibrarySearchChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseQualLibrarySearch.GetDescription()) > 0;

                    batchReprocessSettings.UseReportsChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseReportOptions.GetDescription()) > 0;
                    batchReprocessSettings.IsPrintSampleReportsChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UsePrintSampleReports.GetDescription()) > 0;
                    batchReprocessSettings.IsPrintSummaryReportsChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UsePrintSummaryReports.GetDescription()) > 0;

                    batchReprocessSettings.IsProgramsChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseProgramOptions.GetDescription()) > 0;

                    batchReprocessSettings.IsCreateQuanSummarySpreadSheetChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseCreateSummary.GetDescription()) > 0;

                    batchReprocessSettings.IsAdvOptReplaceSampleInfoChecked =
                        registryData.ReadBinaryInt32(ProcessSequenceKeyName.UseReplaceSequenceRow.GetDescription()) > 0;
                }
            }
            catch (Exception exception)
            {
                _logger.LogInformation($"{nameof(RetrieveBatchReprocessSettingsFromRegistry)} cannot complete - {exception}");
            }
            finally
            {
                registryData?.Dispose();
            }

            return batchReprocessSettings;
        }

        /// <summary>
        /// Sets and writes the last used experiment values to the registry.
        /// </summary>
        /// <param name="batchReprocessSettings"></param>
        public void WriteBatchReprocessSettingsToRegistry(BatchReprocessSettings batchReprocessSettings)
        {
            RegistryDataIo registryData = null;

            try
            {
                // Opened writable so the key can be created or updated. If it fails to open, the
                // write is silently skipped.
                registryData = new RegistryDataIo(
                TopLevelRegistryKey.CurrentUser,
                @"Home Page\Configuration\Process Sequence",
                true);

                if (registryData.IsOpened)
                {
                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseQuanOptions.GetDescription(),
                        batchReprocessSettings.UseQuanChecked);
                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseQuanPeakDetection.GetDescription(),
                        batchReprocessSettings.IsQuanPeakDetectionIntegrationChecked);
                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseQuanCalibration.GetDescription(),
                        batchReprocessSettings.IsQuanCalibrationChecked);
                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseQuanQuantitation.GetDescription(),
                        batchReprocessSettings.IsQuanQuantitation);

                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseQualOptions.GetDescription(),
                        batchReprocessSettings.UseQualChecked);
                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseQualDetection.GetDescription(),
                        batchReprocessSettings.IsQualPeakDetectionIntegrationChecked);
                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseSpectrumEnhancement.GetDescription(),
                        batchReprocessSettings.IsQualSpectrumEnhancementChecked);
                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseQualLibrarySearch.GetDescription(),
                        batchReprocessSettings.IsQualLibrarySearchChecked);

                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseReportOptions.GetDescription(),
                        batchReprocessSettings.UseReportsChecked);
                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UsePrintSampleReports.GetDescription(),
                        batchReprocessSettings.IsPrintSampleReportsChecked);
                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UsePrintSummaryReports.GetDescription(),
                        batchReprocessSettings.IsPrintSummaryReportsChecked);

                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseProgramOptions.GetDescription(),
                        batchReprocessSettings.IsProgramsChecked);

                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseCreateSummary.GetDescription(),
                        batchReprocessSettings.IsCreateQuanSummarySpreadSheetChecked);

                    registryData.WriteBinary(
                        ProcessSequenceKeyName.UseReplaceSequenceRow.GetDescription(),
                        batchReprocessSettings.IsAdvOptReplaceSampleInfoChecked);
                }
            }
            catch (Exception exception)
            {
                _logger.LogError($"{nameof(WriteBatchReprocessSettingsToRegistry)} cannot complete - {exception}");
            }
            finally
            {
                registryData?.Dispose();
            }
        }

        /// <summary>
        /// Goes through the full default-folder read, so this falls back the same way that method
        /// does.
        /// </summary>
        public string GetDefaultDataFolder()
        {
            return RetrieveDefaultFoldersSettingsFromRegistry().DataFolders;
        }

        public bool IsSiiDriverInstalled()
        {
            // The cast to string assumes the Version value is REG_SZ.
            object siiXcaliburVersion = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Daltelix\Xcalibur\Devices\SiiXcalibur")?.GetValue(VersionKey);
            if (siiXcaliburVersion != null && Version.TryParse((string)siiXcaliburVersion, out var version) && version >= SiiSupportVersion)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the TuneFileName and TuneClassName values of the device's key under the devices
        /// key; true only when a tune file is named.
        /// </summary>
        public bool RetrieveTuneFileInfoFromRegistry(string deviceName, out string fileName, out string className)
        {
            fileName = className = null;
            using (var regdata = new RegistryDataIo(TopLevelRegistryKey.LocalMachine, RegistryConstants.DevicesKey + @"\" + deviceName, false))
            {
                if (regdata.IsOpened)
                {
                    fileName = regdata.ReadString("TuneFileName");
                    className = regdata.ReadString("TuneClassName");
                }
            }

            return !string.IsNullOrWhiteSpace(fileName);
        }

        public DefaultFoldersSettingsModel RetrieveDefaultFoldersSettingsFromRegistry()
        {
            // Defaults come from the model built on the Xcalibur root path; a stored folder that
            // is not blank replaces its default.
            DefaultFoldersSettingsModel settings = new DefaultFoldersSettingsModel(this.GetXcaliburRootPath());
            RegistryDataIo regdata = null;

            try
            {
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"DefaultFolders", false);
                if (regdata.IsOpened)
                {
                    string dataFolders = regdata.ReadString("DataFolders");
                    string methodsFolders = regdata.ReadString("MethodsFolders");
                    string reportTemplatesFolders = regdata.ReadString("ReportTemplatesFolders");

                    // A stored folder replaces the current setting only when it is non-blank.
                    if (!string.IsNullOrWhiteSpace(dataFolders))
                    {
                        settings.DataFolders = dataFolders;
                    }

                    if (!string.IsNullOrWhiteSpace(methodsFolders))
                    {
                        settings.MethodsFolders = methodsFolders;
                    }

                    if (!string.IsNullOrWhiteSpace(reportTemplatesFolders))
                    {
                        settings.ReportTemplatesFolders = reportTemplatesFolders;
                    }
                }
            }
            finally
            {
                regdata?.Dispose();
            }

            return settings;
        }

        public void WriteDefaultFoldersSettingsToRegistry(DefaultFoldersSettingsModel settings)
        {
            RegistryDataIo regdata = null;

            try
            {
                // Writes the three folders as strings. Blank values are stored, but the reader
                // ignores them on load.
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"DefaultFolders", true);
                if (regdata.IsOpened)
                {
                    regdata.WriteString("DataFolders", settings.DataFolders);
                    regdata.WriteString("MethodsFolders", settings.MethodsFolders);
                    regdata.WriteString("ReportTemplatesFolders", settings.ReportTemplatesFolders);
                }
            }
            finally
            {
                regdata?.Dispose();
            }
        }

        /// <summary>
        /// Loads the last New Sequence template from HKCU. It never throws because read errors are
        /// logged at information level, and it falls back to defaults when no valid template
        /// exists.
        /// </summary>
        public NewSequenceModel RetrieveNewSequenceSettingsFromRegistry()
        {
            var settings = new NewSequenceModel();
            RegistryDataIo regdata = null;

            try
            {
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\New File Template", false);
                if (regdata.IsOpened)
                {
                    var startingNumber = regdata.ReadBinaryInt32(NewSequenceKeyName.StartingNumber.GetDescription());
                    // StartingNumber acts as the "template saved before" marker. If it is zero,
                    // negative or absent, every other field keeps its NewSequenceModel default and
                    // the remaining values are not read.
                    if (startingNumber > 0)
                    {
                        settings.StartNumber = startingNumber;
                        settings.BaseFileName = regdata.ReadString(NewSequenceKeyName.BaseFileName.GetDescription());
                        settings.DataPathName = regdata.ReadString(NewSequenceKeyName.Path.GetDescription());
                        settings.InstrumentMethod = regdata.ReadString(NewSequenceKeyName.ExperimentMethodFile.GetDescription());
                        settings.ProcessingMethod = regdata.ReadString(NewSequenceKeyName.ProcessMethodFile.GetDescription());
                        settings.CalibrationFile = regdata.ReadString(NewSequenceKeyName.CalibrationFile.GetDescription());

                        settings.SelectedTrayIndex = regdata.ReadBinaryInt32(NewSequenceKeyName.TrayType.GetDescription());
                        // The bracket type is stored as an integer and mapped through
                        // ToBracketType. The writer uses ToBracketTypeRegistryValue, so the two
                        // mappings must stay inverse to each other.
                        settings.SelectedBracketType = (regdata.ReadBinaryInt32(NewSequenceKeyName.BracketType.GetDescription())).ToBracketType();

                        // Calibration tab
                        settings.CalibAddStandards = regdata.ReadBinaryInt32(NewSequenceKeyName.AddStandards.GetDescription()) > 0;
                        settings.CalibNumCalibSets = regdata.ReadBinaryInt32(NewSequenceKeyName.NumberofCalibSets.GetDescription());
                        // The bracket count is not stored separately. It is seeded from the
                        // calibration-set count, which the writer fills from whichever of the two
                        // fields matches the bracket type.
                        settings.CalibNumBrackets = settings.CalibNumCalibSets;
                        settings.CalibInjectionsPerLevel = regdata.ReadBinaryInt32(NewSequenceKeyName.InjPerLevel.GetDescription());
                        settings.CalibAddBlanks = regdata.ReadBinaryInt32(NewSequenceKeyName.AddCalibBlanks.GetDescription()) > 0;
                        settings.CalibFillInSampleIdForStandards = regdata.ReadBinaryInt32(NewSequenceKeyName.FillInCalibIDs.GetDescription()) > 0;

                        // Quality Assurance tab
                        settings.QualityAddQCs = regdata.ReadBinaryInt32(NewSequenceKeyName.AddQCs.GetDescription()) > 0;
                        settings.QualityAddQcSetting = (AddQcSettingType)regdata.ReadBinaryInt32(NewSequenceKeyName.AfterFirstOnly.GetDescription());
                        settings.QualityFillInSampleIdForQCs = regdata.ReadBinaryInt32(NewSequenceKeyName.AfterFirstOnly.GetDescription()) > 0;
                        settings.QualityAddBlanks = regdata.ReadBinaryInt32(NewSequenceKeyName.AddQcBlanks.GetDescription()) > 0;
                        settings.QualityFillInSampleIdForQCs = regdata.ReadBinaryInt32(NewSequenceKeyName.FillInQcIDs.GetDescription()) > 0;

                        // Samples tab
                        settings.NumSamples = regdata.ReadBinaryInt32(NewSequenceKeyName.NumberofSamples.GetDescription());
                        settings.InjectionsPerSample = regdata.ReadBinaryInt32(NewSequenceKeyName.InjPerSample.GetDescription());
                        settings.BaseSampleId = regdata.ReadString(NewSequenceKeyName.InitialSampleId.GetDescription());
                        settings.InitialVialPosition = regdata.ReadString(NewSequenceKeyName.InitialVialNumber.GetDescription());
                        settings.ReuseVialPosition = regdata.ReadBinaryInt32(NewSequenceKeyName.AllStdsfromSameVial.GetDescription()) > 0;
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.LogInformation($"{nameof(RetrieveNewSequenceSettingsFromRegistry)} cannot complete - {exception}");
            }
            finally
            {
                regdata?.Dispose();
            }

            // This check runs after the try block, so it also covers a read that failed partway
            // through. If any count is negative, the partly filled model is replaced with a fresh
            // default, for example NumSamples = -1 gives all defaults.
            if (settings.NumSamples < 0 ||
                settings.CalibNumBrackets < 0 ||
                settings.CalibInjectionsPerLevel < 0 ||
                settings.CalibNumCalibSets < 0 ||
                settings.InjectionsPerSample < 0 ||
                settings.StartNumber < 0)
            {
                return new NewSequenceModel();
            }

            return settings;
        }

        /// <summary>
        /// Writes every New Sequence template field. Read-back treats StartNumber &lt;= 0 as "no
        /// template", so a template saved with StartNumber 0 will load as defaults.
        /// </summary>
        public void WriteDefaultNewSequenceSettingsToRegistry(NewSequenceModel settings)
        {
            RegistryDataIo regdata = null;

            try
            {
                // Writes each template field in turn. If one write throws, the fields already
                // written stay changed and the rest keep their old values.
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\New File Template", true);
                if (regdata.IsOpened)
                {
                    regdata.WriteString(NewSequenceKeyName.BaseFileName.GetDescription(), settings.BaseFileName);
                    regdata.WriteBinary(NewSequenceKeyName.StartingNumber.GetDescription(), settings.StartNumber);
                    regdata.WriteString(NewSequenceKeyName.Path.GetDescription(), settings.DataPathName);
                    regdata.WriteString(NewSequenceKeyName.ExperimentMethodFile.GetDescription(), settings.InstrumentMethod);
                    regdata.WriteString(NewSequenceKeyName.ProcessMethodFile.GetDescription(), settings.ProcessingMethod);
                    regdata.WriteString(NewSequenceKeyName.CalibrationFile.GetDescription(), settings.CalibrationFile);

                    regdata.WriteBinary(NewSequenceKeyName.TrayType.GetDescription(), settings.SelectedTrayIndex);
                    regdata.WriteBinary(NewSequenceKeyName.BracketType.GetDescription(), settings.SelectedBracketType.ToBracketTypeRegistryValue());

                    // Calibration tab
                    regdata.WriteBinary(NewSequenceKeyName.AddStandards.GetDescription(), settings.CalibAddStandards);
                    // A single registry value holds either the calibration-set count (bracket type
                    // None) or the bracket count (any other type). The reader copies it into both
                    // fields.
                    regdata.WriteBinary(NewSequenceKeyName.NumberofCalibSets.GetDescription(), settings.SelectedBracketType == BrimerelFisher.CommonCore.Data.Business.BracketType.None ? settings.CalibNumCalibSets : settings.CalibNumBrackets);
                    regdata.WriteBinary(NewSequenceKeyName.InjPerLevel.GetDescription(), settings.CalibInjectionsPerLevel);
                    regdata.WriteBinary(NewSequenceKeyName.AddCalibBlanks.GetDescription(), settings.CalibAddBlanks);
                    regdata.WriteBinary(NewSequenceKeyName.FillInCalibIDs.GetDescription(), settings.CalibFillInSampleIdForStandards);

                    // Quality Assurance tab
                    regdata.WriteBinary(NewSequenceKeyName.AddQCs.GetDescription(), settings.QualityAddQCs);
                    regdata.WriteBinary(NewSequenceKeyName.AfterFirstOnly.GetDescription(), (int)settings.QualityAddQcSetting);
                    regdata.WriteBinary(NewSequenceKeyName.AddQcBlanks.GetDescription(), settings.QualityAddBlanks);
                    regdata.WriteBinary(NewSequenceKeyName.FillInQcIDs.GetDescription(), settings.QualityFillInSampleIdForQCs);

                    // Samples tab
                    regdata.WriteBinary(NewSequenceKeyName.NumberofSamples.GetDescription(), settings.NumSamples);
                    regdata.WriteBinary(NewSequenceKeyName.InjPerSample.GetDescription(), settings.InjectionsPerSample);
                    regdata.WriteString(NewSequenceKeyName.InitialSampleId.GetDescription(), settings.BaseSampleId);
                    regdata.WriteString(NewSequenceKeyName.InitialVialNumber.GetDescription(), settings.InitialVialPosition);
                    regdata.WriteBinary(NewSequenceKeyName.AllStdsfromSameVial.GetDescription(), settings.ReuseVialPosition);
                }
            }
            catch (Exception exception)
            {
                _logger.LogError($"{nameof(WriteDefaultNewSequenceSettingsToRegistry)} cannot complete - {exception}");
            }
            finally
            {
                regdata?.Dispose();
            }
        }

        /// <summary>
        /// Any value other than the exact string "1" means off, including a missing key or a
        /// missing value.
        /// </summary>
        public bool RetrieveDevicesAutomaticOnFromRegistry()
        {
            RegistryDataIo regdata = null;
            string data = "0";

            try
            {
                // Reads from the Configuration key itself rather than a subkey.
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration", false);
                if (regdata.IsOpened)
                {
                    // ReadString may return null, which compares as not "1" and so reads as off.
                    data = regdata.ReadString("PreferenceControl");
                }
            }
            finally
            {
                regdata?.Dispose();
            }
            return data == "1";
        }

        public void WriteDevicesAutomaticOnToRegistry(bool value)
        {
            RegistryDataIo regdata = null;

            try
            {
                // Opened writable, which creates the key if needed. Errors are logged with the
                // full stack trace and swallowed.
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration", true);
                if (regdata.IsOpened)
                {
                    regdata.WriteString("PreferenceControl", value ? "1" : "0");
                }
            }
            catch (Exception exception)
            {
                _logger.LogError($"{nameof(WriteDevicesAutomaticOnToRegistry)} cannot complete - {exception.ToMessageAndCompleteStacktrace()}");
            }
            finally
            {
                regdata?.Dispose();
            }
        }

        public string RetrieveInstEditorMruFile()
        {
            string instEditorMruFile = string.Empty;
            RegistryDataIo regdata = null;
            try
            {
                // The MRU key is opened for writing although it is only read. If opening fails,
                // the empty string is returned.
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Instrument Setup\Recent File List", true);

                if (regdata.IsOpened)
                {
                    // File1 is the first entry of the recent-file list.
                    instEditorMruFile= regdata.ReadString("File1");
                }
            }
            catch (Exception exception)
            {
                _logger.LogError($"Read Instrument editor mru list cannot complete - {exception.ToMessageAndCompleteStacktrace()}");

            }
            finally
            {
                regdata?.Dispose();
            }

            return instEditorMruFile;
        }

        public string GetCompoundDiscovererInstalledFolder()
        {
            string path = string.Empty;
            try
            {
                const string KeyName = @"Software\Wow6432Node\Daltelix\XCalibur\Installed Version Info\Compound Discoverer";
                var key = RegistryKey
                        .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                        .OpenSubKey(KeyName);

                // Returns null when the key is absent and an empty string when it exists with no
                // subkeys. Callers see these two cases as different results.
                if (key == null)
                    return null;

                var subkeys = key.GetSubKeyNames();

                if (subkeys.Length > 0)
                {
                    // The first version subkey is taken as the installed one. Enumeration order
                    // decides which entry is used when there are several.
                    var topKey = key.OpenSubKey(subkeys[0]);
                    if (topKey != null)
                    {
                        // "as string" gives null if InstallationPath is missing or not a string
                        // value.
                        path = topKey.GetValue("InstallationPath") as string;
                    }
                }

                return path;
            }
            catch (Exception exception)
            {
                App.Logger.LogError(
                    "Error reading Registry for Compound discoverer installed folder" + exception);
            }

            return path;
        }

        /// <summary>
        /// Resets three acquisition counters under HKLM: the queue count, then the Others client
        /// count, then the XCalibur client count. The keys are opened writable, so this needs write
        /// access to HKLM. Any exception is logged and swallowed.
        /// </summary>
        public void ClearAcquisitionQueueCount()
        {
            // The logger is taken from App here so the catch block can still log. The per-step
            // messages use the injected _logger with a null check.
            ILogger logger = App.Logger;

            try
            {
                // The base key is opened with the 64-bit view and the path names Wow6432Node
                // explicitly. This reaches the 32-bit hive the same way whether this process runs
                // as 32-bit or 64-bit.
                var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var acquisitionQueueCountKey = localMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Brimerel Scientific\Foundation\AcqServer\Acquisition\Queue", true);

                if (acquisitionQueueCountKey == null)
                {
                    // Returns quietly when the queue key is missing, and no counters are changed.
                    _logger?.LogInformation("ClearAcquisitionQueueCount: not able to retrieve the Foundation Acquisition Queue Key");
                    return;
                }

                // Count is read as a string with "-1" as the fallback when the value is missing.
                // If TryParse fails, oldCount is left at 0, so the log cannot tell a missing or
                // non-numeric value apart from a real zero.
                int.TryParse(acquisitionQueueCountKey.GetValue("Count", "-1").ToString(), out int oldCount);
                // The value is always written back as a REG_SZ string "0", never as a DWORD. Any
                // reader of this key therefore has to parse text.
                acquisitionQueueCountKey.SetValue("Count", "0", RegistryValueKind.String);
                // Reading the value back after the write puts the value that actually landed in
                // the log, not just the value that was intended.
                int.TryParse(acquisitionQueueCountKey.GetValue("Count", "-1").ToString(), out int newCount);    

                _logger?.LogInformation($"ClearAcquisitionQueueCount: the current queue count value is {oldCount}, will set to zero {newCount}");

                // Each key is cleared in turn, and the method returns as soon as one key is
                // missing. So if the Clients\Others key is absent, the queue count is already
                // zeroed but neither client count is touched.
                var clientOthersKey = localMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Brimerel Scientific\Foundation\AcqServer\Clients\Others", true);
                if (clientOthersKey == null)
                {
                    _logger?.LogInformation("ClearAcquisitionQueueCount: not able to retrieve the Foundation Acquisition Clients Others Key");
                    return;
                }

                int.TryParse(clientOthersKey.GetValue("Count", "-1").ToString(), out oldCount);
                clientOthersKey.SetValue("Count", "0", RegistryValueKind.String);
                int.TryParse(clientOthersKey.GetValue("Count", "-1").ToString(), out newCount);
                _logger?.LogInformation($"ClearAcquisitionQueueCount: the current clients others count value is {oldCount}, will set to zero {newCount}");

                var clientXCaliburKey = localMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Brimerel Scientific\Foundation\AcqServer\Clients\XCalibur", true);
                if (clientXCaliburKey == null)
                {
                    // Reaching this point means the queue and Others counts are already zero. Only
                    // the XCalibur count is left unchanged.
                    _logger?.LogInformation("ClearAcquisitionQueueCount: not able to retrieve the Foundation Acquisition Clients XCalibur Key");
                    return;
                }

                int.TryParse(clientXCaliburKey.GetValue("Count", "-1").ToString(), out oldCount);
                clientXCaliburKey.SetValue("Count", "0", RegistryValueKind.String);
                int.TryParse(clientXCaliburKey.GetValue("Count", "-1").ToString(), out newCount);
                _logger?.LogInformation($"ClearAcquisitionQueueCount: the current clients XCalibur count value is {oldCount}, will set to zero {newCount}");
            }
            catch (Exception exception)
            {
                // Any failure, including access denied on HKLM, is only logged. Counters reset
                // before the failure stay at zero.
                logger?.LogError("Error not able to access/update the acquisition queue count" + exception);
            }
        }

        public bool RetrieveSaveSequenceWithValidationErrorsOnFromRegistry()
        {
            RegistryDataIo regdata = null;
            string data = "0";
            try
            {
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\Save Sequence", false);
                if (regdata.IsOpened)
                {
                    data = regdata.ReadString("SaveWithValidationErrorsOn");
                }
            }
            finally
            {
                regdata?.Dispose();
            }
            // ErrorsOnState, "1", is the only value that turns this on. Missing or any other text
            // reads as off.
            return data == ErrorsOnState;
        }

        public void WriteSaveSequenceWithValidationErrorsOnToRegistry(bool value)
        {
            RegistryDataIo regdata = null;

            try
            {
                // Errors are logged with the full stack trace and swallowed, so the caller cannot
                // tell whether the setting was saved.
                regdata = new RegistryDataIo(TopLevelRegistryKey.CurrentUser, @"Home Page\Configuration\Save Sequence", true);
                if (regdata.IsOpened)
                {
                    // Stored as the text "1" or "0" so it stays symmetric with the string
                    // comparison on read.
                    regdata.WriteString("SaveWithValidationErrorsOn", value ? ErrorsOnState : ErrorsOffState);
                }
            }
            catch (Exception exception)
            {
                _logger.LogError($"WriteSaveSequenceValidationErrorsOnToRegistry cannot complete - {exception.ToMessageAndCompleteStacktrace()}");
            }
            finally
            {
                regdata?.Dispose();
            }
        }
        #endregion
    }
}
