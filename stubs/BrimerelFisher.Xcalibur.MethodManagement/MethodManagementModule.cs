// Stand-in: the marker type of an instrument-software assembly that is not available here.
// Bootstrapper names it to add this assembly's parts to its catalog and loads it as a module;
// see README.md.
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.Framework.Module;

namespace BrimerelFisher.Xcalibur.MethodManagement.Parts
{
    /// <summary>
    /// The method management module.
    /// </summary>
    [Export(typeof(IModule))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MethodManagementModule : IModule
    {
        /// <summary>
        /// True once the bootstrapper has loaded the module.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <inheritdoc />
        public void Load()
        {
            IsLoaded = true;
        }
    }
}
