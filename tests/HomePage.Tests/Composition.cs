using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.Xcalibur.AppLibManager;
using BrimerelFisher.Xcalibur.Framework.UI.Dialog;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Services;
using BrimerelFisher.Xcalibur.InstrumentControlHost;
using BrimerelFisher.Xcalibur.MethodManagement.Parts;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.ImplAcquireX;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using BrimerelFisher.Xcalibur.Service.ImplAuditing;

namespace HomePage.Tests
{
    /// <summary>
    /// Composes the program's parts from the assemblies the Bootstrapper's catalog lists. Mono has
    /// no WPF, so types that cannot load there are left out, and the services whose signatures name
    /// WPF types (message boxes, file dialogs) are composed as null. As at the program's start
    /// (App, Bootstrapper.Authorized), the permission check and the audit trail manager are added as
    /// values; the permission check asks the container's security provider.
    /// </summary>
    internal static class Composition
    {
        public static CompositionContainer Create()
        {
            var assemblies = new[]
            {
                typeof(HomePageConstants).Assembly,
                typeof(IItemPropertyValueChanged).Assembly,
                typeof(InstrumentControlPlugin).Assembly,
                typeof(IAppLibManager).Assembly,
                typeof(ImplAcquisitionSink).Assembly,
                typeof(ImplAcquireXSink).Assembly,
                typeof(ImplAuditingSink).Assembly,
                typeof(SequenceEditorViewModel).Assembly,
                typeof(MethodManagementModule).Assembly
            };
            var types = assemblies.SelectMany(LoadableTypes).Where(t => t != typeof(WpfServiceExports));
            var container = new CompositionContainer(new TypeCatalog(types), true);
            container.ComposeExportedValue<IViewModelFactory>(new ViewModelFactory(container));
            container.ComposeExportedValue<IMessageBoxService>(null);
            container.ComposeExportedValue<IFileSystemDialogService>(null);
            container.ComposeExportedValue<IAccessPermissionCheck>(new AccessPermissionCheck(container.GetExportedValue<ISecurityCheckProvider>()));
            container.ComposeExportedValue<IAuditTrailManager>(new AuditTrailManager());
            return container;
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            return types.Where(CanReflect).ToArray();
        }

        /// <summary>
        /// False for a type that MEF cannot read under Mono because its members name WPF types
        /// (e.g. a method taking a message box type, or a lambda's cached delegate of a WPF type).
        /// </summary>
        private static bool CanReflect(Type type)
        {
            try
            {
                return new TypeCatalog(type).Parts.Sum(p => p.ExportDefinitions.Count() + p.ImportDefinitions.Count()) >= 0;
            }
            catch (Exception e) when (e is TypeLoadException || e is System.IO.FileNotFoundException)
            {
                return false;
            }
        }
    }
}
