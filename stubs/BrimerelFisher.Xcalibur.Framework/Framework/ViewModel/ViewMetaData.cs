// Stand-in for the view metadata of the framework (not available here); see README.md. A small
// working replacement: the metadata service lists the exported views from the container.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;

namespace BrimerelFisher.Xcalibur.Framework.UI.ViewModel
{
    /// <summary>
    /// Marks a view model exported as <see cref="ViewModelBase"/> as a view the application lists
    /// and opens by <see cref="Id"/>. It is MEF metadata; it may be repeated on the parts of a
    /// partial class (the first one per id counts).
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ViewMetaDataAttribute : Attribute, IViewMetaDataAttribute
    {
        /// <summary>
        /// Describes a view placed by its order among the views.
        /// </summary>
        public ViewMetaDataAttribute(string id, string displayNameKey, int order, string regularImageSource,
            string largeImageSource, string inputGestureText = null)
        {
            Id = id;
            DisplayNameKey = displayNameKey;
            Order = order;
            RegularImageSource = regularImageSource;
            LargeImageSource = largeImageSource;
            InputGestureText = inputGestureText;
        }

        /// <summary>
        /// Describes a view placed at a named position among the views.
        /// </summary>
        public ViewMetaDataAttribute(string id, string displayNameKey, EnumRelativeMenuPosition position,
            string regularImageSource, string largeImageSource, string inputGestureText = null)
            : this(id, displayNameKey, (int)position, regularImageSource, largeImageSource, inputGestureText)
        {
        }

        /// <inheritdoc />
        public string Id { get; }

        /// <inheritdoc />
        public string DisplayNameKey { get; }

        /// <inheritdoc />
        public int Order { get; }

        /// <summary>
        /// The small toolbar image; the application controller fills in a default when it is empty.
        /// </summary>
        public string RegularImageSource { get; set; }

        /// <summary>
        /// The large toolbar image; the application controller fills in a default when it is empty.
        /// </summary>
        public string LargeImageSource { get; set; }

        /// <inheritdoc />
        public string InputGestureText { get; }
    }

    /// <summary>
    /// Lists the views (view models carrying <see cref="ViewMetaDataAttribute"/>) that the container exports.
    /// </summary>
    public interface IViewMetaDataService
    {
        /// <summary>
        /// The views by id: each value creates the view model on first use (sharing as the part
        /// declares) and carries its metadata.
        /// </summary>
        IDictionary<string, Lazy<ViewModelBase, IViewMetaDataAttribute>> ViewsMetaData { get; }

        /// <summary>
        /// Reads the views from the container's <see cref="ViewModelBase"/> exports.
        /// </summary>
        void LoadMetaData(CompositionContainer container);
    }

    /// <summary>
    /// Builds <see cref="IViewMetaDataService.ViewsMetaData"/> from the metadata of the container's
    /// exports of the <see cref="ViewModelBase"/> contract. The metadata objects are
    /// <see cref="ViewMetaDataAttribute"/> instances.
    /// </summary>
    [Export(typeof(IViewMetaDataService))]
    public class ViewMetaDataService : IViewMetaDataService
    {
        /// <inheritdoc />
        public IDictionary<string, Lazy<ViewModelBase, IViewMetaDataAttribute>> ViewsMetaData { get; } =
            new Dictionary<string, Lazy<ViewModelBase, IViewMetaDataAttribute>>();

        /// <inheritdoc />
        public void LoadMetaData(CompositionContainer container)
        {
            var contractName = AttributedModelServices.GetContractName(typeof(ViewModelBase));
            var definition = new ContractBasedImportDefinition(contractName,
                AttributedModelServices.GetTypeIdentity(typeof(ViewModelBase)), null,
                ImportCardinality.ZeroOrMore, false, false, CreationPolicy.Any);

            ViewsMetaData.Clear();
            foreach (var export in container.GetExports(definition))
            {
                foreach (var metaData in ReadMetaData(export.Definition.Metadata))
                {
                    if (!ViewsMetaData.ContainsKey(metaData.Id))
                    {
                        var current = export;
                        ViewsMetaData.Add(metaData.Id,
                            new Lazy<ViewModelBase, IViewMetaDataAttribute>(() => (ViewModelBase)current.Value, metaData));
                    }
                }
            }
        }

        /// <summary>
        /// The view metadata of one export; MEF stores the values of a repeatable attribute as arrays
        /// with one element per attribute.
        /// </summary>
        private static IEnumerable<ViewMetaDataAttribute> ReadMetaData(IDictionary<string, object> metadata)
        {
            if (!metadata.TryGetValue(nameof(ViewMetaDataAttribute.Id), out var ids) || ids == null)
            {
                yield break;
            }

            var count = ids is IList list ? list.Count : 1;
            for (var i = 0; i < count; i++)
            {
                var id = (string)Value(metadata, nameof(ViewMetaDataAttribute.Id), i);
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                yield return new ViewMetaDataAttribute(id,
                    (string)Value(metadata, nameof(ViewMetaDataAttribute.DisplayNameKey), i),
                    (int)(Value(metadata, nameof(ViewMetaDataAttribute.Order), i) ?? 0),
                    (string)Value(metadata, nameof(ViewMetaDataAttribute.RegularImageSource), i),
                    (string)Value(metadata, nameof(ViewMetaDataAttribute.LargeImageSource), i),
                    (string)Value(metadata, nameof(ViewMetaDataAttribute.InputGestureText), i));
            }
        }

        private static object Value(IDictionary<string, object> metadata, string name, int index)
        {
            if (!metadata.TryGetValue(name, out var value))
            {
                return null;
            }

            return value is IList list && !(value is string) ? (index < list.Count ? list[index] : null) : value;
        }
    }

    /// <summary>
    /// Gets view models from the composition container. The bootstrapper creates it and adds it to
    /// the container as <see cref="IViewModelFactory"/>.
    /// </summary>
    public class ViewModelFactory : IViewModelFactory
    {
        private readonly CompositionContainer _container;

        /// <summary>
        /// Creates a factory over <paramref name="container"/>.
        /// </summary>
        public ViewModelFactory(CompositionContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <inheritdoc />
        public T GetOrCreateViewModel<T>() where T : class => _container.GetExportedValue<T>();

        /// <inheritdoc />
        public T CreateOrGetExistingViewModel<T>() where T : class => GetOrCreateViewModel<T>();
    }
}
