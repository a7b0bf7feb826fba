/*
 * Lets the hosted web page open dialogs through the host. The constructor registers the instance
 * as the script object "dialogService", async or sync as the caller chooses. Browse results come
 * from delegates the host installs with the Set methods. Folder and path choices come from events
 * whose handlers write into a fresh SaveLocationFolderArgs, which the getter then reads back.
 */
using System;
using System.Windows;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.BrowserSupport;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Services.XcalService
{
    internal class DialogServicesProxy
    {
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// Installed by the host after construction; until then the matching getter returns null.
        /// </summary>
        private Func<string> _openExperimentFileBrowse;
        private Func<string> _openExperimentPathBrowse;
        private Func<string> _saveAsExperimentFileBrowse;
        private Func<string> _fileFromBrowseDialog;

        public event EventHandler<SaveLocationFolderArgs> GetSaveLocationFolderPath;
        public event EventHandler<SaveLocationFolderArgs> GetMethodFilePath;
        public event EventHandler<SaveLocationFolderArgs> GetUploadFilePath;

        public DialogServicesProxy(IBrowserService browser, IMessageBoxService messageBoxService, bool asynch)
        {
            if (asynch)
            {
                browser.RegisterAsyncJsObject("dialogService", this);
            }
            else
            {
                browser.RegisterJsObject("dialogService", this);
            }
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Always shown with the application title, an OK button and the exclamation icon.
        /// </summary>
        public void ShowMessageBox(string message)
        {
            _messageBoxService.Show(message, AppStrings.ApplicationTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void SetSaveAsExperimentFileBrowse(Func<string> saveAsExperimentFileBrowse)
        {
            _saveAsExperimentFileBrowse = saveAsExperimentFileBrowse;
        }

        public void SetOpenExperimentFileBrowse(Func<string> openExperimentFileBrowse)
        {
            _openExperimentFileBrowse = openExperimentFileBrowse;
        }

        public void SetOpenExperimentPathBrowse(Func<string> openExperimentPathBrowse)
        {
            _openExperimentPathBrowse = openExperimentPathBrowse;
        }

        public void SetFileFromBrowseDialog(Func<string> fileFromBrowseDialog)
        {
            _fileFromBrowseDialog = fileFromBrowseDialog;
        }
        
        public string GetOpenExperimentFileBrowse()
        {
            return _openExperimentFileBrowse?.Invoke();
        }

        public string GetOpenExperimentPathBrowse()
        {
            return _openExperimentPathBrowse?.Invoke();
        }

        public string GetFileFromBrowseDialog()
        {
            return _fileFromBrowseDialog?.Invoke();
        }
        
        public string SaveAsAcquireXExperiment()
        {
            // A missing delegate, a null result and an empty result all come back as an empty
            // string, never null.
            var fullFileName = _saveAsExperimentFileBrowse?.Invoke();
            if (!string.IsNullOrEmpty(fullFileName))
            {
                return fullFileName;
            }
            return string.Empty;
        }

        /// <summary>
        /// The event is raised synchronously, so a handler must set FolderName before it returns.
        /// With no subscriber the result is null; with several subscribers the last write wins.
        /// </summary>
        public string GetFolderPathSaveExperiment()
        {
            var args = new SaveLocationFolderArgs();
            GetSaveLocationFolderPath?.Invoke(this, args);
            return args.FolderName;
        }

        /// <summary>
        /// Returns the FullPath set by a GetMethodFilePath handler, or null when nobody handles the
        /// event.
        /// </summary>
        public string GetMethodFilePathSelect()
        {
            var args = new SaveLocationFolderArgs();
            GetMethodFilePath?.Invoke(this, args);
            return args.FullPath;
        }

        /// <summary>
        /// Returns the FullPathArray a handler filled in, or null when none did.
        /// </summary>
        public string[] GetUploadFilePathSelect()
        {
            var args = new SaveLocationFolderArgs();
            GetUploadFilePath?.Invoke(this, args);
            return args.FullPathArray;
        }
    }
}
