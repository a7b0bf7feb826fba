// Stand-in for the module contract of the framework (not available here); see README.md.
namespace BrimerelFisher.Xcalibur.Framework.Module
{
    /// <summary>
    /// A part of the program that sets itself up when the bootstrapper loads the modules (exported
    /// as <see cref="IModule"/>).
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Sets the module up; called once, before the view metadata is read.
        /// </summary>
        void Load();
    }
}
