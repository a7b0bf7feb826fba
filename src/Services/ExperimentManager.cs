/*
 * Submits sequences for acquisition, checks instrument readiness and forwards job control calls to
 * acquisition service clients. Submit chooses between two routes. The legacy route stores the
 * settings in _experimentSettingsModel and hands the sequence to IAcquisitionManager on a worker
 * thread. The Gateshead route builds an experiment and runs a workflow through the experiment
 * client, which returns a job id. Before that route is used, _systemModel (set in InitNonCritical)
 * must allow it, and the sequence's private label 14 must hold extension JSON.
 * DeserializeExtensionInfo checks every "$type" name in that JSON against an allowed set before
 * deserializing it. The constructor creates both service clients through GetClient, and later
 * calls rely on them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using BrimerelFisher.Xcalibur.Framework.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Utilities;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.Service.Contract.Experiment;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using Brimerel.Xcalibur.Common.Models;
using Brimerel.Xcalibur.Common.Models.DeviceSystem.Models;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using Brimerel.Xcalibur.Service.Contracts.Common.Client;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    /// <summary>
    /// The experiment manager.
    /// </summary>
    [Export(typeof(IExperimentManager))]
    [Export(typeof(IApplicationInit))]
    [ApplicationInit(200)]
    internal class ExperimentManager : DisposableObject, IExperimentManager, IApplicationInit
    {
        #region Events

        /// <summary>
        /// The experiment event raised.
        /// </summary>
        public event EventHandler<ExperimentEventArgsBase> ExperimentEventRaised;

        #endregion

        #region Fields

        /// <summary>
        /// The acquisition manager.
        /// </summary>
        private readonly IAcquisitionManager _acquisitionManager;

        /// <summary>
        /// The audit trail manager.
        /// </summary>
        private readonly IAuditTrailManager _auditTrailManager;

        /// <summary>
        /// Used only by CreateSequenceExtensionInfo to build default capabilities for a capability
        /// set.
        /// </summary>
        private readonly ICapabilityManager _capabilityManager;        

        /// <summary>
        /// The windows user logon name.
        /// </summary>
        private readonly string _windowsUserLogonName;

        /// <summary>
        /// Holds the settings of the most recent legacy submission; SubmitLegacy writes it and
        /// SubmitSequenceAsync reads it from a worker thread, so it must be set before that read.
        /// </summary>
        private ExperimentSettingsModel _experimentSettingsModel;

        /// <summary>
        /// The service client.
        /// </summary>
        private IExperimentClient _experimentClient;

        /// <summary>
        /// Created together with the experiment client in InitializeServiceClientAcquireX;
        /// GetCurrentJob and Delete use it, and SetClient does not replace it.
        /// </summary>
        private IJobManagementClient _jobManagementClient;

        /// <summary>
        /// Only needed while no experiment client exists; GetClient uses it on first creation.
        /// </summary>
        private IServiceClientFactory _serviceClientFactory;

        /// <summary>
        /// Null until InitNonCritical runs, and while null every Submit call takes the legacy
        /// route.
        /// </summary>
        private ISystemModel _systemModel;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the clear has shown instrument standby off warning.
        /// </summary>
        public Action ClearHasShownInstrumentStandbyOffWarning { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Initializes a new instance of the <see cref="ExperimentManager"/> class. 
        /// </summary>
        /// <param name="acquisitionManager">
        /// The acquisition manager.
        /// </param>
        /// <param name="auditTrailManager">
        /// The audit trail manager.
        /// </param>
        /// <param name="serviceClientFactory">
        /// The service Client Factory.
        /// </param>
        [ImportingConstructor]
        public ExperimentManager(
            IAcquisitionManager acquisitionManager,
            IAuditTrailManager auditTrailManager,
            ICapabilityManager capabilityManager,
            IServiceClientFactory serviceClientFactory)
        {
            _acquisitionManager = acquisitionManager;
            _auditTrailManager = auditTrailManager;
            _serviceClientFactory = serviceClientFactory;
            _capabilityManager = capabilityManager;
            // _experimentClient is still null here, so GetClient always builds both service
            // clients during construction.
            _experimentClient = GetClient();
            // Read once from the process identity and reused in every audit record CreateAuditData
            // builds.
            _windowsUserLogonName = WindowsIdentity.GetCurrent().Name;
        }

        /// <summary>
        /// Swaps the experiment client used by every later call; the previous client is not
        /// disposed here and the job management client stays as it was.
        /// </summary>
        internal void SetClient(IExperimentClient client)
        {
            _experimentClient = client;
        }

        /// <summary>
        /// Only checks sequenceData for null, then returns the audit logging task, whose result is
        /// an empty string when the log entry was committed.
        /// </summary>
        public Task<string> PreSubmit(ISequenceData sequenceData)
        {
            if (sequenceData == null)
            {
                throw new ArgumentNullException("sequenceData", "cannot be NULL");
            }

            // call AuditTrailManager's Log event API to help invalidate cache data if ever a long polling job
            return PreSubmitAsync();
        }

        /// <summary>
        /// Copies each setting into a new AcquisitionSettings one to one; experimentSettingsModel
        /// must be non-null or the property reads throw NullReferenceException.
        /// </summary>
        public AcquisitionSettings CreateAcquireXexperimentSettings(
            ExperimentSettingsModel experimentSettingsModel)
        {
            return new AcquisitionSettings
            {
                AcquisitionDevices = experimentSettingsModel.AcquisitionDevices,
                ConfiguredDeviceList = experimentSettingsModel.ConfiguredDeviceList,
                SystemPowerScheme = experimentSettingsModel.SystemPowerScheme,
                EndRowNumber = experimentSettingsModel.EndRowNumber,
                StartRowNumber = experimentSettingsModel.StartRowNumber,
                IsAutosamplerInUse = experimentSettingsModel.IsAutosamplerInUse,
                NamedInstConfgSelectedIndex = experimentSettingsModel.NamedInstConfgSelectedIndex,
                Priority = experimentSettingsModel.Priority,
                SelectedStartInstrumentName = experimentSettingsModel.SelectedStartInstrumentName,
                ShutdownInstrumentMethod = experimentSettingsModel.ShutdownInstrumentMethod,
                StartupInstrumentMethod = experimentSettingsModel.StartupInstrumentMethod,
                StartWhenReady = experimentSettingsModel.StartWhenReady,
                UserName = experimentSettingsModel.UserName,
            };
        }

        /// <summary>
        /// The validate.
        /// </summary>
        /// <returns>
        /// The error message.
        /// </returns>
        public string Validate()
        {
            string instrumentNameSelected = _acquisitionManager.ActiveNamedInstrumentConfiguration;
            Errors returnErrors = new Errors();
            // A missing or blank active configuration name stops validation before any instrument
            // is queried.
            if (string.IsNullOrWhiteSpace(instrumentNameSelected))
            {
                returnErrors.ErrorMessage = ErrorStrings.RunSequenceMissInstrumentNameError;
            }
            else
            {
                // This branch always overwrites the message, leaving an empty string when all
                // instruments are ready.
                ValidateInstrumentsState(returnErrors);
            }

            return returnErrors.ErrorMessage;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the audit log call on the thread pool so the caller is not blocked; an exception
        /// from the logger surfaces through the awaited task rather than as an error string.
        /// </summary>
        private async Task<string> PreSubmitAsync()
        {
            bool success = false;
            await Task.Run(
                () =>
                {
                    // this is a placeholder to invalidate server data cache
                    success = _auditTrailManager.LogEventRecordAndCommit(
                        AuditTrailStrings.AcqRunSamplesEventName, string.Empty, string.Empty);
                });

            // An empty string signals success, and this matches the convention of the other
            // string-returning submit helpers.
            return success ? string.Empty : AuditTrailStrings.AuditFailureWhileLoggingEvents;
        }

        /// <summary>
        /// The submit sequence.
        /// </summary>
        /// <param name="sequenceData">
        /// The sequence Data.
        /// </param>
        /// <param name="selectedTrayName"></param>
        /// <returns>
        /// The submit sequence.
        /// </returns>
        private async Task<string> SubmitSequenceAsync(ISequenceData sequenceData, string selectedTrayName)
        {
            // An empty string means the sequence was accepted; any other value is a message for
            // display. Failures are turned into text here instead of being thrown.
            bool success = false;
            try
            {
                await Task.Run(
                    () =>
                    {
                        success = _acquisitionManager.SubmitSequence(_experimentSettingsModel, sequenceData, selectedTrayName);
                    });
                return success ? string.Empty : ErrorStrings.RunSequenceSubmissionFalseError;
            }
            catch (AggregateException aggregateException)
            {
                // An AggregateException is flattened with ToFlatten so that every inner failure
                // appears in one message under the same heading.
                return "Sequence Submission" + Environment.NewLine + aggregateException.ToFlatten();
            }
            catch (Exception ex)
            {
                return "Sequence Submission" + Environment.NewLine + ex.Message;
            }
        }

        /// <summary>
        /// The submit.
        /// </summary>
        /// <param name="experimentSettingsModel">
        /// The experiment Settings Model.
        /// </param>
        /// <param name="sequenceData"></param>
        /// <param name="selectedTrayName"></param>
        /// <returns>
        /// The submit.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public async Task<Tuple<string, string>> Submit(
            ExperimentSettingsModel experimentSettingsModel,
            ISequenceData sequenceData,
            string selectedTrayName)
        {
            // Item1 of the result is the job id, which is only set on the Gateshead route, and
            // Item2 is the error text, where empty means success.
            if (sequenceData == null)
            {
                throw new ArgumentNullException("sequenceData", "cannot be NULL");
            }

            if (experimentSettingsModel == null)
            {
                throw new ArgumentNullException("experimentSettingsModel", "cannot be NULL");
            }

            // check if seq data extension contains capabilities and if gateshead config is valid
            //  otherwise fall back to the legacy submission path
            if (_systemModel?.GatesheadConfiguration != null
                && (_systemModel.GatesheadConfiguration.IsFullGatesheadConfiguration
                    || _systemModel.GatesheadConfiguration.GatesheadConfigurationType == GhConfigurationType.GhTrial)
                && IsGateHeadSubmission(sequenceData))
            {
                // Example: a full or trial Gateshead configuration with label 14 holding
                // capabilities that include ExtraColumns comes here. Malformed label JSON makes
                // IsGateHeadSubmission throw, and that exception leaves Submit, because no catch
                // surrounds it.
                return await SubmitGateshead(experimentSettingsModel, sequenceData, selectedTrayName);
            }

            // Used for every other case, including calls made before InitNonCritical has supplied
            // a system model.
            return await SubmitLegacy(experimentSettingsModel, sequenceData, selectedTrayName);
        }

        private async Task<Tuple<string, string>> SubmitLegacy(
            ExperimentSettingsModel experimentSettingsModel,
            ISequenceData sequenceData,
            string selectedTrayName)
        {
            // Must happen before SubmitSequenceAsync, which reads this field instead of taking the
            // settings as a parameter.
            _experimentSettingsModel = experimentSettingsModel;

            if (sequenceData == null)
            {
                throw new ArgumentNullException("sequenceData", "cannot be NULL");
            }

            // Reset the flag for new sequence
            ClearHasShownInstrumentStandbyOffWarning?.Invoke();

            // The legacy route produces no job id, so Item1 is always null here.
            return new Tuple<string, string>(null, await SubmitSequenceAsync(sequenceData, selectedTrayName));
        }

        /// <summary>
        /// Public and callable without the configuration check in Submit; every exception,
        /// including one from null arguments, comes back as Item2 rather than being thrown.
        /// </summary>
        public async Task<Tuple<string, string>> SubmitGateshead(
            ExperimentSettingsModel experimentSettingsModel,
            ISequenceData sequenceData,
            string selectedTrayName)
        {
            try
            {
                string jobId = null;
                // Converts the 1-based start row to 0-based, clamped at 0. Example: StartRowNumber
                // 3 and EndRowNumber 10 give startRow 2 and endRow Min(10, 8) = 8, the number of
                // rows from 3 to 10. A StartRowNumber of 0 gives startRow 0 and endRow equal to
                // EndRowNumber.
                var startRow = Math.Max(0, experimentSettingsModel.StartRowNumber - 1);
                var endRow = Math.Min(experimentSettingsModel.EndRowNumber,
                    experimentSettingsModel.EndRowNumber - startRow);

                var experiment = sequenceData.ToExperiment(startRow, endRow);
                experiment.Settings = experimentSettingsModel.ToAcquisitionSettings();
                experiment.SelectedTrayName = selectedTrayName;
                // ConfigureAwait(false) means the tuple below may be built off the caller's
                // synchronization context.
                jobId = await SubmitExperiment(experiment).ConfigureAwait(false);

                // A null or blank job id maps to the generic submission error. This also covers an
                // experiment with no injections, for which SubmitExperiment returns null.
                return !string.IsNullOrWhiteSpace(jobId)
                    ? new Tuple<string, string>(jobId, string.Empty)
                    : new Tuple<string, string>(null, ErrorStrings.RunSequenceSubmissionFalseError);
            }
            catch (AggregateException aggregateException)
            {
                return new Tuple<string, string>(null,
                    "Sequence Submission" + Environment.NewLine + aggregateException.ToFlatten());
            }
            catch (Exception ex)
            {
                // Unlike the AggregateException branch, this returns the bare message without the
                // "Sequence Submission" heading.
                return new Tuple<string, string>(null, ex.Message);
            }
        }

        /// <summary>
        /// Creates both clients from the factory; GetClient is the only caller, so this runs only
        /// while _experimentClient is null.
        /// </summary>
        private IExperimentClient InitializeServiceClientAcquireX()
        {
            var experimentClient = _serviceClientFactory.GetExperimentClient();
            _jobManagementClient = _serviceClientFactory.GetJobManagementClient();
            return experimentClient;
        }

        /// <summary>
        /// Re-raises the event with this manager as the sender, so subscribers see the manager
        /// rather than the client.
        /// </summary>
        private void OnExperimentEventRaised(object sender, ExperimentEventArgsBase e)
        {
            ExperimentEventRaised?.Invoke(this, e);
        }

        /// <summary>
        /// Builds the not-ready report, or an empty string when AreInstrumentsReady returns true.
        /// Otherwise one "Description - Status" line is written per device, then the general info
        /// error, then the busy error if any device is Busy or DirectControl, and last the broken
        /// or not-ready line.
        /// </summary>
        private void ValidateInstrumentsState(Errors errors)
        {
            bool isInstrumentBusy = false;
            bool isInstrumentInError = false;
            var instrumentStateInfo = new StringBuilder();

            DeviceDetailStatus[] instrumentStatusInfos;
            if (!_acquisitionManager.AreInstrumentsReady(out instrumentStatusInfos))
            {
                try
                {
                    foreach (var instrumentStatusInfo in instrumentStatusInfos)
                    {
                        var stateDescription = instrumentStatusInfo.Status;
                        instrumentStateInfo.AppendLine(instrumentStatusInfo.Description + " - " + stateDescription);
                        // Statuses are compared against the localized state strings, so only exact
                        // text matches count as busy or error.
                        if (stateDescription == DeviceAndRunStateInfoStrings.Busy
                            || stateDescription == DeviceAndRunStateInfoStrings.DirectControl)
                        {
                            isInstrumentBusy = true;
                        }
                        else if (stateDescription == DeviceAndRunStateInfoStrings.Error)
                        {
                            isInstrumentInError = true;
                        }
                    }

                    instrumentStateInfo.AppendLine("\n" + ErrorStrings.InstrumentInfoError);

                    if (isInstrumentBusy)
                    {
                        instrumentStateInfo.AppendLine("\n" + ErrorStrings.InstrumentIsBusyError);
                    }

                    // Error takes precedence: if one device reports Error and another is merely
                    // idle, the broken message is used and the not-ready one is left out.
                    instrumentStateInfo.AppendLine(
                        isInstrumentInError
                            ? "\n" + ErrorStrings.InstrumentIsBrokenError + "\n"
                            : "\n" + ErrorStrings.InstrumentIsNotReadyError + "\n");
                }
                catch (Exception ex)
                {
                    // A failure while reading the statuses, such as a null array, appends the
                    // exception text after any lines already gathered, so the message is still
                    // non-empty.
                    instrumentStateInfo.AppendLine("\nInstruments State exception -" + ex.Message + "\n");
                }
            }

            // Replaces whatever message the Errors object held before.
            errors.ErrorMessage = instrumentStateInfo.ToString();
        }

        #region AcquireX Service APIs
        public Task<AcqXExperiment> GetCurrentExperiment()
        {
            return _experimentClient.GetCurrentExperiment();
        }

        public async Task<string> GetCurrentJob()
        {
            // Returns the first current job id, or null when the service reports none.
            var currentJobs = await _jobManagementClient.GetCurrentJobs();
            return currentJobs.FirstOrDefault();
        }

        public Task<ExperimentRunStatusEventArgs> GetCurrentRunStatus()
        {
            return _experimentClient.GetCurrentRunStatus();
        }

        public Task<AcqXExperiment> GetExperimentByJobId(string jobId)
        {
            return _experimentClient.GetExperimentByJobId(jobId);
        }

        /// <summary>
        /// Returns the job id from RunWorkflow, or null when the experiment has no injections, in
        /// which case neither the service nor the warning reset is reached. Settings must be
        /// non-null because its UserName feeds the audit data.
        /// </summary>
        public async Task<string> SubmitExperiment(IExperiment experiment)
        {
            var experimentSettings = experiment.Settings;
            if (experiment.Injections.Count <= 0)
            {
                return null;
            }

            experiment.AuditData = this.CreateAuditData(experimentSettings.UserName);

            var runType = "CommonWorkflow";
            // AcqXExperiment instances get an open bracket and the "CommonWorkflow" run type;
            // every other experiment keeps its bracket and runs "StandardWorkflow".
            if (experiment is AcqXExperiment)
            {
                experiment.Bracket = BrimerelFisher.CommonCore.Data.Business.BracketType.Open;
            }
            else
            {
                runType = "StandardWorkflow";
            }

            // Reset the flag for new sequence
            ClearHasShownInstrumentStandbyOffWarning?.Invoke();

            return await _experimentClient.RunWorkflow(runType, experiment).ConfigureAwait(false);
        }

        public async Task<bool> Delete(string jobId)
        {
            return await _jobManagementClient.Delete(jobId).ConfigureAwait(false);
        }

        /// <summary>
        /// CapabilityTypes.None yields null rather than an empty extension info.
        /// </summary>
        public SequenceExtensionInfo CreateSequenceExtensionInfo(CapabilityTypes capabilitySet)
        {
            if (capabilitySet == CapabilityTypes.None)
            {
                return null;
            }
            // Defaults come from the capability manager; BuildExtraColumns then merges the extra
            // columns into them in place before they are wrapped.
            var capabilities = _capabilityManager.CreateCapabilitiesDefaults(capabilitySet);
            BuildExtraColumns(capabilities);
            return new SequenceExtensionInfo()
            {
                Capabilities = capabilities
            };
        }

        /// <summary>
        /// When an ExtraColumns capability is present, it gathers the DefaultExtraColumns of every
        /// other capability that implements ISupportExtraColumns into it. Each column is keyed as
        /// "Owner_Name", so a column named Flow owned by Pump is stored as "Pump_Flow". Without
        /// that capability nothing changes.
        /// </summary>
        private void BuildExtraColumns(IDictionary<CapabilityTypes, BaseCapability> capabilities)
        {
            if (capabilities.ContainsKey(CapabilityTypes.ExtraColumns))
            {
                // The cast throws InvalidCastException if the entry under ExtraColumns is not an
                // ExtraColumnsCapability.
                var extraColumnsCapability = (ExtraColumnsCapability)capabilities[CapabilityTypes.ExtraColumns];
                foreach (var capabilityType in capabilities.Keys)
                {
                    if (capabilityType == CapabilityTypes.ExtraColumns)
                    {
                        continue;
                    }

                    var entry = capabilities[capabilityType] as ISupportExtraColumns;
                    if (entry == null)
                    {
                        continue;
                    }

                    foreach (var extraColumn in entry.DefaultExtraColumns)
                    {
                        var key = extraColumn.Value.Owner + "_" + extraColumn.Value.Name;
                        extraColumnsCapability.ExtraColumns.Add(key, extraColumn.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Pause, Resume and Stop pass the job id straight to the experiment client and return its
        /// boolean result.
        /// </summary>
        public async Task<bool> Pause(string jobId)
        {
            return await _experimentClient.Pause(jobId).ConfigureAwait(false);
        }

        public async Task<bool> Resume(string jobId)
        {
            return await _experimentClient.Resume(jobId).ConfigureAwait(false);
        }

        public async Task<bool> Stop(string jobId)
        {
            return await _experimentClient.Stop(jobId).ConfigureAwait(false);
        }
        #endregion

        #region IExperimentClient

        /// <summary>
        /// Method to Create/Return Existing instance of <see cref="IExperimentClient"/>.
        /// </summary>
        /// <returns>
        /// <see cref="IExperimentClient"/>.
        /// </returns>
        public IExperimentClient GetClient()
        {
            // Lazily creates the clients once; after that it returns the stored client, which may
            // be one set through SetClient.
            return _experimentClient ?? (_experimentClient = InitializeServiceClientAcquireX());
        }
        #endregion

        /// <summary>
        /// The disposing.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Only the experiment client is disposed here, and only if it implements IDisposable;
            // the job management client is left alone.
            base.Dispose(disposing);
            
            (_experimentClient as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Create Cfr21AuditData object.
        /// </summary>
        /// <param name="userName">
        /// The user Name.
        /// </param>
        /// <returns>
        /// The <see cref="Cfr21AuditData"/>.
        /// </returns>
        private Cfr21AuditData CreateAuditData(string userName)
        {
            // Records the Windows logon captured at construction, the application user name from
            // the settings, the machine, the application and the current dataset, with an empty
            // final argument.
            return new Cfr21AuditData(
                _windowsUserLogonName,
                userName,
                Environment.MachineName,
                AppStrings.ApplicationName,
                _auditTrailManager.DatasetName,
                string.Empty);
        }

        /// <summary>
        /// Returns true when label 14 is blank or its extension info has no capabilities. Returns
        /// false when the parsed info is null or holds at least one capability.
        /// </summary>
        private bool IsStandardSequenceSubmission(ISequenceData sequenceData)
        {
            if (sequenceData == null)
            {
                throw new ArgumentNullException("sequenceData", "ExperimentManager.IsStandardSequenceSubmission - parameter cannot be null");
            }

            // The null-conditional also skips the indexer, so a null Info yields null and the
            // sequence counts as standard.
            var userLabel14 = sequenceData.Info?.UserPrivateLabel[14];
            if (string.IsNullOrWhiteSpace(userLabel14))
            {
                return true;
            }

            var extensionInfo = DeserializeExtensionInfo(userLabel14);
            return (extensionInfo != null && extensionInfo.Capabilities == null) || (extensionInfo != null && extensionInfo.Capabilities.Count == 0);
        }

        /// <summary>
        /// Requires label 14 to hold extension info whose capabilities are non-empty and include
        /// ExtraColumns; a blank label is never Gateshead.
        /// </summary>
        private bool IsGateHeadSubmission(ISequenceData sequenceData)
        {
            if (sequenceData == null)
            {
                throw new ArgumentNullException("sequenceData", "ExperimentManager.IsStandardSequenceSubmission - parameter cannot be null");
            }

            var userLabel14 = sequenceData.Info?.UserPrivateLabel[14];
            if (string.IsNullOrWhiteSpace(userLabel14))
            {
                return false;
            }

            var extensionInfo = DeserializeExtensionInfo(userLabel14);
            return (extensionInfo?.Capabilities != null)
                   && (extensionInfo.Capabilities.Count > 0)
                   && (extensionInfo.Capabilities.ContainsKey(CapabilityTypes.ExtraColumns));
        }

        /// <summary>
        /// Validates before deserializing. The first pass walks every JSON property named "$type",
        /// requires a string value, and binds that value with the default binder. The type it binds
        /// to must pass IsPermittedExtensionType. Only after every "$type" passes is the JSON
        /// deserialized with type name handling. Parsing fails with an exception when the text is
        /// not a JSON object.
        /// </summary>
        private static SequenceExtensionInfo DeserializeExtensionInfo(string json)
        {
            var binder = new Newtonsoft.Json.Serialization.DefaultSerializationBinder();
            foreach (var property in Newtonsoft.Json.Linq.JObject.Parse(json).Descendants().OfType<Newtonsoft.Json.Linq.JProperty>())
            {
                if (property.Name != "$type")
                {
                    continue;
                }

                if (property.Value.Type != Newtonsoft.Json.Linq.JTokenType.String)
                {
                    throw new Newtonsoft.Json.JsonSerializationException("Invalid type name in sequence extension data.");
                }

                var fullName = (string)property.Value;
                int depth = 0;
                int split = -1;
                // Splits at the first comma outside square brackets. Example:
                // "System.Collections.Generic.List`1[[System.String, mscorlib]], mscorlib" skips
                // the comma inside the brackets at depth 2. It splits at the comma after "]]",
                // giving the type "System.Collections.Generic.List`1[[System.String, mscorlib]]"
                // and the assembly "mscorlib".
                for (int i = 0; i < fullName.Length && split < 0; i++)
                {
                    switch (fullName[i])
                    {
                        case '[':
                            depth++;
                            break;
                        case ']':
                            depth--;
                            break;
                        case ',':
                            if (depth == 0)
                            {
                                split = i;
                            }

                            break;
                    }
                }

                // Without a top-level comma, the whole string is the type name and the assembly
                // name is null.
                var typeName = split < 0 ? fullName.Trim() : fullName.Substring(0, split).Trim();
                var assemblyName = split < 0 ? null : fullName.Substring(split + 1).Trim();
                var type = binder.BindToType(assemblyName, typeName);
                // A type that fails to bind to a non-null result is rejected here too, because
                // IsPermittedExtensionType returns false for null.
                if (!IsPermittedExtensionType(type))
                {
                    throw new Newtonsoft.Json.JsonSerializationException(
                        "Type '" + fullName + "' is not permitted in sequence extension data.");
                }
            }

            // TypeNameHandling.Objects makes the serializer honour "$type" on objects, and each
            // such name has already passed the check above.
            var jsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings
            {
                TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Objects
            };

            return Newtonsoft.Json.JsonConvert.DeserializeObject<SequenceExtensionInfo>(json, jsonSerializerSettings);
        }

        /// <summary>
        /// Checks a type recursively. Arrays are judged by their element type. Generic types need
        /// Nullable, a System.Collections.Generic definition or a definition from one of the two
        /// model assemblies, and every type argument must pass as well. Any other type must be
        /// primitive, an enum, string, object, or come from those assemblies. Example:
        /// Dictionary&lt;string, BaseCapability&gt; passes, while List&lt;System.IO.FileInfo&gt;
        /// fails on its argument.
        /// </summary>
        private static bool IsPermittedExtensionType(Type type)
        {
            if (type == null)
            {
                return false;
            }

            if (type.IsArray)
            {
                return IsPermittedExtensionType(type.GetElementType());
            }

            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                bool definitionPermitted = definition == typeof(Nullable<>)
                    || definition.Namespace == "System.Collections.Generic"
                    || definition.Assembly == typeof(BaseCapability).Assembly
                    || definition.Assembly == typeof(SequenceExtensionInfo).Assembly;
                return definitionPermitted && type.GetGenericArguments().All(IsPermittedExtensionType);
            }

            return type.IsPrimitive
                   || type.IsEnum
                   || type == typeof(string)
                   || type == typeof(object)
                   || type.Assembly == typeof(BaseCapability).Assembly
                   || type.Assembly == typeof(SequenceExtensionInfo).Assembly;
        }
        #endregion

        /// <inheritdoc />
        public void InitCritical(ISystemModel model)
        {
            // nothing to do 
        }

        /// <inheritdoc />
        public Task InitNonCritical(ISystemModel model)
        {
            // Stores the model that Submit checks for the Gateshead configuration; until this
            // runs, submissions use the legacy route.
            _systemModel = model;
            return Task.CompletedTask;
        }
    }
}
