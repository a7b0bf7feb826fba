/*
 * Bridges a browser-hosted page and the host application in both directions. The constructor
 * registers the instance with the browser as acquireX, so page script can call its public methods.
 * Many of those methods forward to delegates that the host installs through matching Set methods,
 * or raise events whose handlers supply the answer. The async methods go the other way: they call
 * window functions in the page with camelCase JSON and throw when the page reports failure.
 * Delegates start out null; some methods then return null or an empty value, while the rest invoke
 * their delegate directly and need the matching Set call first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Events;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.BrowserSupport;

namespace BrimerelFisher.Xcalibur.HomePage.Services.XcalService
{
    internal class AcquireXExchangeProxy : IDisposable
    {
        /// <summary>
        /// This browser both receives the registration in the constructor and runs every script
        /// call made here.
        /// </summary>
        private readonly IBrowserService _browser;
        /// <summary>
        /// Set and read only by Dispose, so a second Dispose returns at once; no other member
        /// checks it.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Each host callback is filled only by its Set method and is null until then. Callbacks
        /// called through ?.Invoke give null when unset; the others are called directly and throw
        /// NullReferenceException when unset.
        /// </summary>
        private Func<double> _getInjectionDefaultVolumeFromAutoSampler;
        private Func<double> _getInjectionLowVolumeFromAutoSampler;
        private Func<double> _getInjectionHighVolumeFromAutoSampler;
        private Func<string> _getFirstVialPosition;
        private Func<Task<AcquireXSubmissionSettings>> _getAcquireXSubmissionSettings;
        private Func<string, bool> _validateVial;
        private Func<string, string> _openInstMethodEditor;
        private Func<string, bool> _isGlobalAutoMsEnabled;
        private Func<string, bool, bool, bool, bool> _isMethodValid;
        private Func<string[]> _getPreferedIonsList;
        private Func<AcqXExperiment> _getCurrentExperiment;
        private Func<InjectionErrorEventArgs> _getLastError;
        private Action<string> _logError;
        private Func<string, string> _save;
        private Func<string[]> _getMruSldxList;
        private Func<string, bool> _getPycoAlgoStatus;
        private Func<string, string> _openExperimentFile;
        private Func<string, string> _getExperimentType;
        private Func<Tuple<string[], string[]>> _getExperimentTemplate;
        private Action<string, string> _submit;
        private Action<string, string> _launchAction;
        private Action _changeInstrumentsHelpCommandExecute;
        private Action _autoMsHelpCommandExecute;
        private Func<double, string, bool> _isExclusionWindowValid;
        private Func<string, string, string> _exportToCsv;
        private Func<string, string> _importFromCsv;
        private Func<string, bool> _validateXsldData;
        private Func<string> _getLatestExperimentSchemaVersion;
        private Func<string> _getGhCardConfiguration;
        private Func<string, string> _getNextVialPosition;

        /// <summary>
        /// These events are raised from page calls with null EventArgs; nothing happens when no
        /// handler is attached.
        /// </summary>
        public event EventHandler SwitchToRoadMapView;
        public event EventHandler SetGridDirty;
        public event EventHandler ClearGridDirty;
        /// <summary>
        /// These two are request events: handlers fill in the SaveLocationFolderArgs they receive,
        /// and the caller reads the answer back from it.
        /// </summary>
        public event EventHandler<SaveLocationFolderArgs> GetSaveLocationFolderPath;
        public event EventHandler<SaveLocationFolderArgs> GetMethodFilePath;

        /// <summary>
        /// browser must not be null. Registration happens before any Set method can run, so the
        /// page can reach methods whose delegates are still null.
        /// </summary>
        public AcquireXExchangeProxy(IBrowserService browser)
        {
            _browser = browser;
            _browser.RegisterAsyncJsObject("acquireX", this);
        }
        /// <summary>
        /// A null path skips the script call and returns false. Otherwise the path is escaped for
        /// backslashes and the result is the response's Success flag.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public async Task<bool> OpenExperiment(string filepath)
        {
            JavascriptResponse r = null;

            if (filepath != null)
            {
                r = await _browser.EvaluateScriptAsync("window.openExperimentFile", EncodeStringForJavaScript(filepath));
            }

            return r != null && r.Success;
        }
        /// <summary>
        /// Returns the value window.save gives back, which must be a boxed bool; any other value,
        /// including null, makes the cast throw. Success is not checked here.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public async Task<bool> Save()
        {
            JavascriptResponse r = await _browser.EvaluateScriptAsync("window.save");

            return (bool)r.Result;
        }
        /// <summary>
        /// A null experiment sends the literal [] rather than JSON null. This method returns true
        /// or throws; it never returns false.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public async Task<bool> SetCurrentExperiment(AcqXExperiment experiment)
        {
            JavascriptResponse r;

            if (experiment != null)
            {
                var serializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
                string experimentJson = JsonConvert.SerializeObject(experiment, serializerSettings);
                r = await _browser.EvaluateScriptAsync("window.setExperiment", EncodeStringForJavaScript(experimentJson));
            }
            else
            {
                r = await _browser.EvaluateScriptAsync("window.setExperiment", "[]");
            }
            if (r.Success == false)
            {
                throw new Exception("SetExperiment failed : " + r.Message);
            }

            return true;
        }
        /// <summary>
        /// Only sets the flag; it does not unregister from the browser or clear any delegate.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
        }
        /// <summary>
        /// The injection notifications share one pattern. They serialize args to camelCase JSON,
        /// double its backslashes, call the named window function, and throw an Exception carrying
        /// the page's message when Success is false.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public async Task<bool> NotifyInjectionStatusChanged(InjectionStatusChangedEventArgs args)
        {
            var serializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            string jsonArgs = JsonConvert.SerializeObject(args, serializerSettings);
            JavascriptResponse r = await _browser.EvaluateScriptAsync("window.onInjectionStatusChanged", EncodeStringForJavaScript(jsonArgs));
            if (r.Success == false)
            {
                throw new Exception("NotifyInjectionStatusChanged failed : " + r.Message);
            }

            return true;
        }

        [ExcludeFromCodeCoverage]
        public async Task<bool> NotifyInjectionFileNameChanged(InjectionFileNameChangedEventArgs args)
        {
            var serializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            string jsonArgs = JsonConvert.SerializeObject(args, serializerSettings);
            JavascriptResponse r = await _browser.EvaluateScriptAsync("window.onInjectionFileNameChanged", EncodeStringForJavaScript(jsonArgs));
            if (r.Success == false)
            {
                throw new Exception("NotifyInjectionFileNameChanged failed : " + r.Message);
            }

            return true;
        }

        [ExcludeFromCodeCoverage]
        public async Task<bool> NotifyInjectionError(InjectionErrorEventArgs args)
        {
            var serializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            string jsonArgs = JsonConvert.SerializeObject(args, serializerSettings);
            JavascriptResponse r = await _browser.EvaluateScriptAsync("window.onInjectionError", EncodeStringForJavaScript(jsonArgs));
            if (r.Success == false)
            {
                throw new Exception("NotifyInjectionError failed : " + r.Message);
            }

            return true;
        }

        /// <summary>
        /// The parameter is the base args type, but Json.NET serializes the runtime object, so
        /// properties of a derived args type are included too.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public async Task<bool> NotifyCurrentInjectionChanged(InjectionEventArgsBase args)
        {
            var serializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            string jsonArgs = JsonConvert.SerializeObject(args, serializerSettings);
            JavascriptResponse r = await _browser.EvaluateScriptAsync("window.onCurrentInjectionChanged", EncodeStringForJavaScript(jsonArgs));
            if (r.Success == false)
            {
                throw new Exception("NotifyCurrentInjectionChanged failed : " + r.Message);
            }

            return true;
        }

        /// <summary>
        /// The job notifications pass jobId as-is, with no JSON or backslash escaping, and put it
        /// in the failure message.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public async Task<bool> NotifyCurrentExperimentStarted(string jobId)
        {
            JavascriptResponse r = await _browser.EvaluateScriptAsync("window.onExperimentStarted", jobId);
            if (r.Success == false)
            {
                throw new Exception("NotifyCurrentExperimentStarted failed, job: " + jobId + ": " + r.Message);
            }

            return true;
        }

        [ExcludeFromCodeCoverage]
        public async Task<bool> NotifyCurrentExperimentEnded(string jobId)
        {
            JavascriptResponse r = await _browser.EvaluateScriptAsync("window.onExperimentEnded", jobId);
            if (r.Success == false)
            {
                throw new Exception("NotifyCurrentExperimentEnded failed, job: " + jobId + ": " + r.Message);
            }

            return true;
        }

        [ExcludeFromCodeCoverage]
        public async Task<bool> NotifyCurrentExperimentAborted(string jobId)
        {
            JavascriptResponse r = await _browser.EvaluateScriptAsync("window.onExperimentAborted", jobId);
            if (r.Success == false)
            {
                throw new Exception("NotifyCurrentExperimentAborted failed, job: " + jobId + ": " + r.Message);
            }

            return true;
        }

        /// <summary>
        /// Unlike the other job notifications, this one sends full JSON; the job id for the failure
        /// message comes from args.JobId.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public async Task<bool> NotifyCurrentExperimentInjectionSkipped(ExperimentInjectionSkippedEventArgs args)
        {
            var serializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            string jsonArgs = JsonConvert.SerializeObject(args, serializerSettings);
            // The JSON is passed through EncodeStringForJavaScript, like the other injection
            // notifications.
            JavascriptResponse r = await _browser.EvaluateScriptAsync("window.onExperimentInjectionSkipped", EncodeStringForJavaScript(jsonArgs));
            if (r.Success == false)
            {
                throw new Exception("NotifyCurrentExperimentInjectionSkipped failed, job: " + args.JobId + ": " + r.Message);
            }

            return true;
        }

        /// <summary>
        /// Forwards page errors to the logger from SetLogError, called without a null check.
        /// </summary>
        public void LogError(string errormsg)
        {
            _logError(errormsg);
        }

        public void GoToRoadMapView()
        {
            SwitchToRoadMapView?.Invoke(this, null);
        }

        public void SetGridDirtyFlag()
        {
            SetGridDirty?.Invoke(this, null);
        }

        public void ClearGridDirtyFlag()
        {
            ClearGridDirty?.Invoke(this, null);
        }

        /// <summary>
        /// Returns null when SetRetrievePreferedIonsList was not called.
        /// </summary>
        public string[] GetPreferedIonList()
        {
            return _getPreferedIonsList?.Invoke();
        }

        /// <summary>
        /// Returns null when SetGetMruSldxList was not called.
        /// </summary>
        public string[] GetMostRecentlyUsedExperiments()
        {
            return _getMruSldxList?.Invoke();
        }

        /// <summary>
        /// Only returns the answer of the delegate set by SetNewAlgoStatus for experimentType;
        /// nothing is selected here.
        /// </summary>
        public bool SelectPycoTemplate(string experimentType)
        {
            return _getPycoAlgoStatus(experimentType);
        }

        /// <summary>
        /// Returns null when SetGetExperimentType was not called.
        /// </summary>
        public string GetExperimentType(string experimentFilePathWithIndex)
        {
            return _getExperimentType?.Invoke(experimentFilePathWithIndex);
        }

        public string GetLatestExperimentSchemaVersion()
        {
            return _getLatestExperimentSchemaVersion();
        }

        /// <summary>
        /// Returns whatever the delegate from SetSave gives for the page's JSON.
        /// </summary>
        public string SaveAcquireXExperiment(string jsonData)
        {
            return _save(jsonData);
        }

        /// <summary>
        /// Looks for .sld files directly in the experiment folder or in its immediate subfolders,
        /// one level deep. For storage D:\Exp and name Run1, D:\Exp\Run1\a.sld or
        /// D:\Exp\Run1\x\b.sld gives true. D:\Exp\Run1\x\y\c.sld alone gives false, and so does a
        /// missing folder.
        /// </summary>
        public bool ExperimentExists(string storageFolder, string experimentName)
        {
            string experimentDir = Path.Combine(storageFolder, experimentName);

            if (Directory.Exists(experimentDir))
            {
                string[] files = Directory.GetFiles(experimentDir, "*.sld");
                // On Windows, a three-letter pattern such as *.sld also matches longer extensions
                // like .sldx, so EndsWith keeps only names that really end in .sld, ignoring case.
                if (files.Any(item => item.EndsWith(".sld", StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }
                string[] dirs = Directory.GetDirectories(experimentDir);
                if (dirs != null && dirs.Length > 0)
                {
                    foreach (string dir in dirs)
                    {
                        string[] filesInDir = Directory.GetFiles(dir, "*.sld");
                        if (filesInDir.Any(item => item.EndsWith(".sld", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only the experiment folder itself is searched for .xsld files; subfolders are not
        /// checked.
        /// </summary>
        public bool CheckIfExperimentTemplateExists(string storageFolder, string experimentName)
        {
            string experimentDir = Path.Combine(storageFolder, experimentName);

            if (Directory.Exists(experimentDir))
            {
                string[] files = Directory.GetFiles(experimentDir, "*.xsld");
                if (files.Any(item => item.EndsWith(".xsld", StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }
            }

            return false;
        }

        public void SetSubmit(Action<string, string> submit)
        {
            _submit = submit;
        }

        /// <summary>
        /// Called directly, so SetSubmit must have run; both JSON strings are passed on unchanged.
        /// </summary>
        public void Submit(string experimentJsonData, string submissionDetailsJsonData)
        {
            _submit(experimentJsonData, submissionDetailsJsonData);
        }

        /// <summary>
        /// Handlers of GetSaveLocationFolderPath write FolderName into args. With no handler, the
        /// args' initial FolderName is returned.
        /// </summary>
        public string GetFolderPathSaveExperiment()
        {
            SaveLocationFolderArgs args = new SaveLocationFolderArgs();
            GetSaveLocationFolderPath?.Invoke(this, args);
            return args.FolderName;
        }

        /// <summary>
        /// Uses the same request pattern through GetMethodFilePath, but returns FullPath.
        /// </summary>
        public string GetMethodFilePathSelect()
        {
            SaveLocationFolderArgs args = new SaveLocationFolderArgs();
            GetMethodFilePath?.Invoke(this, args);
            return args.FullPath;
        }

        public string OpenInstMethodEditor(string method)
        {
            return _openInstMethodEditor(method);
        }

        public bool IsGlobalAutoMsEnabled(string method)
        {
            return _isGlobalAutoMsEnabled(method);
        }

        public bool IsExclusionWindowValid(double value, string method)
        {
            return _isExclusionWindowValid(value, method);
        }

        public bool IsMethodValid(string method, bool needInclusion, bool needExclusion, bool isFragmentInjection)
        {
            return _isMethodValid(method, needInclusion, needExclusion, isFragmentInjection);
        }

        /// <summary>
        /// The vial and injection volume getters call their delegates directly, so each needs its
        /// Set method to have run.
        /// </summary>
        public string GetFirstVialPosition()
        {
            return _getFirstVialPosition();
        }

        public double GetInjectionVolumeDefault()
        {
            return _getInjectionDefaultVolumeFromAutoSampler();
        }

        public double GetInjectionVolumeLowLimit()
        {
            return _getInjectionLowVolumeFromAutoSampler();
        }

        public double GetInjectionVolumeHighLimit()
        {
            return _getInjectionHighVolumeFromAutoSampler();
        }

        /// <summary>
        /// A null experiment from the delegate serializes to the text null.
        /// </summary>
        public string GetCurrentExperiment()
        {
            var serializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            return JsonConvert.SerializeObject(_getCurrentExperiment(), serializerSettings);
        }

        public string GetLastError()
        {
            var serializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            return JsonConvert.SerializeObject(_getLastError(), serializerSettings);
        }

        /// <summary>
        /// Returns an empty string, not JSON, when no settings source was installed; otherwise
        /// awaits the host and serializes its settings in camelCase.
        /// </summary>
        public async Task<string> GetAcquireXSubmissionSettings()
        {
            if (_getAcquireXSubmissionSettings == null)
            {
                return string.Empty;
            }

            var serializerSettings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            var submissionSettings = await _getAcquireXSubmissionSettings();
            return JsonConvert.SerializeObject(submissionSettings, serializerSettings);
        }

        /// <summary>
        /// Returns null when SetOpenExperimentFile was not called.
        /// </summary>
        public string GetOpenExperimentFile(string filePath)
        {
            return _openExperimentFile?.Invoke(filePath);
        }

        public bool ValidateVial(string vial)
        {
            return _validateVial(vial);
        }

        /// <summary>
        /// Checks the file system directly; File.Exists returns false for null, empty or invalid
        /// paths instead of throwing.
        /// </summary>
        public bool FileExists(string file)
        {
            return File.Exists(file);
        }

        public bool ValidateXsldData(string jsonExperiment)
        {
            return _validateXsldData(jsonExperiment);
        }

        public void ChangeInstrumentHelpCommandExecute()
        {
            _changeInstrumentsHelpCommandExecute();
        }

        public void AutoMsHelpCommandExecute()
        {
            _autoMsHelpCommandExecute();
        }

        /// <summary>
        /// Does nothing when no launcher was set.
        /// </summary>
        public void LaunchApplication(string appName, string cmdLine)
        {
            _launchAction?.Invoke(appName, cmdLine);
        }

        /// <summary>
        /// Doubles every backslash, so C:\Data\run.sld becomes C:\\Data\\run.sld; null stays null,
        /// and quotes and other characters are left unchanged.
        /// </summary>
        private static string EncodeStringForJavaScript(string s)
        {
            return s?.Replace("\\", @"\\");
        }

        /// <summary>
        /// Each Set method replaces the previous delegate. Passing null clears it, after which the
        /// matching page call throws or returns its empty value.
        /// </summary>
        public void SetFirstVialPosition(Func<string> getFirstVialPosition)
        {
            _getFirstVialPosition = getFirstVialPosition;
        }

        public void SetInjectionVolumeDefault(Func<double> getDefaultVolume)
        {
            _getInjectionDefaultVolumeFromAutoSampler = getDefaultVolume;
        }

        public void SetInjectionVolumeLowLimit(Func<double> getLowVolume)
        {
            _getInjectionLowVolumeFromAutoSampler = getLowVolume;
        }

        public void SetInjectionVolumeHighLimit(Func<double> getHighVolume)
        {
            _getInjectionHighVolumeFromAutoSampler = getHighVolume;
        }

        public void SetAcquireXSubmissionSettingsFunc(Func<Task<AcquireXSubmissionSettings>> getAcquireXSubmissionSettings)
        {
            _getAcquireXSubmissionSettings = getAcquireXSubmissionSettings;
        }

        public void SetValidateVial(Func<string, bool> validateVial)
        {
            _validateVial = validateVial;
        }

        public void SetopenInstMethodEditor(Func<string, string> openInstMethodEditor)
        {
            _openInstMethodEditor = openInstMethodEditor;
        }

        public void SetIsGlobalAutoMsEnabled(Func<string, bool> isGlobalAutoMsEnabled)
        {
            _isGlobalAutoMsEnabled = isGlobalAutoMsEnabled;
        }

        public void SetIsMethodValid(Func<string, bool, bool, bool, bool> isMethodValid)
        {
            _isMethodValid = isMethodValid;
        }

        public void SetRetrievePreferedIonsList(Func<string[]> getPreferedIonsList)
        {
            _getPreferedIonsList = getPreferedIonsList;
        }

        public void SetLogError(Action<string> logError)
        {
            _logError = logError;
        }

        public void SetSave(Func<string, string> setSave)
        {
            _save = setSave;
        }

        public void SetGetMruSldxList(Func<string[]> getMruSldxList)
        {
            _getMruSldxList = getMruSldxList;
        }

        /// <summary>
        /// Installs the delegate that SelectPycoTemplate calls.
        /// </summary>
        public void SetNewAlgoStatus(Func<string, bool> getPycoAlgoStatus)
        {
            _getPycoAlgoStatus = getPycoAlgoStatus;
        }

        public void SetOpenExperimentFile(Func<string, string> openExperimentFile)
        {
            _openExperimentFile = openExperimentFile;
        }

        public void SetGetExperimentType(Func<string, string> getExperimentType)
        {
            _getExperimentType = getExperimentType;
        }

        public void SetGetCurrentExperiment(Func<AcqXExperiment> getCurrentExperiment)
        {
            _getCurrentExperiment = getCurrentExperiment;
        }

        public void SetGetLastError(Func<InjectionErrorEventArgs> getLastError)
        {
            _getLastError = getLastError;
        }

        public void SetLaunchApplication(Action<string, string> launchAction)
        {
            _launchAction = launchAction;
        }

        public void SetGetLatestExperimentSchemaVersion(Func<string> getLatestExperimentSchemaVersion)
        {
            _getLatestExperimentSchemaVersion = getLatestExperimentSchemaVersion;
        }

        public void SetOpenHelpChangeInstruments(Action changeInstrumentsHelpCommandExecute)
        {
            _changeInstrumentsHelpCommandExecute = changeInstrumentsHelpCommandExecute;
        }

        public void SetOpenHelpSubmitExperiment(Action autoMsHelpCommandExecute)
        {
            _autoMsHelpCommandExecute = autoMsHelpCommandExecute;
        }

        public void SetValidateXsldData(Func<string, bool> validateXSldData)
        {
            _validateXsldData = validateXSldData;
        }

        /// <summary>
        /// Without a template source, this returns two empty arrays instead of null.
        /// </summary>
        public Tuple<string[], string[]> GetExperimentTemplates()
        {
            if (_getExperimentTemplate == null)
            {
                return new Tuple<string[], string[]>(new string[0], new string[0]);
            }
            return _getExperimentTemplate();
        }

        public void SetExperimentTemplatesGetter(Func<Tuple<string[], string[]>> getExperimentTemplate)
        {
            _getExperimentTemplate = getExperimentTemplate;
        }

        public void SetIsExclusionWindowValid(Func<double, string, bool> isExclusionWindowValid)
        {
            _isExclusionWindowValid = isExclusionWindowValid;
        }

        public void SetExportToCsv(Func<string, string, string> exportToCsv)
        {
            _exportToCsv = exportToCsv;
        }

        public void SetImportFromCsv(Func<string, string> importFromCsv)
        {
            _importFromCsv = importFromCsv;
        }

        /// <summary>
        /// Both CSV calls forward to delegates from SetExportToCsv and SetImportFromCsv without a
        /// null check.
        /// </summary>
        public string ExportToCsv(string expName, string jsonData)
        {
            return _exportToCsv(expName, jsonData);
        }

        public string ImportFromCsv(string expType)
        {
            return _importFromCsv(expType);
        }

        /// <summary>
        /// Forwards to the delegate from SetGhCardConfiguration, which must have been set.
        /// </summary>
        public string GetGhCardConfiguration()
        {
            return _getGhCardConfiguration();
        }

        public void SetGhCardConfiguration(Func<string> getGhCardConfiguration)
        {
            _getGhCardConfiguration = getGhCardConfiguration;
        }
        /// <summary>
        /// Asks the host for the vial after prevVial through the delegate from SetNextVialPosition,
        /// called without a null check.
        /// </summary>
        public string GetNextVialPosition(string prevVial)
        {
            return _getNextVialPosition(prevVial);
        }
        public void SetNextVialPosition(Func<string, string> getNextVialPosition)
        {
            _getNextVialPosition = getNextVialPosition;
        }
    }
}
