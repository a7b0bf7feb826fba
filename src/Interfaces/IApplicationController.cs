using System.Collections.Generic;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Main;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.Service.Contract.Services;
using System;
using BrimerelFisher.UXLibrary.Common;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces
{
    /// <summary>
    /// Provides method to control the application with Header Region, Footer Region, Menu Region, and Toolbar region.
    /// </summary>
    internal interface IApplicationController : IApplicationControllerBase
    {
        #region Events

        /// <summary>
        /// Raised when Title of app changed.
        /// </summary>
        event EventHandler<string> CurrentApplicationTitleChange;

        /// <summary>
        /// Raised when module command invoked.
        /// </summary>
        event EventHandler<ModuleCommandInvokedArgs> ModuleCommandInvoked;

        /// <summary>
        /// Raised when ShowViewAndExecuteCommand requested.
        /// </summary>
        event EventHandler<ChangeViewCommandArgs> ShowViewAndExecuteCommandRequested;

        /// <summary>
        /// Raised when request to update current view.
        /// </summary>
        event EventHandler<EventArgs> RequestRefreshView;

        /// <summary>
        /// Raised when close application is requested.
        /// </summary>
        event EventHandler<CloseRequestEnum> CloseApplicationRequested;

        #endregion

        #region Properties

        /// <summary>
        /// Application title.
        /// </summary>
        string ApplicationTitle { get; }

        /// <summary>
        /// Current application title.
        /// </summary>
        string CurrentApplicationTitle { get; set; }

        /// <summary>
        /// Application start arguments.
        /// </summary>
        string[] ApplicationStartArgs { get; set; }

        /// <summary>
        /// A list of view metadata. Each entry contains a list of view name and its meta data.
        /// </summary>
        IDictionary<string, IViewMetaDataAttribute> ViewsMetaData { get; }

        /// <summary>
        /// A list of target view factory.
        /// </summary>
        IDictionary<string, Func<ViewModelBase>> ViewFactories { get; }

        /// <summary>
        /// A list of warning states of which a warning will be shown if the state is true.
        /// </summary>
        IDictionary<WarningEnum.WarningState, bool> WarningStates { get; }

        #endregion

        #region Methods

		/// <summary>
		/// Invoked a module command on current view.
		/// </summary>
		/// <param name="moduleName">Module name.</param>
		/// <param name="commandName">Command name.</param>
		/// <param name="parameters">Parameters.</param>
		void InvokeModuleCommand(string moduleName, string commandName, object parameters);

		/// <summary>
		/// Show View by target view name using default interaction config
		/// </summary>
		/// <param name="moduleName">View name</param>
		void ShowView(string moduleName);

        /// <summary>
        /// Show View with arguments
        /// </summary>
        /// <param name="args">Arguments for the operation show view</param>
        void ShowView(ChangeViewCommandArgs args);

        /// <summary>
        /// Raises RequestRefreshView so that the current view updates itself.
        /// </summary>
        void RefreshView();

        /// <summary>
        /// Gathers the details shown in the About box.
        /// </summary>
        AboutBoxInfoModel LoadAboutBoxInfo();

        /// <summary>
        /// Is AcquisitionService Connected
        /// </summary>
        bool IsAcquisitionServiceConnected { get; }

        /// <summary>
        /// Raised when the RequestConnectFinished message sent to main window.
        /// </summary>
        event EventHandler<string> RequestConnectFinishedNotification;

        /// <summary>
        /// Raised when the ShowTrayNameExecuteCommand requested.
        /// </summary>
        event EventHandler<string> ShowTrayNameExecuteCommandRequested;

        /// <summary>
        /// Call to show TrayName dialog
        /// </summary>
        /// <param name="trayName">tray name</param>
        void ShowTrayNameDialog(string trayName);

        /// <summary>
        /// Initiates a connection request.
        /// </summary>
        /// <param name="timeout">Command timeout</param>
        void ConnectToAcquisitionService(TimeSpan timeout);

        /// <summary>
        /// Disconnect AcquisitionService.
        /// </summary>
        void DisconnectFromAcquisitionService();

        /// <summary>
        /// Refresh toolbar and menu.
        /// </summary>
        void RefreshToolbarAndMenu();

        /// <summary>
        /// Initialize of the application.
        /// </summary>
        /// <param name="showWindow">Action to show window.</param>
        /// <param name="initList">List of application initializations.</param>
        void Initialize(Action showWindow, IList<IApplicationInit> initList);

        /// <summary>
        /// Update app menus/toolbars to reflect new permissions
        /// </summary>
        void RaiseApplicationEnabling(bool isEnable);

        /// <summary>
        /// Raises CloseApplicationRequested with the given reason so that listeners can act on or
        /// reject the close.
        /// </summary>
        void RequestCloseApplication(CloseRequestEnum closeRequest);

        #endregion
    }
}
