using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.Framework.Module;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.ViewModels.Main;
using BrimerelFisher.Xcalibur.HomePage.Views.Main;
using BrimerelFisher.Xcalibur.InstrumentControlHost;
using BrimerelFisher.Xcalibur.AppLibManager;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.ImplAcquireX;
using BrimerelFisher.Xcalibur.Service.ImplAuditing;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Service.Contract.Application;
using BrimerelFisher.Xcalibur.MethodManagement.Parts;

namespace BrimerelFisher.Xcalibur.HomePage
{
    /// <summary>
    /// Bootstrapper for the application. Use the <see cref="Bootstrapper.Run"/> method to start and run the application.
    /// </summary>
    /// <remarks>
    /// Taken from here: http://go.microsoft.com/fwlink/?LinkID=288718 
    /// </remarks>
    [ExcludeFromCodeCoverage]
    internal class Bootstrapper : DisposableObject
    {
        private CompositionContainer _container;

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Allows for the application to be started with test objects. Manual composition is only required
        /// for testing purposes.
        /// </summary>
        /// <param name="appStartArgs">The application start arguments.</param>
        /// <param name="applicationController">The application controller to be used in a test scenario.</param>
        public void Run(string[] appStartArgs, IApplicationController applicationController)
        {
            StartApplication(appStartArgs, applicationController);
        }

        /// <summary>
        /// Initialize the composition container and dependencies for the application.
        /// </summary>
        public void Initialize()
        {
            // The container must exist before any other method runs. GetLogger returns null until
            // then, and Authorized and StartApplication dereference the container directly.
            var composablePartCatalog = CreateComposablePartCatalog();
            _container = CreateCompositionContainer(composablePartCatalog);

            var logger = GetLogger();
            logger?.LogInformation("Xcalibur starting");
        }

        /// <summary>
        /// Handle Xcalibur authorization
        /// </summary>
        public void Authorized(IAccessPermissionCheck accessPermissionCheck, IAuditTrailManager auditTrailManager)
        {
            // The permission check and audit trail manager are added as exported values. Parts
            // composed afterwards can then import them, so this has to happen before
            // StartApplication resolves anything.
            _container.ComposeExportedValue(accessPermissionCheck);
            _container.ComposeExportedValue(auditTrailManager);
        }

        /// <summary>
        /// Gets Xcalibur logger
        /// </summary>
        /// <returns>The Logger instance</returns>
        public ILogger GetLogger()
        {
            // Returns null both before Initialize and when no ILogger export exists, so callers
            // use the null-conditional operator.
            return _container?.GetExportedValueOrDefault<ILogger>();
        }

        /// <summary>
        /// Gets the security service that the composed parts share
        /// </summary>
        public ISecurityCheckProvider GetSecurityCheckProvider()
        {
            return _container.GetExportedValue<ISecurityCheckProvider>();
        }

        /// <summary>
        /// Cleans up and shuts down the bootstrapper
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The shutdown message is logged through the container before it is disposed.
            // Reversing these two steps would ask a disposed container for the logger.
            base.Dispose(disposing);
            if (_container != null)
            {
                var logger = GetLogger();
                logger?.LogInformation("Xcalibur shutdown");
                _container.Dispose();
            }
        }

        /// <summary>
        /// Establishes the catalog of assemblies in which part composition occurs.
        /// </summary>
        private ComposablePartCatalog CreateComposablePartCatalog()
        {
            // Only exports from these assemblies can be composed. A part in an assembly not listed
            // here is never discovered, and an import of it fails when resolved.
            return new AggregateCatalog(
                // Add any assemblies to this parts catalog to provide dependency injection services
                new AssemblyCatalog(Assembly.GetExecutingAssembly()),
                new AssemblyCatalog(typeof(IItemPropertyValueChanged).Assembly),
                new AssemblyCatalog(typeof(InstrumentControlPlugin).Assembly),
                // And all our assemblie parts
                new AssemblyCatalog(typeof(IAppLibManager).Assembly),
                new AssemblyCatalog(typeof(ImplAcquisitionSink).Assembly),
                new AssemblyCatalog(typeof(ImplAcquireXSink).Assembly),
                new AssemblyCatalog(typeof(ImplAuditingSink).Assembly),
                new AssemblyCatalog(typeof(SequenceEditorViewModel).Assembly),
                new AssemblyCatalog(typeof(MethodManagementModule).Assembly)
                );
        }

        /// <summary>
        /// Instantiates the bootstrapper composition container.
        /// </summary>
        private CompositionContainer CreateCompositionContainer(ComposablePartCatalog catalog)
        {
            // Thread-safe mode is enabled because exports may be resolved from more than one
            // thread, for example from the browser callbacks.
            return new CompositionContainer(catalog, isThreadSafe:true);
        }

        /// <summary>
        /// Displays the startup/loading window and executes the various startup dependencies.
        /// </summary>
        private void StartApplication(string[] appStartArgs, IApplicationController applicationController)
        {
            // IsStarted is set before any composition runs, so it is already true even if a later
            // step throws.
            IsStarted = true;
            var container = _container;


            // A supplied controller is exported before ConfigureServices. Modules and parts
            // resolved during configuration then get this instance instead of the one the catalog
            // would create.
            if (applicationController != null)
            {
                container.ComposeExportedValue(applicationController);
            }

            ConfigureServices(container);

            // A caller-supplied controller marks the run as a test, which later suppresses showing
            // the main window.
            var unitTest = false;
            if (applicationController is null)
            {
                applicationController = container.GetExportedValue<IApplicationController>();
            }
            else
            {
                unitTest = true;
            }

            applicationController.ApplicationStartArgs = appStartArgs;

            // App Init components
            List<IApplicationInit> initComponents =container.GetExports<IApplicationInit, IApplicationInitAttribute>()
                                     .OrderBy(i => i.Metadata.InitOrder)
                                     .Select(e => e.Value)
                                     .ToList();

            // The main window is shown only through the controller's callback, so when it appears
            // is decided by the controller after the init components.
            applicationController.Initialize(() => ShowMainWindow(container, unitTest), initComponents);
        }

        /// <summary>
        /// Configures other services, which are used by modules
        /// </summary>
        private void ConfigureServices(CompositionContainer container)
        {
            // The view model factory is exported before modules load, so module Load calls can
            // already import IViewModelFactory.
            var viewModelFactory = new ViewModelFactory(container);
            container.ComposeExportedValue<IViewModelFactory>(viewModelFactory);

            // View metadata is loaded only after all modules have loaded, so that it can see
            // everything the modules added.
            ConfigureModules(container);
            container.GetExportedValue<IViewMetaDataService>().LoadMetaData(container);
        }

        /// <summary>
        /// Loads the modules.
        /// </summary>
        private void ConfigureModules(CompositionContainer container)
        {
            var modules = container.GetExportedValues<IModule>();

            foreach (var module in modules)
            {
                module.Load();
            }
        }

        /// <summary>
        /// The view model is created and OnStartUp is called even in a unit test; only the window
        /// display and the shutdown wiring are skipped.
        /// </summary>
        private void ShowMainWindow(CompositionContainer container, bool unitTest)
        {
            var mainWindowViewModel = container.GetExportedValue<MainWindowViewModel>();
            var mainWindow = new MainWindow { DataContext = mainWindowViewModel };

            // No need to show main window if in unit-test
            if (!unitTest)
            {
                // With OnMainWindowClose, closing this window ends the application. It must be
                // assigned as MainWindow for that to apply.
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                Application.Current.MainWindow = mainWindow;
                mainWindow.Show();
            }

            mainWindowViewModel.OnStartUp();
        }
    }
}
