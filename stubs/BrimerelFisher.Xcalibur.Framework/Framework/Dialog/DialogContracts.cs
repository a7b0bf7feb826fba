// Stand-in for the modeless dialog contracts of the framework (not available here); see README.md.
using System;
using System.Linq;
using System.Reflection;

namespace BrimerelFisher.Xcalibur.Framework.UI.Dialog
{
    /// <summary>
    /// A view model shown in a modeless window; it asks the window to close through
    /// <see cref="CloseModelessWindowRequested"/>.
    /// </summary>
    public interface IModelessWindowViewModel
    {
        /// <summary>
        /// The window title; <see cref="IModelessDialogService.GetWindowByTitle"/> finds the window by it.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// False keeps the window open when the user tries to close it.
        /// </summary>
        bool IsCloseAllowed { get; }

        /// <summary>
        /// Raised to close the window.
        /// </summary>
        event EventHandler<EventArgs> CloseModelessWindowRequested;

        /// <summary>
        /// Called when the window loses the focus.
        /// </summary>
        void HandleWindowDeactivated(object sender, EventArgs e);
    }

    /// <summary>
    /// An open modeless window.
    /// </summary>
    public interface IModelessWindow
    {
        /// <summary>
        /// The window title.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Brings the window to the front.
        /// </summary>
        void Activate();

        /// <summary>
        /// Closes the window.
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Finds the view of a view model by naming convention: in the view model's assembly, the type
    /// named like the view model with the "ViewModel" suffix replaced by "View", looked up first in
    /// the namespace with ".ViewModels" replaced by ".Views", then in the view model's own
    /// namespace, then in any namespace containing "Views". Without such a type the dialog shows
    /// the view model itself as window content, so a DataTemplate for its type (e.g. in the
    /// application resources) draws it.
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        /// The view type of <paramref name="viewModelType"/>, or null.
        /// </summary>
        public static Type FindViewType(Type viewModelType)
        {
            var name = viewModelType.Name;
            if (!name.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                return null;
            }

            var viewName = name.Substring(0, name.Length - "Model".Length);
            var nameSpace = viewModelType.Namespace ?? string.Empty;
            var assembly = viewModelType.Assembly;

            var viewType = assembly.GetType(Join(nameSpace.Replace(".ViewModels", ".Views"), viewName))
                           ?? assembly.GetType(Join(nameSpace, viewName));
            if (viewType != null)
            {
                return viewType;
            }

            return LoadableTypes(assembly).FirstOrDefault(t => t.Name == viewName && (t.Namespace ?? string.Empty).Contains("Views"));
        }

        private static string Join(string nameSpace, string name) => nameSpace.Length == 0 ? name : nameSpace + "." + name;

        /// <summary>
        /// The types of the assembly that can be loaded (under Mono the WPF-bound ones cannot).
        /// </summary>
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
