// Borrowed declaration; the owning area completes it.
namespace BrimerelFisher.Xcalibur.Framework.Module
{
    /// <summary>
    /// A module of the application that the bootstrapper loads after composition.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Loads the module.
        /// </summary>
        void Load();
    }
}
