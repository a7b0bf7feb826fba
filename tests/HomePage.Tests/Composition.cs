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
using BrimerelFisher.Xcalibur.InstrumentControlHost;
using BrimerelFisher.Xcalibur.MethodManagement.Parts;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Service.ImplAcquireX;
using BrimerelFisher.Xcalibur.Service.ImplAcquisition;
using BrimerelFisher.Xcalibur.Service.ImplAuditing;

namespace HomePage.Tests
{
    /// <summary>
    /// Composes the program's parts from the assemblies the Bootstrapper's catalog lists. Mono has
    /// no WPF, so types that cannot load there are left out, and the services whose signatures name
    /// WPF types (message boxes, file dialogs) are composed as null.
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
            var types = assemblies.SelectMany(LoadableTypes).Where(t => t != typeof(WpfServiceExports) && CanBeInspected(t));
            var container = new CompositionContainer(new TypeCatalog(types), true);
            container.ComposeExportedValue<IViewModelFactory>(new ViewModelFactory(container));
            container.ComposeExportedValue<IMessageBoxService>(null);
            container.ComposeExportedValue<IFileSystemDialogService>(null);
            return container;
        }

        /// <summary>
        /// False for a type that loads but whose members name types Mono does not have (WPF,
        /// printing), so that MEF cannot read its attributes.
        /// </summary>
        private static bool CanBeInspected(Type type)
        {
            try
            {
                foreach (var part in new TypeCatalog(type).Parts)
                {
                    part.ExportDefinitions.ToList();
                    part.ImportDefinitions.ToList();
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
