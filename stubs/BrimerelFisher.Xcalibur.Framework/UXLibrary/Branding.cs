// Stand-in for the branding controls (about box) of the UX library (not available here); see
// README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrimerelFisher.UXLibrary.Common.Services;

namespace BrimerelFisher.UXLibrary.Controls.Branding
{
    /// <summary>
    /// What the about box says about the product.
    /// </summary>
    public interface IProductInformation
    {
        string Title { get; }

        string ProductName { get; }

        DateTime BuildDate { get; }

        string Version { get; }
    }

    /// <summary>
    /// The product described in the about box.
    /// </summary>
    public class ProductInformation : IProductInformation
    {
        public string Title { get; set; }

        public string ProductName { get; set; }

        public DateTime BuildDate { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// Lists the versions of the program's components for the about box.
    /// </summary>
    public interface IVersionInformationPresenter
    {
        /// <summary>
        /// Name and version of each component.
        /// </summary>
        IReadOnlyList<KeyValuePair<string, string>> Components { get; }
    }

    /// <summary>
    /// Lists the assemblies loaded into the program with their versions, by name.
    /// </summary>
    public class VersionInformationPresenter : IVersionInformationPresenter
    {
        /// <inheritdoc />
        public IReadOnlyList<KeyValuePair<string, string>> Components =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .Select(a => a.GetName())
                .Select(n => new KeyValuePair<string, string>(n.Name, n.Version?.ToString()))
                .OrderBy(c => c.Key, StringComparer.OrdinalIgnoreCase)
                .ToList();
    }

    /// <summary>
    /// The licence text shown in the about box.
    /// </summary>
    public interface IEulaPresenter
    {
        /// <summary>
        /// The licence as RTF.
        /// </summary>
        string Rtf { get; }
    }

    /// <summary>
    /// Holds the licence text.
    /// </summary>
    public class EulaPresenter : IEulaPresenter
    {
        private EulaPresenter(string rtf)
        {
            Rtf = rtf ?? string.Empty;
        }

        /// <inheritdoc />
        public string Rtf { get; }

        /// <summary>
        /// A presenter for a licence given as RTF.
        /// </summary>
        public static EulaPresenter CreateFromRtf(string rtf) => new EulaPresenter(rtf);
    }

    /// <summary>
    /// Shows the about box.
    /// </summary>
    public interface IAboutBoxPresenter
    {
        /// <summary>
        /// Shows the about box as a modal dialog.
        /// </summary>
        void PresentAboutBox();
    }

    /// <summary>
    /// What the about box shows; the dialog service shows it (its <see cref="object.ToString"/>
    /// when no view or template is found for it).
    /// </summary>
    public class AboutBoxViewModel : IWindowViewModel
    {
        /// <summary>
        /// Describes the about box of <paramref name="product"/>.
        /// </summary>
        public AboutBoxViewModel(IProductInformation product, IVersionInformationPresenter versions, IEulaPresenter eula,
            object headerImage)
        {
            Product = product;
            Versions = versions;
            Eula = eula;
            HeaderImage = headerImage;
        }

        /// <inheritdoc />
        public event EventHandler<CloseWindowRequestedEventArgs> CloseWindowRequested;

        public IProductInformation Product { get; }

        public IVersionInformationPresenter Versions { get; }

        public IEulaPresenter Eula { get; }

        /// <summary>
        /// The image shown above the product information (a WPF image source).
        /// </summary>
        public object HeaderImage { get; }

        /// <inheritdoc />
        public string Title => Product?.Title;

        /// <inheritdoc />
        public bool IsCloseAllowed => true;

        /// <summary>
        /// Closes the about box.
        /// </summary>
        public void Close() => CloseWindowRequested?.Invoke(this, new CloseWindowRequestedEventArgs(true));

        /// <inheritdoc />
        public override string ToString()
        {
            var text = new StringBuilder();
            text.AppendLine(Product?.ProductName);
            text.AppendLine($"Version {Product?.Version}, built {Product?.BuildDate:d}");
            text.AppendLine();
            foreach (var component in Versions?.Components ?? new List<KeyValuePair<string, string>>())
            {
                text.AppendLine($"{component.Key} {component.Value}");
            }

            return text.ToString();
        }
    }
}
